// The start: does Unity's part and no more. It builds the loader scene and BT_Map in code (there are
// no scene files), runs the stand-in's player loop until Main has started, and prints the screen.
// Then each line of standard input is one frame of input, after which the screen is printed again.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The first argument names the systems CSV and the second the factions CSV; either one left out
// falls back to its file under data/.
Map.Start(args.Length > 0 ? args[0] : "data/systems.csv", args.Length > 1 ? args[1] : "data/factions.csv");
Console.Write(Map.Screen());
string line;
// hasQuit is tested first, so after a quit no further line is read; ReadLine returns null at the
// end of input, which also ends the loop.
while (!Application.hasQuit && (line = Console.ReadLine()) != null)
{
    Map.Step(line);
    // After the frame in which the game quit, only "quit" is printed in place of the screen.
    Console.Write(Application.hasQuit ? "quit\n" : Map.Screen());
}

/// <summary>
/// The two scenes, built as Unity would load them from the editor's scene files.
/// </summary>
public static class Map
{
    public static Main main;
    public static Camera cam;

    public static void Start(string systems, string factions)
    {
        // Player.Load clears the object list before calling a builder, so whatever a builder
        // creates becomes the whole new scene.
        SceneManager.scenes["Loader"] = () => new GameObject("Loader").AddComponent<LoadInnerSphere>();
        SceneManager.scenes["BT_Map"] = () => BuildMap(systems, factions);
        // Cleared so that the loop below waits for the map built in this run, not one left from an
        // earlier Start.
        main = null;
        Player.Boot("Loader");
        // At most ten frames; main?.cur_year.text stays null both while BT_Map is not yet loaded
        // and while its year text is unset. A load asked for in one frame only activates in a
        // later frame.
        for (int frame = 0; frame < 10 && main?.cur_year.text == null; frame++)
        {
            Player.RunFrame();
        }
    }

    static void BuildMap(string systems, string factions)
    {
        cam = new GameObject("Main Camera").AddComponent<Camera>();
        cam.orthographicSize = 300;
        cam.transform.position = new Vector3(0, 0, -10);

        // The star template; Label takes a star's first child, so P_Name must stay its first
        // child.
        var star = new GameObject("Star");
        star.AddComponent<SpriteRenderer>();
        star.AddComponent<SystemInfos>();
        star.AddComponent<StarClick>();
        // The parent setter adds the label to the star's children, and Clone copies children, so
        // each copy of the star gets its own label.
        new GameObject("P_Name").AddComponent<TMP_Text>().transform.parent = star.transform;
        // A prefab, out of the scene's view.
        star.SetActive(false);

        // These fields are all set before Main's Awake and Start, which the player loop calls only
        // in the frame after the one that built this scene.
        main = new GameObject("Main").AddComponent<Main>();
        main.filename = systems;
        main.faction_file = factions;
        main.star = star;
        main.eventSys = new GameObject("EventSystem").AddComponent<EventSystem>();
        main.mainSlider = new GameObject("Slider").AddComponent<Slider>();
        // The starting slider position; with it the tests expect the era 3025.
        main.mainSlider.value = 2;
        main.cur_year = Text("cur_year");
        main.sys_name_txt = Text("sys_name");
        main.sys_owner_txt = Text("sys_owner");
        main.sys_coords_txt = Text("sys_coords");
        main.sys_sarna_txt = Text("sys_sarna");
        main.autoScaler = 50;
        main.distance_font_cutoff = 250;
        // Private [SerializeField] fields, set as Unity's serializer does.
        foreach (var (field, value) in new (string, object)[] { ("cam", cam), ("zoomStep", 25f), ("minCamSize", 125f), ("maxCamSize", 500f) })
        {
            // GetField returns null for a name Main does not declare, so a renamed field fails
            // here. In the tests, scroll 1 takes size 300 to 275, and large scrolls stop at 125
            // and 500.
            typeof(Main).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(main, value);
        }
    }

    // Applies one typed line as the player's input (the README lists them), then runs the frame.
    public static void Step(string line)
    {
        // Empty entries are dropped, so repeated or trailing spaces still parse, and an empty line
        // gives no words at all.
        string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Invariant culture, so "2.5" parses on any locale; a missing word throws
        // IndexOutOfRangeException and a bad number FormatException, both caught below.
        float Number(int i) => float.Parse(word[i], CultureInfo.InvariantCulture);
        // Scroll, press, button and key last one frame only; mousePosition and pointerOverUI are
        // not reset, so they carry over to later frames.
        Input.mouseScrollDelta.y = 0;
        Input.leftButtonDown = Input.leftButton = false;
        Input.keyUp = KeyCode.None;
        try
        {
            // An empty line gives null here and only runs a frame.
            switch (word.FirstOrDefault())
            {
                case null: break;
                case "scroll": Input.mouseScrollDelta.y = Number(1); break;
                // A press also holds the button and sets the cursor, through the jump into "drag".
                case "down": Input.leftButtonDown = true; goto case "drag";
                case "drag": Input.leftButton = true; Input.mousePosition = new Vector3(Number(1), Number(2), 0); break;
                // Any word other than "on" turns the flag off.
                case "ui": EventSystem.current.pointerOverUI = word[1] == "on"; break;
                case "slider": main.mainSlider.value = Number(1); main.ValueChangeCheck(); break;
                case "link": main.OpenLink(); break;
                case "esc": Input.keyUp = KeyCode.Escape; break;
                case "click":
                    // A name with spaces is joined back with single spaces; First throws
                    // InvalidOperationException when no active star has the name, which is caught
                    // below.
                    SystemInfos star = Stars().First(s => s.sys_name == string.Join(' ', word.Skip(1)));
                    // OnMouseDown is private, so it is called by reflection, as the player would
                    // call it on a click.
                    typeof(StarClick).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(star.GetComponent<StarClick>(), null);
                    break;
                // Any unknown first word is reported the same way as a bad number.
                default: throw new FormatException();
            }
        }
        catch (Exception e) when (e is FormatException or IndexOutOfRangeException or InvalidOperationException)
        {
            // This line goes to standard output, ahead of the screen printed for this frame.
            Console.WriteLine("not understood: " + line);
        }
        // The frame runs even for a line that was not understood.
        Player.RunFrame();
    }

    static TMP_Text Text(string name) => new GameObject(name).AddComponent<TMP_Text>();

    /// <summary>
    /// Only active objects are found, so the inactive star template never appears here.
    /// </summary>
    public static SystemInfos[] Stars() => UnityEngine.Object.FindObjectsOfType<SystemInfos>();

    public static GameObject Label(SystemInfos star) => star.transform.Cast<Transform>().First().gameObject;

    public static string Screen()
    {
        Vector3 at = cam.transform.position;
        var screen = new StringBuilder($"era {main.cur_year.text}; camera at {at.x:0.#}, {at.y:0.#}, size {cam.orthographicSize}\n");
        foreach (SystemInfos star in Stars())
        {
            Color c = star.GetComponent<SpriteRenderer>().color;
            // Each channel is scaled to 0-255, rounded and written as two hex digits: (1, 0, 0)
            // gives FF0000.
            string colour = string.Concat(new[] { c.r, c.g, c.b }.Select(v => ((int)Math.Round(v * 255)).ToString("X2")));
            screen.Append($"  {star.sys_name}: {star.sys_owner} #{colour}, scale {star.transform.localScale.x}, label {(Label(star).activeSelf ? "shown" : "hidden")}\n");
        }
        // A text that is still null prints as nothing between the bars.
        return screen.Append($"panel: {main.sys_name_txt.text} | {main.sys_owner_txt.text} | {main.sys_coords_txt.text} | {main.sys_sarna_txt.text}\n").ToString();
    }
}
