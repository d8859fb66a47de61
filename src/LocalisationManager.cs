using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// English texts from Resources "Localisation": one key=value pair a line. A Text is translated
/// when its object name is a key.
/// </summary>
public static class LocalisationManager
{
    private static Dictionary<string, string> texts;

    /// <summary>
    /// Loads, or reloads, the texts. Translate and Initialise(root) load them on first use too,
    /// for scenes that never call this.
    /// </summary>
    public static void Initialise()
    {
        texts = new Dictionary<string, string>();

        TextAsset textAsset = Resources.Load<TextAsset>("Localisation");
        if (textAsset == null)
        {
            Debug.LogError("Localisation data not found");
            return;
        }

        string[] lines = textAsset.text.Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            // Lines without '=' are skipped; the value is everything after the first one.
            int separator = lines[i].IndexOf('=');
            if (separator <= 0)
                continue;

            string key = lines[i].Substring(0, separator).Trim();
            texts[key] = lines[i].Substring(separator + 1).Trim();
        }
    }

    /// <summary>
    /// Translates every Text under root, inactive ones included, whose object name is a key.
    /// Other texts are left as they are.
    /// </summary>
    public static void Initialise(GameObject root)
    {
        if (texts == null)
        {
            Initialise();
        }

        Text[] rootTexts = root.GetComponentsInChildren<Text>(true);
        string value;
        for (int i = 0; i < rootTexts.Length; i++)
        {
            if (texts.TryGetValue(rootTexts[i].gameObject.name, out value))
            {
                rootTexts[i].text = value;
            }
        }
    }

    /// <summary>
    /// The text for key, or the key itself when there is none.
    /// </summary>
    public static string Translate(string key)
    {
        if (texts == null)
        {
            Initialise();
        }

        string value;
        if (key != null && texts.TryGetValue(key, out value))
        {
            return value;
        }

        return key;
    }
}
