// The example's start and its typed commands, one a line: wait SECONDS, click NAME,
// hold NAME SECONDS, texts. Public, so tests can click through the same scenes.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Commands
{
    private static readonly PointerEventData Pointer = new PointerEventData(null);

    public static void Main()
    {
        Scenes.Setup();
        Host.LoadScene("First");
        Host.Frame();
        string line;
        while (!Host.HasQuit && (line = Console.ReadLine()) != null)
            Run(line);
        if (Host.HasQuit) Console.WriteLine("The game has quit.");
    }

    public static void Run(string line)
    {
        Console.WriteLine("> " + line);
        var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        var command = words.Length == 0 ? "" : words[0] + words.Length;
        float seconds;
        var number = float.TryParse(line.Substring(line.LastIndexOf(' ') + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds);
        if (command == "wait2" && number) Host.Run(seconds);
        else if (command == "click2") Click(words[1]);
        else if (command == "hold3" && number) Hold(words[1], seconds);
        else if (command == "texts1") Texts();
        else if (command != "") Console.WriteLine("Commands: wait SECONDS, click NAME, hold NAME SECONDS, texts");
    }

    // The active object of that name, or null after saying there is none.
    public static GameObject Find(string name)
    {
        var go = GameObject.Find(name);
        if (go == null) Console.WriteLine("No active object named " + name);
        return go;
    }

    public static bool Click(string name)
    {
        return Hold(name, 0);
    }

    // Pointer down, the mouse held that long, up and click, then one frame. An object with a
    // collider and no pointer handler gets OnMouseDown instead.
    public static bool Hold(string name, float seconds)
    {
        var go = Find(name);
        if (go == null) return false;
        if (go.GetComponents<IEventSystemHandler>().Length == 0)
        {
            if (go.GetComponent<Collider>() == null)
            {
                Console.WriteLine(name + " can't be clicked");
                return false;
            }
            go.SendMessage("OnMouseDown");
        }
        else
        {
            Host.MouseButton = true;
            foreach (var handler in go.GetComponents<IPointerDownHandler>()) handler.OnPointerDown(Pointer);
            Host.Run(seconds);
            foreach (var handler in go.GetComponents<IPointerUpHandler>()) handler.OnPointerUp(Pointer);
            foreach (var handler in go.GetComponents<IPointerClickHandler>()) handler.OnPointerClick(Pointer);
            Host.MouseButton = false;
        }
        Host.Frame();
        return true;
    }

    // Prints each visible, non-empty Text as "name: text".
    public static void Texts()
    {
        foreach (var text in Object.FindObjectsOfType<Text>())
            if (text.text != "") Console.WriteLine(text.name + ": " + text.text.Replace("\n", " / "));
    }
}
