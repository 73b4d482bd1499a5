/*
 * Loads every XML locale under Resources/Text/Locals, keeps the chosen one as a key-to-text
 * dictionary, and exposes it through the static facade L. L.Init must run before L._ or L.T, which
 * throw otherwise; L._ passes the text through string.Format with the arguments, and L.T treats
 * the text as a Resources path to a texture. Keys missing from the locale come back as #key#.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class L
{
    static Localization instance;

    /// <summary>
    /// Localization class instance
    /// </summary>

    public static Localization Localization
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Load localization locales at instance initialization.
    /// </summary>
    public static void Init(string language)
    {
        instance = new Localization(language);
    }

    /// <summary>
    /// Return the actual string by the key.
    /// </summary>
    public static string _(string key, params object[] args)
    {
        if (instance == null)
            throw new Exception("You must initialize Localization first by calling Init() method.");

        // Because the text is a format string, literal braces in a translation must be doubled or
        // Format throws.
        return string.Format(instance.GetString(key), args);
    }

    public static Texture T(string key)
    {
        if (instance == null)
            throw new Exception("You must initialize Localization first by calling Init() method.");

        // Returns null when no texture exists at that path.
        return Resources.Load(instance.GetString(key), typeof(Texture)) as Texture;
    }
}

public class Localization
{
    public const string LOCALE_PATH = "Text/Locals";

    Dictionary<string, string> localizationDict;
    /// <summary>
    /// Keyed by lower-cased asset name, e.g. an asset named English is found as english.
    /// </summary>
    Dictionary<string, TextAsset> locales;
    string language;

    public Localization(string language)
    {
        locales = LoadLocalizationList();
        LoadLocale(language);
    }

    /// <summary>
    /// Names of the available locales
    /// </summary>
    public List<string> Locales
    {
        get
        {
            List<string> res = new List<string>();
            foreach (KeyValuePair<string, TextAsset> locale in locales)
            {
                res.Add(locale.Key);
            }
            return res;
        }
    }

    /// <summary>
    /// The current locale name
    /// </summary>
    public string CurrentLanguage
    {
        // Setting this only renames; the loaded strings stay the same, and SwitchToLocale is what
        // reloads them.
        set
        {
            language = value;
        }

        get
        {
            return language;
        }
    }

    /// <summary>
    /// Load the given locale asset.
    /// </summary>
    void LoadLocale(string language)
    {
        string defaultLocale = "english";
        // Unknown names fall back to english, so an english asset must exist or the lookup below
        // throws KeyNotFoundException.
        if (!locales.ContainsKey(language.ToLower()))
        {
            this.language = defaultLocale;
        }
        else
        {
            this.language = language.ToLower();
        }
        localizationDict = LoadLocaleAsset(locales[this.language]);


    }

    /// <summary>
    /// Switch the locle to another language.
    /// </summary>
    public void SwitchToLocale(string language)
    {
        Debug.Log("Switching to locale " + language);
        // Unlike the constructor, an unknown name throws here instead of falling back.
        if (!locales.ContainsKey(language.ToLower()))
            throw new Exception("Locale `" + language + "` does not exists");

        LoadLocale(language);
    }

    /// <summary>
    /// Load the locales names and their resource path
    /// </summary>
    private static Dictionary<string, TextAsset> LoadLocalizationList()
    {
        UnityEngine.Object[] textAssets = Resources.LoadAll(LOCALE_PATH, typeof(TextAsset));

        Dictionary<string, TextAsset> localesDict = new Dictionary<string, TextAsset>();

        for (int i = 0; i < textAssets.Length; i++)
        {
            // Two assets whose names differ only by case make Add throw ArgumentException.
            localesDict.Add(((TextAsset)textAssets[i]).name.ToLower(), ((TextAsset)textAssets[i]));
        }

        return localesDict;
    }

    /// <summary>
    /// Returns the actual string by the given key.
    /// </summary>
    public string GetString(string key)
    {
        if (!localizationDict.ContainsKey(key))
            return "#" + key + "#";

        return localizationDict[key];
    }

    /// <summary>
    /// Load the given locale asset.
    /// </summary>
    static Dictionary<string, string> LoadLocaleAsset(TextAsset locale)
    {
        Dictionary<string, string> locDictionary = new Dictionary<string, string>();

        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, external DTDs or entities referenced by the file are not fetched.
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(locale.text);

        int childNodesCount = xmlDoc["Locale"].ChildNodes.Count;

        for (int i = 0; i < childNodesCount; i++)
        {
            XmlNode node = null;

            try
            {
                node = xmlDoc["Locale"].ChildNodes[i];
                // Each child of the Locale root maps its element name to its inner text, e.g.
                // <play>Play</play> maps play to Play; a repeated name makes Add throw, which is
                // logged and skipped, keeping the first.
                locDictionary.Add(node.Name, node.InnerText);
            }

            catch (Exception e)
            {
                Debug.LogError(string.Format("Error in LoadLocale line {0} - {1}", node.Name, e.Message));
            }
        }

        return locDictionary;
    }
}
