using UnityEngine;

public class Constants
{
		const int CMDID_BASE = 1000;
		/// <summary>
		/// Cmd to Shell 发起的登录
		/// </summary>
		public const int CMDID_UCA_LOGIN = CMDID_BASE;
		/// <summary>
		/// Cmd  to Shell 发起的支付
		/// </summary>
		public const int CMDID_UCA_PAY = CMDID_BASE + 1;
		/// <summary>
		/// Cmd to Shell 发起登录webserver 登录
		/// </summary>
		public const int CMDID_UCA_HTTP_LOGIN_FINISHED = CMDID_BASE + 2;
		/// <summary>
		/// Cmd from Shell 提示SDK登录完成
		/// </summary>
		public const int CMDID_ACU_SDK_LOGIN_FINISH = CMDID_BASE + 3;
		/// <summary>
		/// __Cmd__ SDK 支付完成
		/// </summary>
		public const int CMDID_ACU_SDK_PAY_FINISH = CMDID_BASE + 4;
		/// <summary>
		/// __Cmd__ SDK 支付校验完成
		/// </summary>
		public const int CMDID_ACU_NOTIFY_PAY_CHECKED_OVER = CMDID_BASE + 5;
		/// <summary>
		/// __Cmd__ UCS 拉取产品列表
		/// </summary>
		public const int CMDID_UCA_GET_PRODUCT = CMDID_BASE + 6;
		/// <summary>
		/// __Cmd__ ACU 拉取产品列表 完成
		/// </summary>
		public const int CMDID_ACU_GET_PRODUCTS_FINISH = CMDID_BASE + 7;
		/// <summary>
		/// __Cmd__ UCT 分享应用
		/// </summary>
		public const int CMDID_UCT_SHARE_APPLICATION = CMDID_BASE + 8;
		/// <summary>
		/// __Cmd__ 登出.
		/// </summary>
		public const int CMDID_UCA_LOGOUT = CMDID_BASE + 9;

		/// <summary>
		/// google play 商店库存检查
		/// </summary>
		public const int CMDID_UCA_INVENTORY_CHECKING_FOR_GOOGLE = CMDID_BASE + 10;


}
