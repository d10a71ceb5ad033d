// The start of the game: does the host's part that Unity would do. It registers and builds the three
// scenes from the game's classes, runs frames at a fixed step and passes on a player's taps and clicks,
// read as typed commands from standard input (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Firebase.Messaging;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        Start();
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Execute(line);
        }
        PlayerPrefs.Save();
    }

    /// <summary>A new start of the player: the splash scene is loaded on the first frame.</summary>
    public static void Start()
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset();
        SceneKit.WiredButtons.Clear();
        Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        Engine.Frame();
    }

    /// <summary>Runs one command and prints what it did.</summary>
    public static void Execute(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        string arg = words.Length > 1 ? words[1] : "";
        try
        {
            switch (words[0])
            {
                case "wait":
                    Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                    Print("waited " + arg + " s");
                    break;
                case "tap":
                    Tap(Find(arg, true));
                    break;
                case "press":
                    Press(Find(arg, true).GetComponent<Button>(), arg);
                    break;
                case "call":
                    Call(arg, words.Skip(2).ToArray());
                    break;
                case "show":
                    Show(arg);
                    break;
                case "pause":
                case "resume":
                    Engine.Broadcast("OnApplicationPause", words[0] == "pause");
                    Print(words[0] + "d");
                    break;
                case "push":
                    FirebaseMessaging.Deliver(new Dictionary<string, string> { [arg] = words[2] });
                    break;
                default:
                    Print("unknown command: " + words[0]);
                    break;
            }
        }
        catch (Exception e)
        {
            Print("error: " + (e.InnerException ?? e).Message);
        }
    }

    private static void Print(string text) { Engine.Output.WriteLine(text); }

    private static GameObject Find(string name, bool activeOnly)
    {
        return Engine.Objects.FirstOrDefault(o => o.name == name && (o.activeInHierarchy || !activeOnly))
            ?? throw new ArgumentException("no " + (activeOnly ? "active " : "") + "object named " + name);
    }

    /// <summary>A mouse tap reaches the object's scripts only through its enabled collider.</summary>
    private static void Tap(GameObject target)
    {
        var collider = target.GetComponent<Collider2D>();
        if (collider == null || !collider.enabled)
        {
            Print(target.name + " is not tappable now");
            return;
        }
        Engine.SendMessage(target, "OnMouseUpAsButton");
        Print("tapped " + target.name);
    }

    private static void Press(Button button, string name)
    {
        if (button == null) Print(name + " has no button");
        else if (!button.gameObject.activeInHierarchy) Print(name + " is not shown");
        else if (!button.interactable) Print(name + " is not interactable");
        else
        {
            button.onClick.Invoke();
            Print("pressed " + name);
        }
    }

    /// <summary>Clicks the scene's button wired to the method, or calls the method as such a button would.</summary>
    private static void Call(string target, string[] args)
    {
        int dot = target.LastIndexOf('.');
        string owner = target.Substring(0, dot), method = target.Substring(dot + 1);
        Component component = Component(owner, method);
        if (SceneKit.WiredButtons.TryGetValue((component, SceneKit.Key(method, args)), out List<Button> buttons))
        {
            Button button = buttons.FirstOrDefault(b => b.gameObject.activeInHierarchy) ?? buttons[0];
            Press(button, button.name);
            return;
        }
        SceneKit.Invoke(component, method, args);
        Print("called " + target + (args.Length > 0 ? " " + string.Join(" ", args) : ""));
    }

    /// <summary>A script by its class name, or the script of the named object that has the method.</summary>
    private static Component Component(string owner, string method)
    {
        Component byType = Engine.Objects.Where(o => o.activeInHierarchy)
            .SelectMany(o => o.GetComponents<MonoBehaviour>()).FirstOrDefault(c => c.GetType().Name == owner);
        if (byType != null) return byType;
        return Find(owner, false).GetComponents<MonoBehaviour>().FirstOrDefault(c => c.GetType().GetMethod(method) != null)
            ?? throw new ArgumentException(owner + " has no method " + method);
    }

    /// <summary>Prints the labels' texts, the objects' active state, the animators' last trigger and the
    /// buttons' state: of a script's serialized fields, or of an object and its children.</summary>
    private static void Show(string target)
    {
        Component script = Engine.Objects.SelectMany(o => o.GetComponents<MonoBehaviour>()).FirstOrDefault(c => c.GetType().Name == target);
        if (script != null)
        {
            foreach (var f in SceneKit.SerializedFields(script.GetType()))
            {
                object value = f.GetValue(script);
                IEnumerable<object> items = value is Array array ? array.Cast<object>() : new[] { value };
                int i = 0;
                foreach (object item in items)
                {
                    string text = Describe(item);
                    if (text != null) Print("  " + f.Name + (value is Array ? "[" + i + "]" : "") + ": " + text);
                    i++;
                }
            }
            return;
        }
        foreach (Transform t in Find(target, false).GetComponentsInChildren<Transform>(true))
        {
            string details = string.Join(", ", t.gameObject.GetComponents<Component>().Select(Describe).Where(d => d != null));
            Print("  " + t.name + ": " + (t.gameObject.activeSelf ? "active" : "inactive") + (details.Length > 0 ? ", " + details : ""));
        }
    }

    private static string Describe(object item)
    {
        switch (item)
        {
            case TextMeshProUGUI label: return "\"" + label.text.Replace("\n", "\\n") + "\"" + (label.enabled ? "" : " (hidden)");
            case GameObject go: return go == null ? null : go.activeSelf ? "active" : "inactive";
            case Animator animator: return "trigger " + (animator.lastTrigger ?? "none");
            case Button button: return button.interactable ? "interactable" : "not interactable";
            case Image image: return (image.enabled ? "shown" : "hidden") + " fill " + image.fillAmount.ToString("0.00");
            default: return null;
        }
    }
}
