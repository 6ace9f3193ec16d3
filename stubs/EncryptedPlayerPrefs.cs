// Stand-in for EncryptedPlayerPrefs: values are kept in PlayerPrefs beside a checksum made with
// its keys, so a value changed behind its back reads as the default.
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class EncryptedPlayerPrefs
{
    public static string[] keys;

    private static string Checksum(string a_key, string a_value)
    {
        return System.Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(a_key + ":" + a_value + ":" + string.Join(":", keys))));
    }

    public static void SetString(string a_key, string a_value)
    {
        PlayerPrefs.SetString(a_key, Checksum(a_key, a_value) + a_value);
    }

    public static string GetString(string a_key, string a_default = "")
    {
        string stored = PlayerPrefs.GetString(a_key, string.Empty);
        if (stored.Length < 32 || stored.Substring(0, 32) != Checksum(a_key, stored.Substring(32)))
        {
            return a_default;
        }
        return stored.Substring(32);
    }

    public static void SetInt(string a_key, int a_value)
    {
        SetString(a_key, a_value.ToString());
    }

    public static int GetInt(string a_key, int a_default = 0)
    {
        int value;
        return int.TryParse(GetString(a_key, string.Empty), out value) ? value : a_default;
    }

    public static bool HasKey(string a_key)
    {
        return PlayerPrefs.HasKey(a_key);
    }

    public static void DeleteKey(string a_key)
    {
        PlayerPrefs.DeleteKey(a_key);
    }
}
