/*
 * Reads and writes typed values in INI files through the kernel32 profile-string functions. Each
 * read goes through GetString, which hands the caller's default to the API as text. A missing key
 * therefore comes back as that default and is parsed like a stored value. Typed reads return the
 * default when conversion fails, and writes store the value's ToString text and report success.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
class INI {
    /// <summary>
    /// The StringBuilder capacity is passed as nSize, so the API copies at most that many
    /// characters including the terminator, and longer stored values are cut to fit.
    /// </summary>
    private static string GetString(string sFileName, string sSection, string sKey, string sDefault, int iBufferLen) {
        StringBuilder sb = new StringBuilder(iBufferLen);

        GetPrivateProfileString(sSection, sKey, sDefault, sb, iBufferLen, sFileName);

        return sb.ToString();
    }

    public static string ReadString(string sFileName, string sSection, string sKey, string sDefault) {
        // 1024 * 100 allows string values up to 102399 characters.
        return GetString(sFileName, sSection, sKey, sDefault, 1024 * 100);
    }

    public static bool WriteString(string sFileName, string sSection, string sKey, string sValue) {
        // The API returns zero on failure, so the result is true only when the write succeeded.
        return WritePrivateProfileString(sSection, sKey, sValue, sFileName) != 0;
    }

    public static int ReadInt32(string sFileName, string sSection, string sKey, int iDefault) {
        // 12 characters hold the longest Int32 text, "-2147483648" (11), plus the terminator.
        // Empty, non-numeric or overflowing text makes Convert throw, which yields the default.
        string sValue = GetString(sFileName, sSection, sKey, iDefault.ToString(), 12);
        try {
            return Convert.ToInt32(sValue);
        } catch (Exception) {
            return iDefault;
        }
    }

    public static bool WriteInt32(string sFileName, string sSection, string sKey, int iValue) {
        return WritePrivateProfileString(sSection, sKey, iValue.ToString(), sFileName) != 0;
    }

    public static long ReadInt64(string sFileName, string sSection, string sKey, long iDefault) {
        // 22 leaves room for the 20 characters of "-9223372036854775808" and the terminator.
        string sValue = GetString(sFileName, sSection, sKey, iDefault.ToString(), 22);
        try {
            return Convert.ToInt64(sValue);
        } catch (Exception) {
            return iDefault;
        }
    }

    public static bool WriteInt64(string sFileName, string sSection, string sKey, long iValue) {
        return WritePrivateProfileString(sSection, sKey, iValue.ToString(), sFileName) != 0;
    }

    public static uint ReadUInt32(string sFileName, string sSection, string sKey, uint iDefault) {
        string sValue = GetString(sFileName, sSection, sKey, iDefault.ToString(), 12);
        try {
            return Convert.ToUInt32(sValue);
        } catch (Exception) {
            return iDefault;
        }
    }

    public static bool WriteUInt32(string sFileName, string sSection, string sKey, uint iValue) {
        return WritePrivateProfileString(sSection, sKey, iValue.ToString(), sFileName) != 0;
    }

    public static ulong ReadUInt64(string sFileName, string sSection, string sKey, ulong iDefault) {
        // UInt64's maximum, 18446744073709551615, is also 20 characters long. A negative stored
        // value overflows and yields the default.
        string sValue = GetString(sFileName, sSection, sKey, iDefault.ToString(), 22);
        try {
            return Convert.ToUInt64(sValue);
        } catch (Exception) {
            return iDefault;
        }
    }

    public static bool WriteUInt64(string sFileName, string sSection, string sKey, ulong iValue) {
        return WritePrivateProfileString(sSection, sKey, iValue.ToString(), sFileName) != 0;
    }

    public static bool ReadBoolean(string sFileName, string sSection, string sKey, bool bDefault) {
        // 8 characters fit "False", the longest text WriteBoolean stores. "0", "1" and "-1" are
        // read as numeric flags. Any other text goes to Convert.ToBoolean, and text it rejects
        // yields the default.
        string sValue = GetString(sFileName, sSection, sKey, bDefault.ToString(), 8);
        switch (sValue) {
            case "0": return false;
            case "1": return true;
            case "-1": return true;
            default: {
                try {
                    return Convert.ToBoolean(sValue.ToLower());
                } catch (Exception) {
                    return bDefault;
                }
            }
        }
    }

    public static bool WriteBoolean(string sFileName, string sSection, string sKey, bool bValue) {
        // bool.ToString gives "True" or "False", which ReadBoolean converts back.
        return WritePrivateProfileString(sSection, sKey, bValue.ToString(), sFileName) != 0;
    }

    [DllImport("kernel32")]
    static extern int WritePrivateProfileString(string lpAppName,  // Adresse des Abschnittnamen
                                                 string lpKeyName,  // Adresse des Eintragsnamen
                                                 string lpString,   // Adresse der Zeichenfolge
                                                 string lpFileName  // Adresse des Initialisierungsdateinamen
    );

    [DllImport("kernel32")]
    static extern uint GetPrivateProfileString(string lpAppName,        // Adresse des Abschnittnamen
                                               string lpKeyName,        // Adresse des Eintragsnamen
                                               string lpDefault,        // Adresse der Standardzeichenfolge
                                               StringBuilder lpReturnedString, // Adresse des Zwischenspeichers
                                               int nSize,               // Größe des Zwischenspeichers
                                               string lpFileName        // Adresse des Initialisierungsdateinamen
    );
}
