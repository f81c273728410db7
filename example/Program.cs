// The start: a console program that plays the Unity engine's part for the Earstim scripts. It builds
// the scene in code, calls Start, then runs one command a line from standard input, 5 s of frames after
// each, and prints every UI element, the history chart and the device's LED.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ChartAndGraph;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the scene for the managers: one GameObject carries them all, and every GameObject or
/// component a manager declares as a public field is made here and kept in Elements for Element,
/// Chart and Print to find.
/// </summary>
public class Scene
{
    /// <summary>
    /// Names that get an InputField holding this starting text; GO_PatientID starts empty.
    /// </summary>
    private static Dictionary<string, string> Inputs = new Dictionary<string, string>
    {
        { "GO_PatientID", "" }, { "GO_Voltage", "3.0" }, { "GO_Frequency", "130" }, { "GO_PulseWidth", "100" }, { "GO_Duration", "40" }
    };
    /// <summary>
    /// Objects made for fields, keyed by field name only, so two managers declaring the same name
    /// get one shared object.
    /// </summary>
    private Dictionary<string, object> Held = new Dictionary<string, object>();
    public GameObject Managers = new GameObject("Managers");
    public List<GameObject> Elements = new List<GameObject>();
    public bool Quit = false;

    public Scene()
    {
        Application.quitting += () => Quit = true;
        // AddComponent has already run Awake before Fill sets the fields, so the fields are only
        // in place by the time Start is sent below.
        Fill(Managers.AddComponent<BLE>());
        Fill(Managers.AddComponent<ButtonManager>());
        Fill(Managers.AddComponent<ChartManager>());
        // Not filled: its public fields are lists that it fills itself in Awake.
        Managers.AddComponent<TreatmentsManager>();
        Element("ButtonCurrentOn").SetActive(false);    // Duration on at the start
        // Start reaches the managers in the order they were added.
        Managers.SendMessage("Start");
    }

    public GameObject Element(string name)
    {
        // The first element made with that name, or null when no filled field had that name.
        return Elements.Find(element => element.name == name);
    }

    public CanvasBarChart Chart(string name)
    {
        return (CanvasBarChart)Held[name];
    }

    // Each public field gets the object of its name, made once and shared by the managers
    private void Fill(MonoBehaviour manager)
    {
        // DeclaredOnly leaves inherited fields alone; string fields are skipped and keep their own
        // values.
        foreach (FieldInfo field in manager.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            if (field.FieldType != typeof(string))
            {
                if (!Held.ContainsKey(field.Name))
                {
                    Held[field.Name] = Make(field.Name, field.FieldType);
                }
                field.SetValue(manager, Held[field.Name]);
            }
        }
    }

    private object Make(string name, Type type)
    {
        // Anything that is neither a GameObject nor a component, such as a list, is made with its
        // parameterless constructor and is not kept as an element.
        if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
        {
            return Activator.CreateInstance(type);
        }
        GameObject element = new GameObject(name);
        Elements.Add(element);
        if (Inputs.ContainsKey(name))
        {
            element.AddComponent<InputField>().text = Inputs[name];
        }
        if (name == "TabImage" || name == "BackgroundColor")
        {
            element.AddComponent<Image>();
        }
        if (type == typeof(GameObject))
        {
            return element;
        }
        // The type is known only at run time, so AddComponent<T> is called by reflection; for
        // example, a field canvasBarChart of type CanvasBarChart gives a GameObject named
        // canvasBarChart that holds the chart.
        return typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(type).Invoke(element, null);
    }

    // METHOD [ARG], set NAME TEXT or button 1|0, then 5 s of frames
    public void Run(string command)
    {
        // At most three parts, so the TEXT in set NAME TEXT may contain spaces; set NAME on its
        // own empties the field, and a command missing its NAME throws, which Main reports.
        string[] words = command.Trim().Split(' ', 3);
        if (words[0] == "set")
        {
            Element(words[1]).GetComponent<InputField>().text = words.Length > 2 ? words[2] : "";
        }
        else if (words[0] == "button")
        {
            BluetoothLEHardwareInterface.PushButton(words[1] == "1");
        }
        else
        {
            // Any other command calls the method of that name on each manager that has one,
            // passing the second word when the method takes an argument, e.g. Button_Clicked_Up
            // GO_Voltage.
            Managers.SendMessage(words[0], words.Length > 1 ? words[1] : null);
        }
        // 50 frames of 0.1 s make up the 5 s of simulated time after each command.
        for (int frame = 0; frame < 50; frame++)
        {
            Time.deltaTime = 0.1f;
            Managers.SendMessage("Update");
        }
    }

    public void Print()
    {
        foreach (GameObject element in Elements)
        {
            string line = element.name + (element.activeSelf ? " on" : " off");
            Text text = element.GetComponent<Text>();
            InputField input = element.GetComponent<InputField>();
            Image image = element.GetComponent<Image>();
            AudioSource sound = element.GetComponent<AudioSource>();
            if (text != null)
            {
                // Newlines become " | " so each element prints on one line.
                line += " \"" + text.text.Replace("\n", " | ") + "\"";
            }
            if (input != null)
            {
                line += " [" + input.text + "]";
            }
            if (image != null)
            {
                Color c = image.color;
                // Channels are scaled back to 0–255; Color32(145, 203, 159, 255) prints as
                // 145,203,159,255.
                line += " colour " + string.Join(",", new[] { c.r, c.g, c.b, c.a }.Select(v => Math.Round(v * 255)));
                line += " sprite " + (image.sprite == null ? "none" : image.sprite.name);
            }
            if (sound != null)
            {
                line += sound.isPlaying ? " playing" : " silent";
            }
            Console.WriteLine(line);
        }
        BarDataSource data = Chart("canvasBarChart").DataSource;
        string[] categories = { "Treatment1", "Treatment2", "Treatment3", "Treatment4" };
        foreach (string group in data.Groups)
        {
            // Zero values are left out; GetValue throws ArgumentException if the chart lacks one
            // of these categories or the group.
            Console.WriteLine("chart \"" + group + "\": " + string.Join(", ", categories.Select(c => c + " " + data.GetValue(c, group)).Where(s => !s.EndsWith(" 0"))));
        }
        Console.WriteLine("chart axis MaxValue " + Chart("barAxis").DataSource.MaxValue);
        Console.WriteLine("device LED " + BluetoothLEHardwareInterface.LedByte);
    }
}

public static class Program
{
    public static void Main()
    {
        Scene scene = new Scene();
        Console.WriteLine("Earstim example: one command a line (StartProcess, button 1, OnLED, set GO_PatientID 7, Button_HistoryClicked, ...)");
        string line;
        // The loop ends at the end of input, or once Application.quitting has set Quit.
        while (!scene.Quit && (line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "")
            {
                continue;
            }
            Console.WriteLine("> " + line);
            try
            {
                scene.Run(line);
            }
            catch (Exception e)
            {
                // The stub's SendMessage does not wrap exceptions, so this is the manager's own
                // message.
                Console.WriteLine("error: " + e.Message);
            }
            scene.Print();
        }
    }
}
