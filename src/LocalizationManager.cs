using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Translates keys with the table in Resources/Localization: one "key,text" a line, split on the
/// first comma only, so a text may hold commas. English is the only language shipped.
/// </summary>
public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager instace;

    public delegate void UpdateTranslation();
    public static event UpdateTranslation OnUpdateTranslation;

    private Dictionary<string, string> texts = new Dictionary<string, string>();

    /// <summary>
    /// The table is loaded here, since other scripts translate during their own OnEnable.
    /// </summary>
    void Awake()
    {
        instace = this;
        LoadTable();
    }

    void Start()
    {
        foreach (LocalizeText label in FindObjectsOfType<LocalizeText>(true))
        {
            Text target = label.text != null ? label.text : label.GetComponent<Text>();
            if (target != null)
            {
                target.text = TranslateDynamicText(label.key);
            }
        }
        if (OnUpdateTranslation != null)
        {
            OnUpdateTranslation();
        }
    }

    void LoadTable()
    {
        texts.Clear();
        TextAsset table = Resources.Load("Localization") as TextAsset;
        if (table == null)
        {
            Debug.LogError("Localization table not found");
            return;
        }
        foreach (string rawLine in table.text.Split('\n'))
        {
            string line = rawLine.TrimEnd('\r');
            int comma = line.IndexOf(',');
            if (comma <= 0)
            {
                continue;
            }
            string key = line.Substring(0, comma).Trim().TrimStart('\uFEFF');
            texts[key] = line.Substring(comma + 1);
        }
    }

    /// <summary>
    /// The text of key, or the key itself when the table lacks it.
    /// </summary>
    public string TranslateDynamicText(string key)
    {
        string text;
        if (key != null && texts.TryGetValue(key, out text))
        {
            return text;
        }
        return key;
    }

    public string TranslateDynamicText(string key, string suffix)
    {
        return TranslateDynamicText(key) + suffix;
    }
}
