using System;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Device information sent with the login and version requests, and a child finder.
/// </summary>
public class BGTools
{
    /// <summary>
    /// Finds the descendant of root named name (inactive ones included), or null.
    /// </summary>
    public static GameObject FindChild(GameObject root, string name)
    {
        if (root == null || name == null)
        {
            return null;
        }

        foreach (Transform child in root.transform)
        {
            if (name.Equals(child.name))
            {
                return child.gameObject;
            }

            GameObject found = FindChild(child.gameObject, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public static string GetDeviceID()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    public static string GetDeviceModel()
    {
        return SystemInfo.deviceModel;
    }

    public static string GetDeviceName()
    {
        return SystemInfo.deviceName;
    }

    /// <summary>
    /// The kind of system: "android", "ios", or else the first word of the system name in lower case.
    /// </summary>
    public static string GetDeviceType()
    {
        string os = SystemInfo.operatingSystem ?? string.Empty;
        string lower = os.ToLowerInvariant();
        if (lower.Contains("android"))
        {
            return "android";
        }
        if (lower.Contains("iphone") || lower.Contains("ios"))
        {
            return "ios";
        }
        string[] words = lower.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        return words.Length > 0 ? words[0] : "unknown";
    }

    /// <summary>
    /// The channel the game is logged in from (the "f" of the login requests).
    /// </summary>
    public static string GetDeviceLoginModel()
    {
        return GameConfigs.channel;
    }

    /// <summary>
    /// MAC address of the first network interface that is up and has one, as "AA:BB:CC:DD:EE:FF".
    /// </summary>
    public static string GetMacAddress()
    {
        try
        {
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback || nic.OperationalStatus != OperationalStatus.Up)
                {
                    continue;
                }

                byte[] bytes = nic.GetPhysicalAddress().GetAddressBytes();
                if (bytes.Length == 0)
                {
                    continue;
                }

                StringBuilder mac = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    if (i > 0)
                    {
                        mac.Append(':');
                    }
                    mac.Append(bytes[i].ToString("X2"));
                }
                return mac.ToString();
            }
        }
        catch (Exception e)
        {
            Log.Exception(e);
        }
        return "02:00:00:00:00:00";
    }

    /// <summary>
    /// Push token of this device: stable, derived from the device id (64 hex digits).
    /// </summary>
    public static string GetToken()
    {
        using (SHA256 sha = SHA256.Create())
        {
            byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes("devicetoken:" + GetDeviceID()));
            StringBuilder token = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
            {
                token.Append(b.ToString("x2"));
            }
            return token.ToString();
        }
    }
}
