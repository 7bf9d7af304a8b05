using System;
using System.Globalization;
using System.Linq;
using System.Text;
using ControlFreak2;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the game at a fixed frame step from typed commands, and prints the screen.
/// </summary>
public static class Commands
{
    public const float Step = 0.1f;

    /// <summary>
    /// Loads the first scene, the loader, and runs its frame, then the game scene's first.
    /// </summary>
    public static void Start()
    {
        Scenes.Register();
        Host.LoadScene("Loader");
        Host.Frame(Step);
        Host.Frame(Step);
    }

    public static void Run(string line)
    {
        string[] words = line.Trim().Split(' ', 2);
        string argument = words.Length > 1 ? words[1] : "";
        int frames = 1;
        switch (words[0])
        {
            case "wait": frames = Math.Max(1, (int)Math.Round(float.Parse(argument, CultureInfo.InvariantCulture) / Step)); break;
            case "press": CF2Input.Press(argument); break;
            case "key": Input.Press(Enum.Parse<KeyCode>(argument)); break;
            case "click": Click(argument); break;
            case "type": Type(argument); break;
            case "show": Console.Write(Show()); break;
            case "quit": Application.Quit(); break;
            default: Console.WriteLine("Commands: wait SECONDS, press NAME, key NAME, click PATH, type TEXT, show, quit"); break;
        }
        for (int i = 0; i < frames && !Host.QuitRequested; i++)
        {
            Host.Frame(Step);
        }
    }

    /// <summary>
    /// The object at a path of names from a root; a number picks the n-th child.
    /// </summary>
    public static GameObject Find(string path)
    {
        string[] names = path.Split('/');
        GameObject go = Host.Live.Where(o => o.transform.parent == null && o.name == names[0]).OrderBy(o => !o.activeSelf).FirstOrDefault();
        for (int i = 1; i < names.Length && go != null; i++)
        {
            Transform t = go.transform;
            Transform child = int.TryParse(names[i], out int n)
                ? (n < t.childCount ? t.GetChild(n) : null)
                : Enumerable.Range(0, t.childCount).Select(t.GetChild).FirstOrDefault(c => c.name == names[i]);
            go = child?.gameObject;
        }
        return go;
    }

    static void Click(string path)
    {
        GameObject go = Find(path);
        Button button = go?.GetComponent<Button>();
        if (button == null || !go.activeInHierarchy)
        {
            Console.WriteLine("No button on screen at " + path);
            return;
        }
        button.onClick.Invoke();
    }

    static void Type(string text)
    {
        TMP_InputField input = Host.Live.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<TMP_InputField>()).FirstOrDefault(f => f != null);
        if (input == null)
        {
            Console.WriteLine("No text input on screen");
            return;
        }
        input.text = text;
        input.onSubmit.Invoke(text);
    }

    /// <summary>
    /// Each active object with its texts, colours, fill amounts, textures and position.
    /// </summary>
    public static string Show()
    {
        StringBuilder screen = new StringBuilder();
        foreach (GameObject root in Host.Live.Where(o => o.transform.parent == null).ToList())
        {
            Describe(root, 0, screen);
        }
        return screen.ToString();
    }

    static void Describe(GameObject go, int depth, StringBuilder screen)
    {
        if (!go.activeSelf) return;
        StringBuilder line = new StringBuilder(new string(' ', depth * 2) + go.name);
        if (go.GetComponent<Button>() != null) line.Append(" [button]");
        if (go.GetComponent<Text>() is Text text) line.Append(" \"" + text.text + "\"");
        if (go.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI tmp) line.Append(" \"" + tmp.text + "\"");
        if (go.GetComponent<TMP_InputField>() is TMP_InputField input) line.Append(" input \"" + input.text + "\"");
        if (go.GetComponent<Graphic>() is Graphic graphic && !graphic.color.Equals(Color.white)) line.Append(" " + graphic.color);
        if (go.GetComponent<Image>() is Image image) line.Append(" fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
        if (go.GetComponent<RawImage>()?.texture is Texture texture) line.Append(" texture " + texture.name);
        if (go.GetComponent<Toggle>() is Toggle toggle) line.Append(toggle.isOn ? " [on]" : " [off]");
        if (go.transform.position.magnitude > 0) line.Append(" at " + go.transform.position);
        screen.AppendLine(line.ToString());
        for (int i = 0; i < go.transform.childCount; i++)
        {
            Describe(go.transform.GetChild(i).gameObject, depth + 1, screen);
        }
    }
}
