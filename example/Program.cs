/*
 * The start: does Unity's part as the host of the game. It builds the scene, runs frames at a fixed
 * step and takes typed commands, one a line, from standard input (see README.md).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TelsaVel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Main's loop runs until standard input ends or a quit command makes Execute return false, so the
/// app always goes through the same pause-then-quit path.
/// </summary>
public static class Program
{
    public static void Main()
    {
        // Scene.Build is passed as a delegate, not called here, so Host.Load is what runs it.
        Host.Load(Scene.Build);
        Console.WriteLine("Started. Commands: run, key, touch, click, set, pause, resume, show, voxel, quit.");
        string line;
        // ReadLine returns null at end of input, which ends the loop without a quit command having
        // been typed.
        while ((line = Console.ReadLine()) != null)
        {
            // Execute returns false only for quit, so returning here skips the second quit below.
            if (!Commands.Execute(line))
                return;
        }
        // Input ran out without a quit command, so the app is closed exactly as a typed quit would
        // close it.
        Commands.Execute("quit");
    }
}

/// <summary>
/// Parses one command line at a time and drives the game through Host. Commands that change input
/// or UI run one frame afterwards. Queries and run do not take that extra frame.
/// </summary>
public static class Commands
{
    /// <summary>
    /// Finger id to the hold-acting button that finger began on. The entry is removed when that
    /// finger's Ended or Canceled phase arrives, so the matching release reaches the same button.
    /// </summary>
    static readonly Dictionary<int, GameObject> s_Held = new Dictionary<int, GameObject>();

    /// <summary>
    /// Runs one command; input commands also run one frame, so the game sees them. False once the
    /// app has quit.
    /// </summary>
    public static bool Execute(string line)
    {
        // Runs of spaces yield no empty words: "  key  W down " becomes key, W, down. Only the
        // space character separates words.
        string[] args = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines whose first word starts with # do nothing and keep the session
        // going.
        if (args.Length == 0 || args[0].StartsWith("#"))
            return true;

        // Bad input from any command ends up in the catch below. A missing word throws
        // IndexOutOfRangeException, a bad number throws FormatException, and an unknown enum name
        // or path throws ArgumentException. One bad line is reported without ending the session.
        try
        {
            switch (args[0])
            {
                case "run":
                    // The number goes through Number, so "run 2.5" parses the same in every
                    // locale.
                    Host.Run(Number(args[1]));
                    break;
                case "key":
                    // Key names ignore case, so "w" matches KeyCode.W. Any third word other than
                    // "down", including "up", releases the key.
                    Input.SetKey(Enum.Parse<KeyCode>(args[1], true), args[2] == "down");
                    // The frame runs after the state change, so the game's update sees the new key
                    // state.
                    Host.Frame();
                    break;
                case "touch":
                    // Words are the finger id, a case-insensitive phase such as "began", and the x
                    // and y screen position in pixels.
                    Touch(int.Parse(args[1]), Enum.Parse<TouchPhase>(args[2], true), new Vector2(Number(args[3]), Number(args[4])));
                    Host.Frame();
                    break;
                case "click":
                    Button button = Find(args[1]).GetComponent<Button>();
                    // Mirrors what a real pointer could reach. A hidden or non-interactable button
                    // is refused, and the early return skips the frame.
                    if (!button.gameObject.activeInHierarchy || !button.interactable)
                    {
                        Console.WriteLine(args[1] + " can't be clicked now");
                        return true;
                    }
                    // Listeners are invoked directly rather than through the event system, so no
                    // raycast is involved.
                    button.onClick.Invoke();
                    Host.Frame();
                    break;
                case "set":
                    // Everything after the path is rejoined with single spaces, so "set Canvas/X
                    // hello   world" sets "hello world". With no words after the path, the value
                    // is the empty string.
                    Set(Find(args[1]), string.Join(" ", args, 2, args.Length - 2));
                    Host.Frame();
                    break;
                case "pause":
                case "resume":
                    // Both words share one branch; the word itself picks the flag.
                    Host.Pause(args[0] == "pause");
                    Host.Frame();
                    break;
                case "show":
                    // show and voxel only print state; no frame runs, so the game is left exactly
                    // as it was.
                    Console.WriteLine(Show(Find(args[1])));
                    break;
                case "voxel":
                    Console.WriteLine(Voxel(new Vector3(Number(args[1]), Number(args[2]), Number(args[3]))));
                    break;
                case "quit":
                    // As on a phone, the app goes to the background before it is closed.
                    Host.Pause(true);
                    // Return false tells Main to stop reading input.
                    Host.Quit();
                    return false;
                default:
                    // An unknown command is only reported; the session continues.
                    Console.WriteLine("Unknown command: " + args[0]);
                    break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is NullReferenceException)
        {
            // Only the four exception kinds in the filter are reported here; any other kind
            // propagates out of Execute and Main.
            Console.WriteLine("Can't do \"" + line.Trim() + "\": " + e.Message);
        }
        // Every command except quit reaches this line, including the failed ones.
        return true;
    }

    /// <summary>
    /// A scene path: the root object's name, then child names, e.g. Canvas/MainPanel/Btn_Menu.
    /// </summary>
    public static GameObject Find(string path)
    {
        // Splitting into at most two parts keeps the rest of the path whole.
        // "Canvas/MainPanel/Btn_Menu" gives "Canvas" and "MainPanel/Btn_Menu", and Transform.Find
        // walks the latter child by child.
        string[] names = path.Split('/', 2);
        GameObject root = GameObject.Find(names[0]);
        if (root != null && names.Length > 1)
        {
            Transform child = root.transform.Find(names[1]);
            root = child != null ? child.gameObject : null;
        }
        // A missing root and a missing child both end as this ArgumentException, which Execute
        // prints as "no object at" plus the path.
        if (root == null)
            throw new ArgumentException("no object at " + path);
        return root;
    }

    /// <summary>
    /// The block id and dir at a world position, as "id dir"; "none" where no chunk is loaded.
    /// </summary>
    public static string Voxel(Vector3 position)
    {
        // A null result means the position lies in no loaded chunk.
        GameObject chunkObj = Engine.PositionToChunk(position);
        if (chunkObj == null)
            return "none";

        Chunk chunk = chunkObj.GetComponent<Chunk>();
        // The world position is converted to an index inside that chunk. The printed pair is the
        // voxel's data field, then its dir field.
        CustomVoxelData voxel = chunk.GetVoxel(chunk.PositionToVoxelIndex(position));
        return voxel.data + " " + voxel.dir;
    }

    static float Number(string text)
    {
        // Invariant culture makes "1.5" parse the same on every machine, where a comma-decimal
        // locale would otherwise reject or misread it.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A finger on the screen. Over a button that acts while held, it presses and releases it as
    /// the event system would.
    /// </summary>
    static void Touch(int finger, TouchPhase phase, Vector2 position)
    {
        // The touch state is set first, so the frame that follows sees the finger whether or not a
        // button was hit.
        Input.SetTouch(finger, phase, position);
        GameObject held;
        // Only Began presses anything, and only once the UI controller exists. Moved and
        // Stationary phases change no button.
        if (phase == TouchPhase.Began && Global.uiController != null)
        {
            List<RaycastResult> results = new List<RaycastResult>();
            // The canvas raycaster collects every graphic under the point into results.
            Global.uiController.GetComponent<GraphicRaycaster>().Raycast(new PointerEventData(EventSystem.current) { position = position }, results);
            foreach (RaycastResult result in results)
            {
                // Only objects registered in Scene.Hold react here. Ordinary buttons are pressed
                // with the click command instead.
                if (Scene.Hold.ContainsKey(result.gameObject))
                {
                    s_Held[finger] = result.gameObject;
                    // true means pressed; the same callback later gets false on release.
                    Scene.Hold[result.gameObject](true);
                }
            }
        }
        else if ((phase == TouchPhase.Ended || phase == TouchPhase.Canceled) && s_Held.TryGetValue(finger, out held))
        {
            // The entry is removed before the release callback runs. The null check skips a button
            // object that no longer compares as live.
            s_Held.Remove(finger);
            if (held != null)
                Scene.Hold[held](false);
        }
    }

    static void Set(GameObject target, string value)
    {
        // An input field is tried first, then a slider, then a dropdown; the first one found takes
        // the value.
        InputField input = target.GetComponent<InputField>();
        Slider slider = target.GetComponent<Slider>();
        Dropdown dropdown = target.GetComponent<Dropdown>();
        if (input != null)
        {
            input.text = value;
            // Assigning text raises no end-edit event, so it is invoked by hand with the new text,
            // as when a user finishes typing.
            input.onEndEdit.Invoke(input.text);
        }
        else if (slider != null)
        {
            // Unity's Slider clamps the assignment to minValue..maxValue. For example, 9 on
            // Slider_WorldSize becomes 6.
            slider.value = Number(value);
        }
        else if (dropdown != null)
        {
            // A dropdown takes an option index, so the value must be a whole number; "1.0" throws
            // FormatException.
            dropdown.value = int.Parse(value);
        }
        else
        {
            // Caught by Execute and printed; no frame runs because the throw skips Host.Frame.
            throw new ArgumentException(target.name + " takes no value");
        }
    }

    public static string Show(GameObject target)
    {
        Vector3 p = target.transform.position;
        // "0.##" prints at most two decimals and drops trailing zeros: 8.0 prints as 8, and 1.256
        // prints as 1.26.
        string text = target.name + ": active=" + target.activeInHierarchy + string.Format(CultureInfo.InvariantCulture, " position=({0:0.##}, {1:0.##}, {2:0.##})", p.x, p.y, p.z);
        Text label = target.GetComponent<Text>();
        Image image = target.GetComponent<Image>();
        Selectable selectable = target.GetComponent<Selectable>();
        InputField input = target.GetComponent<InputField>();
        Slider slider = target.GetComponent<Slider>();
        // Each part is appended only when its component exists, always in this order.
        if (label != null)
            text += " text=\"" + label.text + "\"";
        if (image != null)
            text += " fill=" + image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture) + (image.sprite != null ? " sprite=" + image.sprite.name : "");
        if (selectable != null)
            text += " interactable=" + selectable.interactable;
        if (input != null)
            text += " input=\"" + input.text + "\"";
        if (slider != null)
            text += " value=" + slider.value.ToString("0.###", CultureInfo.InvariantCulture);
        List<string> children = new List<string>();
        // Only direct children are listed, by name.
        for (int i = 0; i < target.transform.childCount; i++)
            children.Add(target.transform.GetChild(i).name);
        // The children part is left out entirely when there are none.
        return text + (children.Count > 0 ? " children=[" + string.Join(", ", children) + "]" : "");
    }
}
