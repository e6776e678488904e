using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Every property below is a view over a key in this table, so ToString writes all stored keys as
/// JSON. Fields such as category are not in the table and are left out.
/// </summary>
public class BaseItem : Hashtable
{
    protected string GET(string key, string defaultValue = "")
    {
        if (Contains(key))
        {
            // Values are read back through ToString, so a non-string value, such as a decoded
            // number, comes back as its text.
            return this[key].ToString();
        }
        else
        {
            return defaultValue;
        }
    }

    /// <summary>
    /// The stored value is replaced only when it differs. Property setters always store strings,
    /// even for int properties.
    /// </summary>
    protected void SET(string key, string value)
    {
        if (Contains(key))
        {
            if (this[key].Equals(value))
            {
                return;
            }
        }
        this[key] = value;
    }

    public override string ToString()
    {
        return ((Hashtable)this).toJson();
    }
}

public class PayItem : BaseItem
{
    public enum ProductCategory
    {
        PRO_JETTON = 1,//筹码
        PRO_STAR = 2,//星标
        PRO_VIP_CARD = 3,
        PRO_PROP = 4,
    }

    /// <summary>
    /// This is a plain field, not a table entry, so it never appears in ToString output.
    /// </summary>
    public ProductCategory category;

    //实体价格，内部货币计算，格式为"0.0"，元单位
    public string omoney
    {
        get { return GET("omoney"); }
        set { SET("omoney", value); }
    }

    //折扣价
    public string money
    {
        get { return GET("money"); }
        set { SET("money", value); }
    }

    public int ishot
    {
        // The default "0" applies only when the key is absent. A present but non-integer value
        // makes int.Parse throw.
        get { return int.Parse(GET("ishot", "0")); }
        set { SET("ishot", value.ToString()); }
    }

    //游戏货币
    public int golds
    {
        get { return int.Parse(GET("golds", "0")); }
        set { SET("golds", value.ToString()); }
    }

    //占星石
    public int stones
    {
        get { return int.Parse(GET("stones", "0")); }
        set { SET("stones", value.ToString()); }
    }
    //备选渠道
    public string bank
    {
        get { return GET("bank"); }
        set { SET("bank", value); }
    }
    //币种代号，人民币“RMB"，美元”USD“，”EUR“，”GBP“等
    public string currency
    {
        get { return GET("currency"); }
        set { SET("currency", value); }
    }
    //货币符号
    public string symbol
    {
        get { return GET("symbol"); }
        set { SET("symbol", value); }
    }
    //商品名称
    public string name
    {
        get { return GET("name"); }
        set { SET("name", value); }
    }
    //只用于查找price
    private string paykey
    {
        get { return GET("paykey"); }
        set { SET("paykey", value); }
    }
    //用于支付的，是商品的唯一识别id
    private string productid
    {
        get { return GET("productid"); }
        set { SET("productid", value); }
    }
    //商品图标
    public string icon
    {
        get { return GET("icon"); }
        set { SET("icon", value); }
    }
    //商品介绍
    public string purpose
    {
        get { return GET("purpose"); }
        set { SET("purpose", value); }
    }

    public string requestUrl
    {
        get { return GET("request_url"); }
        set { SET("request_url", value); }
    }

    public string callbackUrl
    {
        get { return GET("callback_url"); }
        set { SET("callback_url", value); }
    }
    public string confirmUrl
    {
        get { return GET("confirm_url"); }
        set { SET("confirm_url", value); }
    }

    //以下为去找cc平台的人一起修改的各key的值，不是上面
    public string price
    {
        // Falls back to "money" until "price" is set. For example, with money "6.0" and no price,
        // this returns "6.0".
        get { return ContainsKey("price") ? GET("price", "0") : GET("money", "0"); }
        set { SET("price", value); }
    }

    public string productId
    {
        // Keys are matched case-sensitively, so "productId" and "productid" are separate entries.
        // The first present key wins, in the order productId, productid, paykey.
        get { return ContainsKey("productId") ? GET("productId") : (ContainsKey("productid") ? GET("productid") : GET("paykey")); }
        set { SET("productId", value); }
    }

    public string payCode
    {
        get { return GET("paycode"); }
        set { SET("paycode", value); }
    }

    public string description
    {
        // Returns purpose until description has been set.
        get { return ContainsKey("description") ? GET("description") : GET("purpose"); }
        set { SET("description", value); }
    }

    public string payType
    {
        get { return GET("payType"); }
        set { SET("payType", value); }
    }

}
