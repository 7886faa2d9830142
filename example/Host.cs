using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Does the part of the device and of Unity that the scripts don't: sets the engine up, opens the
/// loading scene, and turns typed commands into frames, taps, keys and the app's pause.
/// </summary>
public class Host
{
    readonly string dataFolder;

    /// <summary>Where every web request goes: a closed port on this machine (the device is
    /// offline), or a server on this machine that a test runs.</summary>
    public string Network { get; set; } = "http://127.0.0.1:9";

    public Host(string dataFolder)
    {
        this.dataFolder = dataFolder;
    }

    /// <summary>
    /// A new engine over the data folder, with this machine's screen, then the loading scene and
    /// the frames until the game scene is open.
    /// </summary>
    public void Start()
    {
        Engine.Reset();
        Directory.CreateDirectory(dataFolder);
        Application.persistentDataPath = dataFolder;
        Screen.dpi = 480;
        Screen.height = 1920;
        // Every request goes to this machine: a closed port unless a test set Network.
        UnityWebRequest.RedirectTo = Network;
        Scenes.Register();
        Engine.LoadScene(0);
        for (int i = 0; i < 500 && Engine.ActiveSceneName != "Game"; i++)
        {
            Engine.Frame();
        }
        Engine.Frame();
    }

    /// <summary>
    /// The app closes: the scene is torn down, so PersistData saves.
    /// </summary>
    public void Close()
    {
        Engine.Quit();
    }

    public void Execute(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return;
        }
        switch (words[0])
        {
            case "wait":
                Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "tap":
                Tap(words[1], words.Length > 2 ? words[2] : null, words.Length > 3 ? string.Join(" ", words.Skip(3)) : null);
                break;
            case "key":
                if (words.Length > 1 && Enum.TryParse(words[1], true, out KeyCode key) && key != KeyCode.None && Enum.IsDefined(typeof(KeyCode), key))
                {
                    Input.PressKey(key);
                    Engine.Frame();
                }
                else
                {
                    Engine.Output("unknown key: " + (words.Length > 1 ? words[1] : "") + " (the game reads " + string.Join(", ", Enum.GetNames(typeof(KeyCode)).Skip(1)) + ")");
                }
                break;
            case "pause":
                Engine.Pause();
                break;
            case "resume":
                Engine.Resume();
                Engine.Frame();
                break;
            case "show":
                foreach (string text in Show(words.Length > 1 ? words[1] : null))
                {
                    Engine.Output(text);
                }
                break;
            default:
                Engine.Output("unknown command: " + words[0] + " (wait S, tap PATH [METHOD [ARG]], key K, pause, resume, show [PATH])");
                break;
        }
    }

    /// <summary>
    /// A tap on the object at path, unless it is hidden or its Button is disabled or not interactable:
    /// the method that the scene wires to it runs on the nearest component that has it (arg converted
    /// to its parameter's type, what it returns printed), then the Button's own listeners. The object
    /// is selected and the mouse button is down for the frame that follows.
    /// </summary>
    public void Tap(string path, string method = null, string arg = null)
    {
        GameObject target = Find(path);
        if (target == null)
        {
            Engine.Output("no object at " + path);
            return;
        }
        EventSystem.current.SetSelectedGameObject(target);
        Input.PressMouse();
        Button button = target.GetComponent<Button>();
        if (!target.activeInHierarchy)
        {
            Engine.Output(path + " is not shown");
        }
        else if (button != null && !button.enabled)
        {
            Engine.Output(path + " is disabled");
        }
        else if (button != null && !button.interactable)
        {
            Engine.Output(path + " is not interactable");
        }
        else
        {
            if (method != null && !CallMethod(target, method, arg))
            {
                Engine.Output("no method " + method + " at " + path);
            }
            if (button != null)
            {
                Engine.Invoke(button.onClick.Invoke);
            }
        }
        Engine.Frame();
    }

    static bool CallMethod(GameObject target, string method, string arg)
    {
        for (Transform t = target.transform; t != null; t = t.parent)
        {
            foreach (MonoBehaviour behaviour in t.gameObject.GetComponents<MonoBehaviour>())
            {
                MethodInfo info = behaviour.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == (arg == null ? 0 : 1));
                if (info == null)
                {
                    continue;
                }
                Engine.Invoke(() =>
                {
                    object[] values = arg == null ? new object[0] : new[] { Convert.ChangeType(arg, info.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
                    object result = info.Invoke(behaviour, values);
                    if (info.ReturnType != typeof(void))
                    {
                        Engine.Output(method + " returned " + Convert.ToString(result, CultureInfo.InvariantCulture));
                    }
                });
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The object at a path of names from the scene's root; "name#N" is the N-th of equal names.
    /// </summary>
    public static GameObject Find(string path)
    {
        IEnumerable<GameObject> candidates = Engine.Roots;
        GameObject found = null;
        foreach (string part in path.Split('/'))
        {
            string[] nameAndIndex = part.Split('#');
            int index = nameAndIndex.Length > 1 ? int.Parse(nameAndIndex[1]) - 1 : 0;
            found = candidates.Where(g => g.name == nameAndIndex[0]).Skip(index).FirstOrDefault();
            if (found == null)
            {
                return null;
            }
            candidates = Children(found);
        }
        return found;
    }

    static IEnumerable<GameObject> Children(GameObject parent)
    {
        for (int i = 0; i < parent.transform.childCount; i++)
        {
            yield return parent.transform.GetChild(i).gameObject;
        }
    }

    /// <summary>
    /// Every active Text under path (the whole scene when none is given) as "path: text".
    /// </summary>
    public static List<string> Show(string path = null)
    {
        var lines = new List<string>();
        IEnumerable<GameObject> starts = path == null ? Engine.Roots : new[] { Find(path) }.Where(g => g != null);
        foreach (GameObject start in starts)
        {
            string prefix = path == null ? start.name : path;
            Collect(start, prefix, lines);
        }
        return lines;
    }

    static void Collect(GameObject obj, string path, List<string> lines)
    {
        if (!obj.activeInHierarchy)
        {
            return;
        }
        Text text = obj.GetComponent<Text>();
        if (text != null && text.enabled)
        {
            lines.Add(path + ": " + text.text);
        }
        var seen = new Dictionary<string, int>();
        foreach (GameObject child in Children(obj))
        {
            seen[child.name] = seen.TryGetValue(child.name, out int n) ? n + 1 : 1;
            Collect(child, path + "/" + child.name + (seen[child.name] > 1 ? "#" + seen[child.name] : ""), lines);
        }
    }
}
