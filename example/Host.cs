// The example host: Unity's part and no more. It registers the scenes, runs frames and passes the
// clicks typed on standard input, one command a line:
//   click NAME   click the object NAME on screen (its pointer handlers, Button or Toggle)
//   cell C R     click the cell of column C and row R (0 to 8)
//   wait S       let S seconds of frames pass
//   show         print what a player sees
// The persistent data go to the folder that the environment variable SUDOKU_DATA names (default: sudoku-data).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    public const float FrameTime = 0.05f;

    public static void Main()
    {
        Start(Environment.GetEnvironmentVariable("SUDOKU_DATA") ?? "sudoku-data");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                Execute(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e);
            }
        }
    }

    public static void Start(string dataPath)
    {
        Directory.CreateDirectory(dataPath);
        Application.persistentDataPath = Path.GetFullPath(dataPath);
        Scenes.Register();
        LoadScene(Scenes.Menu);
    }

    public static void LoadScene(int scene)
    {
        SceneManager.LoadScene(scene);
        EngineLoop.RunFrame(FrameTime);
        EngineLoop.RunFrame(FrameTime);
    }

    public static void Execute(string line)
    {
        var words = line.Trim().Split(' ');
        if (words[0] == "" || words[0].StartsWith("#"))
        {
            return;
        }
        Console.WriteLine("> " + line.Trim());
        switch (words[0])
        {
            case "click":
                Click(line.Trim().Substring(6));
                break;
            case "cell":
                Click("Cell " + words[1] + " " + words[2]);
                break;
            case "wait":
                Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                return;
            case "show":
                Show();
                return;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                return;
        }
        Wait(4 * FrameTime);
    }

    private static void Click(string name)
    {
        var target = GameObject.Find(name);
        if (target == null)
        {
            Console.WriteLine("nothing named " + name + " is on screen");
            return;
        }
        var eventData = new PointerEventData();
        foreach (var handler in target.GetComponents<IPointerDownHandler>())
        {
            handler.OnPointerDown(eventData);
        }
        foreach (var handler in target.GetComponents<IPointerClickHandler>())
        {
            handler.OnPointerClick(eventData);
        }
    }

    public static void Wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / FrameTime); i++)
        {
            EngineLoop.RunFrame(FrameTime);
        }
    }

    private static void Show()
    {
        var visible = EngineLoop.SceneObjects.Where(o => o.activeInHierarchy).ToList();
        Console.WriteLine("scene: " + (EngineLoop.LoadedScene == Scenes.Menu ? "menu" : "game"));
        Console.WriteLine("panels: " + string.Join(", ", visible.Select(o => o.name).Where(n => (n.Contains("Panel") || n.Contains("PopUp")) && !n.StartsWith("Canvas"))));
        Console.WriteLine("buttons: " + string.Join(", ", visible.SelectMany(o => o.GetComponents<Button>()).Select(b => b.name + (b.interactable ? "" : "(off)"))));
        foreach (var text in visible.SelectMany(o => o.GetComponents<Text>()).Where(t => t.text != ""))
        {
            Console.WriteLine("  " + text.name + ": " + text.text);
        }
        Console.WriteLine("images: " + string.Join(", ", visible.SelectMany(o => o.GetComponents<Image>()).Where(i => i.sprite != null).Select(i => i.name + "=" + i.sprite.name)));
        foreach (var label in EngineLoop.Labels)
        {
            Console.WriteLine("  label: " + label);
        }
        if (GameObject.Find("Cell 0 0") != null)
        {
            ShowGrid();
        }
    }

    // One token a cell: big numbers, (pencil marks), '.' when empty, then # frozen, ! in error,
    // * selected, = same number as the selection, + in the selection's row, column or block.
    private static void ShowGrid()
    {
        var done = UnityEngine.Object.FindObjectsOfType<NumberScript>().Where(n => n.GetComponent<Image>().color.a < 1f);
        Console.WriteLine("numbers done: " + string.Join(" ", done.Select(n => n.name.Replace("Button", ""))));
        for (int row = 0; row < 9; row++)
        {
            Console.WriteLine(string.Concat(Enumerable.Range(0, 9).Select(col => CellToken(GameObject.Find("Cell " + col + " " + row)).PadRight(7) + " ")).TrimEnd());
        }
    }

    public static string CellToken(GameObject cell)
    {
        var shown = cell.GetComponentsInChildren<SpriteRenderer>().Where(r => r.enabled).ToList();
        Func<string, bool> isShown = name => shown.Any(r => r.name == name);
        var numbers = shown.Where(r => r.name.StartsWith("Number")).Select(r => r.sprite.name).ToList();
        string big = string.Concat(numbers.Where(s => !s.Contains("pleins")).Select(s => s.Last()));
        string small = string.Concat(numbers.Where(s => s.Contains("pleins")).Select(s => s.Last()));
        string token = numbers.Count == 0 ? "." : big + (small == "" ? "" : "(" + small + ")");
        bool inError = shown.Any(r => r.name == "ErrorSprite" && r.sprite != null && r.sprite.name == "selection pour anim");
        return token + (isShown("FrozenSprite") ? "#" : "") + (inError ? "!" : "") + (isShown("SelectionSprite") ? "*" : "")
            + (isShown("SelectionSameNumberSprite") ? "=" : "") + (isShown("SelectionInvolvedSprite") ? "+" : "");
    }
}
