/*
 * Reads a language file of key=value lines into a static table and answers lookups from it,
 * falling back to the caller's default text. UpdateLanguageListMenu fills a menu with the built-in
 * default plus every .lng file found under LanguagePath, and checks the entry that matches
 * CurrentLanguage. LoadLanguage empties the table and resets CurrentLanguage before reading, so a
 * load that fails leaves the defaults in effect. GetStr returns the default whenever the table is
 * empty, and its three-argument form fills numbered placeholders.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Web;

//--------------------------------------------------------------
//  Einfache Lang-Unterstützung
//--------------------------------------------------------------
class Lang
{
    public const string DefaultLanguageName = "Deutsch (intern)";
    /// <summary>
    /// Maps keys to translated text and is filled only by LoadLanguage; while it is empty, GetStr
    /// returns the caller's default for every id.
    /// </summary>
    static Hashtable htLanguage = new Hashtable();
    public static string LanguagePath = "";
    public static string CurrentLanguage = "";

    //---------------------------------------------------------------------
    //  Liste der verfügbaren Sprachen Menü zuordnen und Creator installieren
    //---------------------------------------------------------------------
    public static void UpdateLanguageListMenu(ToolStripMenuItem mnuItem, EventHandler onClick)
    {
        string sLang;
        ToolStripItem item;
        string[] aFiles = null;
        mnuItem.DropDownItems.Clear();

        // The default entry is added before the directory is read, so it stays in the menu even
        // when listing the files fails.
        item = mnuItem.DropDownItems.Add(DefaultLanguageName, null, onClick);
        ((ToolStripMenuItem)item).Checked = (Lang.CurrentLanguage == DefaultLanguageName);

        // Any error, such as a missing directory, is swallowed here and leaves only the default
        // entry in the menu.
        try
        {
            aFiles = Directory.GetFiles(LanguagePath, "*.lng");

            foreach (string sFile in aFiles)
            {
                // Example: "lang\English.lng" becomes "lang\English" here and then "English" on
                // the next line.
                sLang = sFile.Substring(0, sFile.Length - 4); // ".lng" entfernen
                sLang = sLang.Substring(sLang.LastIndexOfAny(new char[] { '\\', '/' }) + 1); // Dateinamen extrahieren

                item = mnuItem.DropDownItems.Add(sLang, null, onClick);
                ((ToolStripMenuItem)item).Checked = (sLang == Lang.CurrentLanguage);
            }
        }
        catch
        { }
    }

    //---------------------------------------------------------------------
    //  Sprachdatei laden
    //---------------------------------------------------------------------
    public static bool LoadLanguage(string sLanguageName)
    {
        Lang.CurrentLanguage = DefaultLanguageName;
        // LanguagePath is joined to the name without a separator, so it must be empty or end with
        // one.
        string sLangFileName = Lang.LanguagePath + sLanguageName + ".lng";
        htLanguage.Clear();
        if (!File.Exists(sLangFileName))
            return false;

        try
        {
            string sLine, sKey, sValue;
            int iPos;

            using (StreamReader sr = new StreamReader(sLangFileName))
            while (!sr.EndOfStream)
            {
                sLine = sr.ReadLine().TrimStart();
                if ((sLine != "") && !sLine.StartsWith("#") && !sLine.StartsWith("//") && !sLine.StartsWith("'"))
                {
                    iPos = sLine.IndexOf('=');
                    if (iPos >= 0)
                    {
                        // The key keeps any spaces before '=', so the line "Title = X" is stored
                        // under the key "Title " with the value "X".
                        sKey = sLine.Substring(0, iPos);
                        sValue = sLine.Substring(iPos + 1).TrimStart();

                        // Each escape is rewritten to the character it names; for example, "A\sB"
                        // becomes "A B" and "\w" becomes CR LF.
                        sValue = sValue.Replace("\\s", " ");
                        sValue = sValue.Replace("\\r", "\r");
                        sValue = sValue.Replace("\\n", "\n");
                        sValue = sValue.Replace("\\t", "\t");
                        sValue = sValue.Replace("\\w", "\r\n");

                        try
                        {
                            // Hashtable.Add throws on a duplicate key, and the empty catch lets
                            // the first occurrence win.
                            htLanguage.Add(sKey, sValue); // Zeile anhängen
                        }
                        catch { }
                    }
                }
            }
        }
        catch
        {
            // A file that fails partway leaves no partial table behind the default's name.
            htLanguage.Clear();
            return false;
        }

        // The new name is set only after the whole file has been read without error.
        Lang.CurrentLanguage = sLanguageName;
        return true;
    }

    //---------------------------------------------------------------------
    public static string GetStr(string sId, string sDefault)
    {
        if (htLanguage.Count < 1)
            return sDefault;

        string sRet = (string)htLanguage[sId];
        if (sRet == null)
            sRet = sDefault;

        return sRet;
    }

    //---------------------------------------------------------------------
    public static string GetStr(string sId, string sDefault, string sParams)
    {
        string sRet = GetStr(sId, sDefault);

        // "{{}" and "{}}" stand for literal braces and are hidden first, so "{{}0{}}" comes out as
        // "{0}" and is not taken as a placeholder.
        sRet = sRet.Replace("{{}", "\x01"); // Platzhalter '{' maskieren
        sRet = sRet.Replace("{}}", "\x02"); // Platzhalter '}' maskieren

        string[] sArr;
        int i;
        // Parameters are separated by NUL characters, so "a\0b" puts "a" into {0} and "b" into
        // {1}; an empty string still yields one element, which replaces {0} with "".
        sArr = sParams.Split('\0');
        if (sArr.Length > 0)
        {
            for (i = 0; i < sArr.Length; i++)
            {
                sRet = sRet.Replace("{" + i.ToString() + "}", sArr[i]);
            }
        }

        sRet = sRet.Replace("\x01", "{"); // Platzhalter '{' demaskieren
        sRet = sRet.Replace("\x02", "}"); // Platzhalter '}' demaskieren

        return sRet;
    }
}
