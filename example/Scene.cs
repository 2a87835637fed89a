// The scene that Unity would load: objects, components, prefabs, inspector values and the
// EventTrigger entries, built in code. Art is left out: images are plain coloured rectangles.
using System.Collections.Generic;
using System.Reflection;
using HSVPicker;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

static class Scene
{
    static readonly Color Panel = new Color(0.2f, 0.2f, 0.2f), Widget = new Color(0.9f, 0.9f, 0.9f);

    // A node placed by its top left corner, in its parent's coordinates.
    static GameObject Node(string name, GameObject parent, float x, float y, float width = 0, float height = 0)
    {
        var g = new GameObject(name);
        // Passing false keeps the local coordinates unchanged; a node with no parent stays a root.
        if (parent != null) g.transform.SetParent(parent.transform, false);
        var rect = (RectTransform)g.transform;
        rect.localPosition = new Vector3(x, y);
        rect.sizeDelta = new Vector2(width, height);
        // With the pivot at the top left, localPosition is the node's top left corner. Since y
        // grows upward, children are laid out at negative y to go down.
        rect.pivot = new Vector2(0, 1);
        return g;
    }

    /// <summary>
    /// Adds a new component and returns it, so a node can be built and its component used in one
    /// expression.
    /// </summary>
    static T With<T>(this GameObject g) where T : Component, new() => g.AddComponent<T>();

    static Image Picture(GameObject parent, string name, float x, float y, float width, float height, Color color)
    {
        Image image = Node(name, parent, x, y, width, height).With<Image>();
        image.color = color;
        return image;
    }

    static TextMeshProUGUI Label(GameObject parent, string name, float x, float y, string text, float width = 200)
    {
        TextMeshProUGUI label = Node(name, parent, x, y, width, 20).With<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// Reuses the object's EventTrigger or adds the first one. Each call appends a new entry, even
    /// for an event type already listed, and returns that entry's callback for the caller to attach
    /// a listener to.
    /// </summary>
    static EventTrigger.TriggerEvent On(GameObject g, EventTriggerType type)
    {
        EventTrigger trigger = g.GetComponent<EventTrigger>() ?? g.With<EventTrigger>();
        var entry = new EventTrigger.Entry { eventID = type };
        trigger.triggers.Add(entry);
        return entry.callback;
    }

    static GameObject Button(GameObject parent, string text, float x, float y)
    {
        // The button is named by its own text and also shows it on a child label, so the host can
        // reach it by either.
        GameObject button = Picture(parent, text, x, y, 110, 30, Widget).gameObject;
        Label(button, "Label", 5, -5, text, 100);
        return button;
    }

    static TMP_InputField Field(GameObject parent, string name, float x, float y, string text = "", float width = 80)
    {
        // The input field sits on the same object as its background image, so one object carries
        // both the colour and the field text.
        TMP_InputField field = Picture(parent, name, x, y, width, 24, Widget).gameObject.With<TMP_InputField>();
        field.text = text;
        return field;
    }

    static Toggle Check(GameObject parent, string name, float x, float y) => Picture(parent, name, x, y, 24, 24, Widget).gameObject.With<Toggle>();

    static TMP_Dropdown Dropdown(GameObject parent, string name, float x, float y, params string[] options)
    {
        TMP_Dropdown dropdown = Picture(parent, name, x, y, 150, 24, Widget).gameObject.With<TMP_Dropdown>();
        dropdown.options.AddRange(options);
        return dropdown;
    }

    /// <summary>
    /// Sets a field by reflection, public or not, for inspector values the component does not
    /// expose. A misspelt name makes GetField return null and SetValue throw.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    public static void Build()
    {
        Camera camera = new GameObject("Main Camera").With<Camera>();
        // Its top left corner sits at world 0,1080, the top of the 1920 by 1080 screen, since
        // world y grows upward from the bottom.
        GameObject canvas = Node("Canvas", null, 0, 1080, 1920, 1080);
        canvas.With<Canvas>();
        GameObject prefabs = new GameObject("Prefabs");
        // This inactive root holds the templates that get cloned; show without a name skips it as
        // an inactive root.
        prefabs.SetActive(false);

        var manager = new GameObject("DialogManager").With<DialogManager>();
        GameObject background = Picture(canvas, "Background", 0, 0, 1920, 1080, new Color(0.1f, 0.1f, 0.1f)).gameObject;
        // Background covers the whole canvas, so any point on screen has an object that handles
        // BeginDrag, Drag and Scroll.
        On(background, EventTriggerType.BeginDrag).AddPersistentListener(manager.BeginDrag);
        On(background, EventTriggerType.Drag).AddPersistentListener(manager.Drag);
        On(background, EventTriggerType.Scroll).AddPersistentListener(manager.Scroll);
        // Its top left lands at world 0,0: the canvas top at 1080 plus the local -1080.
        GameObject scroll = Node("DialogsContainerScroll", canvas, 0, -1080, 1920, 1080);
        GameObject container = Node("DialogsContainer", scroll, 0, 0, 1920, 1080);
        Node("LinesContainer", container, 0, 0);
        // The spawn point at canvas 800,-400 is world 800,680.
        GameObject spawn = Node("SpawnPoint", canvas, 800, -400);

        // The dialog block, its line and its arrow.
        GameObject block = Picture(prefabs, "Dialog", 0, 0, 287.9429f, 98.67664f, new Color(255, 0, 0, 0)).gameObject;
        DialogBlock dialogBlock = block.With<DialogBlock>();
        Resize resize = block.With<Resize>();
        On(block, EventTriggerType.PointerClick).AddPersistentListener(dialogBlock.OnClick);
        On(block, EventTriggerType.BeginDrag).AddPersistentListener(dialogBlock.BeginDrag);
        On(block, EventTriggerType.Drag).AddPersistentListener(dialogBlock.Drag);
        On(block, EventTriggerType.EndDrag).AddPersistentListener(dialogBlock.EndDrag);
        // The header's 16.1 plus the body's 82.5 make about the block's 98.68 height; the footer
        // starts at the block's bottom edge.
        Image header = Picture(block, "Header", 0, 0, 287.9429f, 16.1f, Widget);
        Image body = Picture(block, "Body", 0, -16.1f, 287.9429f, 82.5f, Widget);
        dialogBlock.charText = Label(body.gameObject, "Author", 5, -2, "Narrator ");
        dialogBlock.descText = Label(body.gameObject, "Description", 5, -24, "", 270);
        // As built here, this EventTrigger has no entries, so the host's handler search passes
        // over it and a click here reaches the block's PointerClick entry.
        Picture(body.gameObject, "DeleteButton", 263, -2, 20, 20, new Color(1, 0, 0)).gameObject.With<EventTrigger>();
        GameObject footer = Node("Footer", block, 0, -98.67664f);
        // The handle's left edge at 277.94 is the block width less the handle's 10, and its top
        // sits 10 above the footer. It therefore fills the block's bottom right corner, and Drag
        // on it calls Resizing.
        On(Picture(footer, "ResizeHandle", 277.9429f, 10, 10, 10, Panel).gameObject, EventTriggerType.Drag).AddPersistentListener(resize.Resizing);
        // The connector's left edge at 134 plus half its 20 width puts its centre at 144, about
        // the middle of the 287.94 wide block.
        GameObject connector = Picture(footer, "Connector", 134, 10, 20, 20, new Color(1, 1, 0)).gameObject;
        On(connector, EventTriggerType.BeginDrag).AddPersistentListener(dialogBlock.LineBeginDrag);
        On(connector, EventTriggerType.Drag).AddPersistentListener(dialogBlock.LineDrag);
        On(connector, EventTriggerType.EndDrag).AddPersistentListener(dialogBlock.LineDragEnd);
        // The block and its Resize point at each other, and Resize works on the header's
        // RectTransform.
        dialogBlock.to_set_on_started_block = new[] { header, body };
        dialogBlock.resize = resize;
        resize.dialogBlock = dialogBlock;
        resize.rectTransform = header.rectTransform;
        GameObject line = Node("Line", prefabs, 0, 0);
        line.With<UILineRenderer>();
        // Adds Connect to the line and wires a click on the line to that component's
        // DeleteConnect.
        On(line, EventTriggerType.PointerClick).AddPersistentListener(line.With<Connect>().DeleteConnect);
        dialogBlock.LinerendererPrefab = line;
        dialogBlock.ArrowPrefab = Picture(prefabs, "Arrow", 0, 0, 20, 20, Widget).gameObject;

        // The start panels: new project, load, and the list of projects to load.
        GameObject newProject = Picture(canvas, "NewProject", 660, -300, 600, 150, Panel).gameObject;
        Label(newProject, "Title", 10, -10, "Nowy projekt");
        // The New Project panel's three fields are handed to the manager; only the name field is
        // 200 wide, and the other two keep the default 80.
        manager.nazwa_projektu = Field(newProject, "ProjectName", 10, -40, "", 200);
        manager.ilosc_backapow = Field(newProject, "BackupCount", 220, -40);
        manager.czenstotliwosc_backapow = Field(newProject, "BackupPeriod", 310, -40);
        On(Button(newProject, "Create", 10, -80), EventTriggerType.PointerClick).AddPersistentListener(manager.CreateProject);
        GameObject startMenu = Picture(canvas, "StartMenu", 660, -460, 600, 50, Panel).gameObject;
        On(Button(startMenu, "Load", 10, -10), EventTriggerType.PointerClick).AddPersistentListener(manager.Load);
        GameObject selectMenu = Picture(canvas, "SelectMenu", 660, -520, 600, 400, Panel).gameObject;
        // The project list starts hidden. ProjectEntry is its row template, kept under the
        // inactive Prefabs root with an empty EventTrigger and label.
        selectMenu.SetActive(false);
        GameObject entry = Picture(prefabs, "ProjectEntry", 0, 0, 300, 30, Widget).gameObject;
        entry.With<EventTrigger>();
        Label(entry, "Label", 5, -5, "");

        // The toolbar, help and save indicators.
        GameObject toolbar = Picture(canvas, "Toolbar", 0, 0, 1480, 40, Panel).gameObject;
        On(Button(toolbar, "Save", 5, -5), EventTriggerType.PointerClick).AddPersistentListener(manager.Save);
        On(Button(toolbar, "Export", 120, -5), EventTriggerType.PointerClick).AddPersistentListener(manager.Export);
        On(Button(toolbar, "Add", 235, -5), EventTriggerType.PointerClick).AddPersistentListener(manager.SpawnDialogBlock);
        On(Button(toolbar, "Add2", 350, -5), EventTriggerType.PointerClick).AddPersistentListener(manager.SpawnDialogBlock2);
        On(Button(toolbar, "Add3", 465, -5), EventTriggerType.PointerClick).AddPersistentListener(manager.SpawnDialogBlock3);
        On(Button(toolbar, "ResetView", 580, -5), EventTriggerType.PointerClick).AddPersistentListener(manager.ResetPosition);
        On(Button(toolbar, "OpenFolder", 695, -5), EventTriggerType.PointerClick).AddPersistentListener(manager.OpenProjectFolder);
        Label(toolbar, "UpdateTimeLabel", 820, -10, "Update (s)", 80);
        manager.updatetime = Field(toolbar, "UpdateTime", 900, -8, "0.1");
        // Both save indicators share one spot on the toolbar and start hidden.
        manager.saveindicator = Label(toolbar, "SaveIndicator", 1000, -10, "Zapisywanie...").gameObject;
        manager.savedindicator = Label(toolbar, "SavedIndicator", 1000, -10, "Zapisano").gameObject;
        manager.saveindicator.SetActive(false);
        manager.savedindicator.SetActive(false);
        // At canvas y -1000, the help label sits at world y 80, near the bottom of the screen.
        manager.helpText = Label(canvas, "Help", 5, -1000, "Ctrl + H - pokaż menu z pomocą", 400);

        manager.camera_main = camera;
        manager.main_canvas = canvas.GetComponent<Canvas>();
        manager.characters = new List<string> { "Narrator", "Player", "Merchant" };
        manager.DialogsContainerScroll = (RectTransform)scroll.transform;
        manager.DialogsContainer = (RectTransform)container.transform;
        manager.dialogblock = block;
        manager.spawnPos = spawn.transform;
        manager.disable_onandroid = new GameObject[0];
        manager.disable_windows = new GameObject[0];
        manager.helpText_text = "Ctrl + A / D / F - nowy blok (postać 0 / 1 / 2)\nCtrl + C / Ctrl + V - kopiuj i wklej blok\n" +
            "Ctrl + Z - cofnij\nCtrl + S - zapisz\nDelete - usuń zaznaczony blok\nEscape - zamknij edycję\nCtrl + H - ukryj pomoc";
        manager.smooth = 10;
        manager.smooth_scroll = 20;
        manager.scrollsensitive = 1;
        manager.nw = newProject;
        manager.selectmenu = selectMenu;
        manager.selectproject_container = selectMenu.transform;
        manager.selectproject_instance = entry;
        manager.toturnoffwhenload = new[] { startMenu, selectMenu };
        manager.dialogManagerSave.projectName = "";

        // The editor is built only after the manager's own fields are set, and it assigns
        // manager.edit itself.
        BuildEditor(canvas, manager);

        new GameObject("Discord").With<DiscordManager>();

        // Samples: the dropdowns, the validated fields and the line graphic.
        GameObject samples = Picture(canvas, "Samples", 0, -1040, 1480, 40, Panel).gameObject;
        DropdownSample sample = samples.With<DropdownSample>();
        // DropdownSample's dropdowns and label are set by reflection, under the field names given
        // as strings.
        Set(sample, "dropdownWithoutPlaceholder", Dropdown(samples, "DropdownA", 5, -8, "A", "B", "C"));
        TMP_Dropdown placeholder = Dropdown(samples, "DropdownB", 160, -8, "X", "Y");
        // -1 is set without notify, so no listener runs and the dropdown starts with no option
        // chosen; show prints it as choice -1.
        placeholder.SetValueWithoutNotify(-1);
        Set(sample, "dropdownWithPlaceholder", placeholder);
        Set(sample, "text", Label(samples, "SampleLabel", 430, -10, ""));
        On(Button(samples, "ShowValues", 315, -5), EventTriggerType.PointerClick).AddPersistentListener(sample.OnButtonClick);
        // Both sample fields check typed characters through their validators, which the host's
        // type command feeds one character at a time.
        Field(samples, "Digits", 640, -8, "", 150).inputValidator = new TMP_DigitValidator();
        Field(samples, "Phone", 800, -8, "", 150).inputValidator = new TMP_PhoneNumberValidator();
        UILinerRenderer graphic = Node("LineGraphic", samples, 960, -5, 100, 30).With<UILinerRenderer>();
        graphic.color = new Color(0, 0.5f, 1);
    }

    static void BuildEditor(GameObject canvas, DialogManager manager)
    {
        // The editor starts at x 1480, right after the 1480 wide toolbar, and its 440 wide panel
        // reaches the screen's 1920 edge.
        GameObject editor = Node("Editor", canvas, 1480, 0);
        EditingBlock editing = editor.With<EditingBlock>();
        GameObject panel = Picture(editor, "EditPanel", 0, 0, 440, 1080, Panel).gameObject;
        manager.edit = editing.edit = panel;
        editing.show_id = Label(panel, "ID", 10, -10, "");
        editing.editdesc = Field(panel, "Desc", 10, -40, "", 420);
        editing.dropdown = Dropdown(panel, "Character", 10, -70);
        editing.SetStartetBlock = Check(panel, "StartBlock", 170, -70);
        editing.SetSave = Check(panel, "SaveFlag", 200, -70);
        editing.SetStop = Check(panel, "StopFlag", 230, -70);
        editing.time = Field(panel, "Time", 260, -70);
        editing.picker = Picture(panel, "Picker", 10, -140, 200, 150, Widget).gameObject.With<ColorPicker>();
        On(editing.picker.gameObject, EventTriggerType.PointerEnter).AddPersistentListener(manager.Picker_Enter);
        On(editing.picker.gameObject, EventTriggerType.PointerExit).AddPersistentListener(manager.Picker_Exit);
        // The Colour button shows the picker, whose pointer enter and exit go to the manager.
        On(Button(panel, "Colour", 10, -100), EventTriggerType.PointerClick).AddPersistentListener(() => editing.picker.gameObject.SetActive(true));

        // Lays out one field per axis, 85 apart from x 10, so X, Y, Z and W start at 10, 95, 180
        // and 265. Each 80 wide field leaves a 5 gap, and each field's name is the row name plus
        // the axis.
        TMP_InputField[] Row(string name, string[] axes, float y)
        {
            var row = new TMP_InputField[axes.Length];
            for (int i = 0; i < axes.Length; i++) row[i] = Field(panel, name + axes[i], 10 + 85 * i, y);
            return row;
        }
        string[] xyz = { "X", "Y", "Z" }, xyzw = { "X", "Y", "Z", "W" };
        editing.camera_Settings.Camera_to_go_coords = Row("Cam", xyz, -300);
        editing.camera_Settings.Camera_to_rot_coords = Row("Rot", xyz, -330);
        editing.camera_Settings.Camera_smooth = Check(panel, "Smooth", 10, -360);
        editing.camera_Settings.Camera_reverse = new[] { Check(panel, "RevX", 95, -360), Check(panel, "RevY", 180, -360), Check(panel, "RevZ", 265, -360) };
        // Two characters get one animation row and one walk group each. Character 1's animation
        // row is at y -400 and its walk rows at -500, -530 and -560; character 2's are at -430 and
        // -600, -630, -660.
        for (int c = 1; c <= 2; c++)
        {
            TMP_InputField[] anim = Row("Anim" + c, new[] { "Lib", "Name", "Flag", "Duration", "Wait" }, -370 - 30 * c);
            // The order of fields in the row matches the settings: library, name, flag, duration,
            // wait.
            editing.animation_Settings_charactere.Add(new EditingBlock.Animation_settings
            {
                Animation_library = anim[0], Animation_name = anim[1], Animation_flag = anim[2],
                Animation_lenght = anim[3], Animation_wait_bofore_animation = anim[4],
            });
            float y = -400 - 100 * c;
            editing.goto_Settings_charactere.Add(new EditingBlock.GoTo_settings
            {
                Goto_from_coords = Row("Walk" + c + "From", xyzw, y),
                Goto_to_coords = Row("Walk" + c + "To", xyzw, y - 30),
                Goto_walking_style = Field(panel, "Walk" + c + "Style", 10, y - 60),
            });
        }
    }
}
