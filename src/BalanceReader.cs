/*
 * Fetches the balance configuration as CSV text and stores it in PlayerPrefs under "Config",
 * falling back to a bundled copy. The download is kept only if it splits into as many
 * comma-separated fields as the bundled text. The static connected flag records whether the
 * download was used.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Text.RegularExpressions;

public class BalanceReader : MonoBehaviour
{
    /// <summary>
    /// True only after a download that passed the field-count check.
    /// </summary>
    public static bool connected = false;

    public bool debug;

    public bool sevenIdle;

    private string sep = ",";

    void Awake()
    {
        // Runs only when no config is stored, so once one is saved, later launches skip the
        // download.
        if (!PlayerPrefs.HasKey("Config"))
        {
            StartCoroutine(GetText());
        }
        else
        {
            Debug.Log("ALREADY HAS CONFIGS");
        }
    }

    public IEnumerator GetText()
    {
        UnityWebRequest www;

        // sevenIdle takes precedence over debug; the debug sheet is used only when debug is set
        // and sevenIdle is not.
        if (!debug && !sevenIdle)
            www = UnityWebRequest.Get("https://docs.google.com/spreadsheets/d/e/YOUR_SHEET_ID/pub?gid=0&single=true&output=csv");
        else if (sevenIdle)
            www = UnityWebRequest.Get("https://docs.google.com/spreadsheets/d/e/YOUR_SHEET_ID/pub?gid=0&single=true&output=csv");
        else
            www = UnityWebRequest.Get("https://docs.google.com/spreadsheets/d/e/YOUR_SHEET_ID/pub?gid=1822279259&single=true&output=csv");


        // Waits for the request to finish, whether it succeeds or fails.
        yield return www.SendWebRequest();

        Object textFile;
        
        if (!debug && !sevenIdle)
            textFile = Resources.Load("Balance - SCV Balance(1)");
        else if(sevenIdle)
            textFile = Resources.Load("Balance - SCV Balance(1)");
        else
            textFile = Resources.Load("SCV Balance - DebugSheet");

        // The bundled text is read before the result is checked so it can serve as the fallback in
        // both failing cases.
        TextAsset text = textFile as TextAsset;
        string localText = text.text;

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            SaveTextToPrefs(localText);
            connected = false;
        }
        else
        {
            string[] localSplit = Regex.Split(localText, sep);
            string downloaded = www.downloadHandler.text;
            string[] downloadedSplit = Regex.Split(downloaded, sep);
            // Only the field count is compared, not the content: 120 bundled fields against 118
            // downloaded keeps the bundled text.
            if (localSplit.Length == downloadedSplit.Length)
            {
                SaveTextToPrefs(downloaded);
                Debug.Log("Good file!");
                connected = true;
            }
            else
            {
                SaveTextToPrefs(localText);
                Debug.Log("Downloaded file doesn't match the internal file structure - using internal file");
                connected = false;
            }

        }
        // Releases the request once the chosen text is saved.
        www.Dispose();
    }

    private void SaveTextToPrefs(string text)
    {
        PlayerPrefs.SetString("Config", text);
    }
}
