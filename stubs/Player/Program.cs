// Stand-in for the Unity player: loads the game's main scene through the game's own start, steps
// frames, shows the screen as text and takes the user's input from standard input, one command a
// line: screen | click PATH | drag PATH PATH | hover PATH | type PATH TEXT | key KEY SECONDS |
// wait SECONDS | quit. PATH is an object's path from its root, as `screen` prints it.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static class Program
{
    static void Main()
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        Engine.LoadScene(Alchemy.MainScene.Build);
        Engine.Step();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            if (command == "quit") break;
            try { Execute(command, rest); }
            catch (ArgumentException e) { Console.WriteLine(e.Message); }
        }
    }

    static void Execute(string command, string rest)
    {
        switch (command)
        {
            case "screen": Screen(); break;
            case "click": Engine.Click(Object(rest)); break;
            case "hover": Engine.Hover(Object(rest)); break;
            case "drag":
                var (from, to) = Split(rest, true);
                Engine.Drag(Object(from), Object(to));
                break;
            case "type":
                var (field, text) = Split(rest, false);
                Engine.Type(Object(field), text);
                break;
            case "key":
                var parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length != 2 || !Enum.TryParse(parts[0], true, out KeyCode key)) throw new ArgumentException("usage: key KEY SECONDS");
                Engine.HoldKey(key, Seconds(parts[1]));
                break;
            case "wait": Engine.Run(Seconds(rest)); break;
            default: throw new ArgumentException("commands: screen, click PATH, drag PATH PATH, hover PATH, type PATH TEXT, key KEY SECONDS, wait SECONDS, quit");
        }
    }

    static float Seconds(string text) =>
        float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float s) ? s : throw new ArgumentException("not a number of seconds: " + text);

    static GameObject Object(string path) => Engine.Find(path) ?? throw new ArgumentException("no such object: " + path);

    /// <summary>Splits "PATH REST" at the space after which the first part names an object (and,
    /// for two paths, the second too).</summary>
    static (string, string) Split(string text, bool bothPaths)
    {
        for (int i = text.Length - 1; i > 0; i--)
        {
            if (text[i] != ' ') continue;
            string first = text.Substring(0, i), second = text.Substring(i + 1);
            if (Engine.Find(first) != null && (!bothPaths || Engine.Find(second) != null)) return (first, second);
        }
        throw new ArgumentException("no such object in: " + text);
    }

    /// <summary>Every active Text, Button, InputField, drag board and mouse target by its path.</summary>
    static void Screen()
    {
        foreach (var root in new List<GameObject>(Engine.Roots)) Show(root.transform);
    }

    static void Show(Transform t)
    {
        var go = t.gameObject;
        if (!go.activeSelf) return;
        string path = Engine.PathOf(go);
        if (go.TryGetComponent(out Button _)) Console.WriteLine($"[Button] {path}  {Label(t)}");
        else if (go.TryGetComponent(out InputField input)) Console.WriteLine($"[Input] {path} = {input.text}");
        else if (go.TryGetComponent(out IBeginDragHandler _) || go.TryGetComponent(out IPointerDownHandler _)) Console.WriteLine($"[Drag] {path}");
        else if (go.TryGetComponent(out Text text) && text.text.Length > 0) Console.WriteLine($"[Text] {path} : {text.text}");
        if (go.components.Exists(c => c is MonoBehaviour && Engine.FindMethod(c.GetType(), "OnMouseDown") != null))
            Console.WriteLine($"[Mouse] {path}");
        foreach (Transform child in t)
            if (!child.gameObject.TryGetComponent(out Text _) || !go.TryGetComponent(out Button _)) Show(child);
    }

    /// <summary>A button's words: its own Text or the Texts of its active children.</summary>
    static string Label(Transform t)
    {
        var words = new List<string>();
        if (t.gameObject.TryGetComponent(out Text own) && own.text.Length > 0) words.Add(own.text);
        foreach (Transform child in t)
            if (child.gameObject.activeSelf && child.gameObject.TryGetComponent(out Text text) && text.text.Length > 0) words.Add(text.text);
        return string.Join(" ", words);
    }
}
