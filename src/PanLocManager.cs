/*
 * Holds the current language and its strings, read from the plain file Localization/<language>.txt
 * that ships inside the game assembly. Loc.Get looks keys up in it; a missing key comes back as is.
 */
using System.Collections.Generic;

public class PanLocManager
{
    public static readonly PanLocManager Instance = new PanLocManager();

    private string currentLanguage;
    private Dictionary<string, string> strings;

    private PanLocManager()
    {
        CurrentLanguage = "en";
    }

    public string CurrentLanguage
    {
        get { return currentLanguage; }
        set
        {
            currentLanguage = value;
            strings = Bottle.ProjectPrefs.ReadTable(value + ".txt");
        }
    }

    public string Get(string key)
    {
        string text;
        return strings.TryGetValue(key, out text) ? text : key;
    }
}

public static class Loc
{
    public static string Get(string key)
    {
        return PanLocManager.Instance.Get(key);
    }
}
