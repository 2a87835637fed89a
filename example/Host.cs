// The host's part: builds the scene, runs the player loop and plays the input devices and the event
// system from typed input, one command a line on standard input (see README); end of input quits.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using HSVPicker;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static class Host
{
    /// <summary>
    /// Game time before which no further command is taken; only the wait command moves it, and
    /// frames keep running in the meantime.
    /// </summary>
    static float resume;

    static void Main()
    {
        Console.OutputEncoding = new UTF8Encoding(false);
        Scene.Build();
        Player.Frame();
        var lines = new BlockingCollection<string>();
        // Console.ReadLine blocks, so a background thread feeds the collection and the loop below
        // keeps running frames while no line has arrived. CompleteAdding at end of input is what
        // lets the loop see IsCompleted, and IsBackground keeps the reader from holding the
        // process open.
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        while (true)
        {
            // Keys added by a key command are down only for the one frame run right after it,
            // because the set is emptied before the next command.
            Input.keys.Clear();
            if (Time.time >= resume)
            {
                // At most one command runs per frame, and none until resume is reached. The loop
                // ends only once input has ended and every queued line was taken, so a trailing
                // wait still runs out before quitting.
                if (lines.TryTake(out string line)) Player.Safely(() => Run(line.Trim().Split(' ')));
                else if (lines.IsCompleted) break;
            }
            Player.Frame();
        }
        Player.Quit();
    }

    /// <summary>
    /// Numbers parse and print with the invariant culture, so a dot is the decimal mark whatever
    /// the locale. Printing keeps at most two decimals and drops trailing zeros: 2.456 gives 2.46
    /// and 3.0 gives 3.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    static string F(float f) => f.ToString("0.##", CultureInfo.InvariantCulture);
    static string F(Color c) => $"{F(c.r)},{F(c.g)},{F(c.b)},{F(c.a)}";

    static void Run(string[] w)
    {
        string name = w.Length > 1 ? w[1] : null;
        switch (w[0])
        {
            case "": break;
            case "mouse": Input.mousePosition = new Vector3(F(w[1]), F(w[2])); break;
            // key LeftControl+S puts both keys down for the next frame; each part must spell a
            // KeyCode member exactly, or Enum.Parse throws.
            case "key": foreach (string key in w[1].Split('+')) Input.keys.Add((KeyCode)Enum.Parse(typeof(KeyCode), key)); break;
            case "click": Pointer(name, EventTriggerType.PointerClick); break;
            case "longpress": Pointer(name, EventTriggerType.LongPress); break;
            case "enter": Pointer(name, EventTriggerType.PointerEnter); break;
            case "exit": Pointer(name, EventTriggerType.PointerExit); break;
            case "drag": Drag(new Vector2(F(w[1]), F(w[2]))); break;
            case "scroll":
                var data = new PointerEventData { position = Input.mousePosition, scrollDelta = new Vector2(0, F(w[1])) };
                Execute(Under(data.position, g => Handles(g, EventTriggerType.Scroll)), EventTriggerType.Scroll, data);
                break;
            case "type":
                TMP_InputField field = Find<TMP_InputField>(name);
                // The field is cleared and then filled one character at a time, so an input
                // validator judges each character. Words from the third on are joined back with
                // single spaces.
                Player.Safely(() => field.text = "");
                foreach (char c in string.Join(" ", w.Skip(2))) Player.Safely(() => field.Append(c));
                break;
            case "choose": Find<TMP_Dropdown>(name).value = int.Parse(w[2]); break;
            case "toggle": Toggle toggle = Find<Toggle>(name); toggle.isOn = !toggle.isOn; break;
            case "color": Find<ColorPicker>(name).CurrentColor = new Color(F(w[2]), F(w[3]), F(w[4]), w.Length > 5 ? F(w[5]) : 1); break;
            // The argument is in milliseconds: wait 250 at game time 3 sets resume to 3.25.
            case "wait": resume = Time.time + F(w[1]) / 1000; break;
            case "show": foreach (GameObject g in name == null ? Player.Roots.Where(g => g.activeSelf) : new[] { Named(name) }) Show(g, 0); break;
            default: Console.WriteLine("unknown command: " + w[0]); break;
        }
    }

    /// <summary>
    /// An object matches by its own name or by the text it shows, taking the first match in
    /// Player.Active order, so a button can be named by its label.
    /// </summary>
    static GameObject Named(string name) =>
        Player.Active().FirstOrDefault(g => g.name == name || g.GetComponent<TMP_Text>()?.text == name) ?? throw new ArgumentException("nothing shown is named " + name);

    static T Find<T>(string name) => Named(name).GetComponent<T>() ?? throw new ArgumentException(name + " is no " + typeof(T).Name);

    /// <summary>
    /// Only EventTrigger entries count as handling an event; a missing EventTrigger gives null,
    /// which == true turns into false.
    /// </summary>
    static bool Handles(GameObject g, EventTriggerType type) => g.GetComponent<EventTrigger>()?.triggers.Any(e => e.eventID == type) == true;

    // The object itself or the nearest parent that handles the event.
    static GameObject Handler(GameObject g, Func<GameObject, bool> handles)
    {
        for (Transform t = g.transform; t != null; t = t.parent)
            if (handles(t.gameObject)) return t.gameObject;
        return null;
    }

    // The topmost object under the point that handles the event.
    static GameObject Under(Vector2 point, Func<GameObject, bool> handles) =>
        Player.Active().Reverse().Where(g => g.GetComponent<Graphic>()?.Raycast(point, null) == true)
            .Select(g => Handler(g, handles)).FirstOrDefault(h => h != null);

    static void Execute(GameObject target, EventTriggerType type, PointerEventData data)
    {
        if (target == null) Console.WriteLine("nothing here takes " + type);
        else Player.Safely(() => target.GetComponent<EventTrigger>().Execute(type, data));
    }

    static void Pointer(string name, EventTriggerType type)
    {
        var data = new PointerEventData { position = Input.mousePosition };
        // A named target is hit directly, or through its nearest parent that handles the event,
        // wherever the mouse is. Without a name, the topmost handler under the mouse is used.
        Execute(name == null ? Under(data.position, g => Handles(g, type)) : Handler(Named(name), g => Handles(g, type)), type, data);
    }

    static void Drag(Vector2 to)
    {
        var data = new PointerEventData { position = Input.mousePosition };
        data.pointerDrag = Under(data.position, g => Handles(g, EventTriggerType.BeginDrag) || Handles(g, EventTriggerType.Drag));
        Execute(data.pointerDrag, EventTriggerType.BeginDrag, data);
        if (data.pointerDrag == null) return;
        // The pointer jumps to the end point in one step, so the dragged object gets a single Drag
        // event. Input.mousePosition moves too, so code reading it during Drag sees the end point.
        Input.mousePosition = data.position = to;
        Execute(data.pointerDrag, EventTriggerType.Drag, data);
        // The drop target is found by an IDropHandler component, not by an EventTrigger entry, and
        // gets OnDrop before EndDrag reaches the dragged object.
        IDropHandler drop = Under(to, g => g.GetComponent<IDropHandler>() != null)?.GetComponent<IDropHandler>();
        if (drop != null) Player.Safely(() => drop.OnDrop(data));
        Execute(data.pointerDrag, EventTriggerType.EndDrag, data);
    }

    // The renderer's stand-in: each active object with its position, size, colour, text and mesh.
    static void Show(GameObject g, int depth)
    {
        var rect = (RectTransform)g.transform;
        Vector3 position = rect.position, scale = rect.lossyScale;
        // Indent is two spaces per depth. Size is sizeDelta times the world scale, so 287.94 by
        // 98.68 under a scale of 2 prints 575.89x197.35.
        var line = new StringBuilder($"{new string(' ', 2 * depth)}{g.name} at {F(position.x)},{F(position.y)} size {F(rect.sizeDelta.x * scale.x)}x{F(rect.sizeDelta.y * scale.y)}");
        if (rect.eulerAngles.z != 0) line.Append(" turned " + F(rect.eulerAngles.z));
        if (g.GetComponent<Graphic>() is Graphic graphic)
        {
            line.Append(" colour " + F(graphic.color));
            if (graphic.vertices.Count > 0) line.Append(" mesh" + string.Concat(graphic.vertices.Select(v => $" {F(v.position.x)},{F(v.position.y)}:{F(v.color)}")));
            for (int i = 0; i + 2 < graphic.triangles.Count; i += 3) line.Append($" face {graphic.triangles[i]},{graphic.triangles[i + 1]},{graphic.triangles[i + 2]}");
        }
        if (g.GetComponent<TMP_Text>() is TMP_Text text) line.Append($" text \"{text.text.Replace("\n", "\\n")}\"");
        if (g.GetComponent<TMP_InputField>() is TMP_InputField field) line.Append($" field \"{field.text}\"");
        if (g.GetComponent<Toggle>() is Toggle toggle) line.Append(toggle.isOn ? " on" : " off");
        if (g.GetComponent<TMP_Dropdown>() is TMP_Dropdown dropdown)
            line.Append($" choice {dropdown.value}" + (dropdown.value >= 0 && dropdown.value < dropdown.options.Count ? $" \"{dropdown.options[dropdown.value]}\"" : ""));
        if (g.GetComponent<ColorPicker>() is ColorPicker picker) line.Append(" picked " + F(picker.CurrentColor));
        Console.WriteLine(line);
        for (int i = 0; i < g.transform.childCount; i++)
            if (g.transform.GetChild(i).gameObject.activeSelf) Show(g.transform.GetChild(i).gameObject, depth + 1);
    }
}
