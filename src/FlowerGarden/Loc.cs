/*
 * Loads key/value string tables for a chosen language from Unity resources into four static
 * dictionaries, and answers lookups from them. Initialize must run first. Until then, and for any
 * key or table that is not found, lookups return the key itself. Each table is filled by parsing
 * lines of the form "key" = "value";. Tables are never cleared, so calling Initialize again only
 * overwrites the keys that match.
 */
using System.IO;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace FlowerGarden
{
public class Loc
{
    private static string[] supportedLanguages = { "English", "French", "Spanish" };
    
    private static Dictionary<string, string> FlowerShop = new Dictionary<string, string>();
    private static Dictionary<string, string> Achievements = new Dictionary<string, string>();
    private static Dictionary<string, string> Localizable = new Dictionary<string, string>();
    private static Dictionary<string, string> BouquetRequests = new Dictionary<string, string>();

    public static void Initialize(string language)
    {        
        // Any language outside the three listed, including null, falls back to English.
        if (((ICollection<string>)supportedLanguages).Contains(language) == false)
        {
            language = "English";
        }

        // Each table is loaded from Localization/<language>/<table> inside a Resources folder.
        string localizationDir = Path.Combine("Localization", language);
        LoadLocFile(FlowerShop, localizationDir, "FlowerShop");
        LoadLocFile(Achievements, localizationDir, "Achievements");
        LoadLocFile(Localizable, localizationDir, "Localizable");
        LoadLocFile(BouquetRequests, localizationDir, "BouquetRequests");
    }

    private static void LoadLocFile(Dictionary<string, string> dictionary, string path, string filename)
    {
        string f = Path.Combine(path, filename);
        // Path.Combine can insert backslashes on Windows, but Resources.Load paths use forward
        // slashes.
        f = f.Replace("\\", "/");

        // Use Unity Resource API to be able to load .strings file outside of Application.streamingAssetsPath
        TextAsset textAsset = UnityEngine.Resources.Load(f) as TextAsset;
        // A missing asset, or one that is not text, leaves the dictionary unchanged instead of
        // failing.
        if (textAsset == null)
        {
            return;
        }

        using (StringReader sr = new StringReader(textAsset.text))
        {
            string line = sr.ReadLine();
            while (line != null)
            {
                // Lines without '=', such as blank lines, are skipped.
                if (line.IndexOf("=") >= 0)
                {
                    string[] parts = line.Split('=');
                    parts[0] = parts[0].Trim();
                    parts[0] = parts[0].Trim(new char[]{'\"'});
                    parts[0] = parts[0].Replace("\\n", "\n");
                    parts[1] = parts[1].Trim();
                    // The semicolon is trimmed before the quotes because it sits outside the
                    // closing quote. For example, "Play" = "Jouer"; gives key Play and value
                    // Jouer. Literal \n sequences become real newlines.
                    parts[1] = parts[1].Trim(new char[]{';'});
                    parts[1] = parts[1].Trim(new char[]{'\"'});
                    parts[1] = parts[1].Replace("\\n", "\n");
                    // A key that appears twice keeps its last value.
                    dictionary[parts[0]] = parts[1];
                }
                line = sr.ReadLine();
            }
        }
    }

    public static string NSLocalizedString(string key)
    {
        return NSLocalizedStringFromTable(key, "Localizable", null);
    }

    public static string NSLocalizedString(string key, string comment)
    {
        return NSLocalizedStringFromTable(key, "Localizable", comment);
    }

    /// <summary>
    /// The comment argument is not used. An unknown tableName or a missing key returns the key
    /// unchanged.
    /// </summary>
    public static string NSLocalizedStringFromTable(string key, string tableName, string comment)
    {
        string locString = null;
        switch (tableName)
        {
        case "FlowerShop":
            FlowerShop.TryGetValue(key, out locString);
            break;
            
        case "Achievements":
            Achievements.TryGetValue(key, out locString);
            break;
    
        case "Localizable":
            Localizable.TryGetValue(key, out locString);
            break;
    
        case "BouquetRequests":
            BouquetRequests.TryGetValue(key, out locString);
            break;
            
        default:
            break;
        }

        return locString != null ? locString : key;
    }


}
}
