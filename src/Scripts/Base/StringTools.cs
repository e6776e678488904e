using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

public class StringTools
{
    /// <summary>
    /// Builds the query string of a login request: key=value pairs (values URL-escaped, keys in order)
    /// joined with '&', followed by "ssid", the SHA-1 signature of those pairs.
    /// </summary>
    public static string EncryptLoginVars(Hashtable vars)
    {
        StringBuilder query = new StringBuilder();
        if (vars != null)
        {
            List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
            foreach (DictionaryEntry entry in vars)
            {
                pairs.Add(new KeyValuePair<string, string>(
                    Convert.ToString(entry.Key, CultureInfo.InvariantCulture),
                    Convert.ToString(entry.Value, CultureInfo.InvariantCulture) ?? string.Empty));
            }
            pairs.Sort((a, b) => string.CompareOrdinal(a.Key, b.Key));

            foreach (KeyValuePair<string, string> pair in pairs)
            {
                if (query.Length > 0)
                {
                    query.Append('&');
                }
                query.Append(Uri.EscapeDataString(pair.Key)).Append('=').Append(Uri.EscapeDataString(pair.Value));
            }
        }

        string vars2sign = query.ToString();
        if (query.Length > 0)
        {
            query.Append('&');
        }
        query.Append("ssid=").Append(Sha1Hex(vars2sign));
        return query.ToString();
    }

    /// <summary>
    /// Decodes a URL-escaped string ('+' stands for a space).
    /// </summary>
    public static string urlDecode(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return string.Empty;
        }
        return Uri.UnescapeDataString(str.Replace('+', ' '));
    }

    private static string Sha1Hex(string content)
    {
        using (SHA1 sha1 = SHA1.Create())
        {
            byte[] hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(content));
            StringBuilder hex = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
            {
                hex.Append(b.ToString("x2"));
            }
            return hex.ToString();
        }
    }
}
