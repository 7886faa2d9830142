/*
 * Pairs a localization key with its Text; Reset fills in the reference in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalizeText : MonoBehaviour
{
    public string key;
    public Text text;

    private void Reset()
    {
        text = GetComponent<Text>();
    }
}
