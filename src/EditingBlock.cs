/*
 * Binds the block-editing panel to one DialogBlock. SetEdit copies the block's serialized data
 * into the panel's widgets, and listeners registered once in Start write later edits back into
 * that block's blockSerialized data. The setuping flag is raised while SetEdit fills the widgets,
 * so the guarded Set methods and toggle handlers ignore the change events this triggers. Every
 * handler reads currentEdited when it fires, so SetEdit must run before any field is edited.
 * Camera, animation and walk-path settings are rewritten from all their fields whenever any one of
 * them changes.
 */
using HSVPicker;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
using static DialogManager;
using System.Collections.Generic;
using static EditingBlock;
using System.Runtime.CompilerServices;

public class EditingBlock : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, giving other scripts one shared access point to the editor.
    /// </summary>
    public static EditingBlock instance;
    /// <summary>
    /// The block every handler writes into. It stays null until SetEdit first runs.
    /// </summary>
    DialogBlock currentEdited;
    public Toggle SetStartetBlock;
    public Toggle SetSave;
    public Toggle SetStop;
    public ColorPicker picker;
    public TMP_InputField editdesc;
    public TMP_InputField time;
    public TMP_Dropdown dropdown;
    public GameObject edit;
    public TextMeshProUGUI show_id;
    /// <summary>
    /// True only while SetEdit is copying values into widgets, so the change events this causes are
    /// not written back.
    /// </summary>
    bool setuping;





    private void Awake()
    {
        instance = this;
    }
    /// <summary>
    /// Order matters here. setuping is raised and currentEdited is swapped in before any widget is
    /// assigned, and setuping is lowered only at the end, so the guarded handlers skip the events
    /// these assignments fire.
    /// </summary>
    public void SetEdit(DialogBlock dialogBlock)
    {



        show_id.text = "ID: " + dialogBlock.blockSerialized.id;
        setuping = true;
        currentEdited = dialogBlock;
        // DialogManager also records the block being edited, so both scripts point at the same
        // selection.
        DialogManager.instance.currentEdited = dialogBlock;
        editdesc.text = currentEdited.blockSerialized.desc;

        edit.SetActive(true);
        // Options are rebuilt from DialogManager's character list each time, so the stored index
        // selects from the current list. SetValueWithoutNotify fires no event at all.
        dropdown.ClearOptions();
        dropdown.AddOptions(DialogManager.instance.characters);
        dropdown.SetValueWithoutNotify(currentEdited.blockSerialized.character);
        SetSave.isOn = currentEdited.blockSerialized.save;
        SetStop.isOn = currentEdited.blockSerialized.stop;




        // The time handler has no setuping check. If this assignment changes the text, the same
        // number is parsed straight back into the block.
        time.text = currentEdited.blockSerialized.time.ToString();

        // These loops run over the panel's field arrays. The block's tocoords, toRot and x_y_z
        // arrays must be at least as long as those arrays, or indexing throws.
        for (int i = 0; i < camera_Settings.Camera_to_go_coords.Length; i++)
            camera_Settings.Camera_to_go_coords[i].text = currentEdited.blockSerialized.cameraOptions.tocoords[i].ToString();
        for (int i = 0; i < camera_Settings.Camera_to_rot_coords.Length; i++)
            camera_Settings.Camera_to_rot_coords[i].text = currentEdited.blockSerialized.cameraOptions.toRot[i].ToString();

        camera_Settings.Camera_smooth.isOn = currentEdited.blockSerialized.cameraOptions.smooth;
        for (int i = 0; i < camera_Settings.Camera_reverse.Length; i++)
            camera_Settings.Camera_reverse[i].isOn = currentEdited.blockSerialized.cameraOptions.x_y_z[i];


        // The toggle is on only for the block whose id matches DialogManager's stored
        // starting-block id. setuping stops its handler from marking the block again.
        SetStartetBlock.isOn = DialogManager.instance.dialogManagerSave.id_bloku_startujoncego_dialog == currentEdited.blockSerialized.id;

        
        #region ANIMATION
        // Rows match the block's character entries by index: row i shows characters[i].
        for (int i = 0; i < animation_Settings_charactere.Count; i++)
        {

            animation_Settings_charactere[i].Animation_library.text = currentEdited.blockSerialized.characetrs_animation.characters[i].anim_lib;
            animation_Settings_charactere[i].Animation_name.text = currentEdited.blockSerialized.characetrs_animation.characters[i].anim_name;
            animation_Settings_charactere[i].Animation_flag.text = currentEdited.blockSerialized.characetrs_animation.characters[i].flag.ToString();
            animation_Settings_charactere[i].Animation_lenght.text = currentEdited.blockSerialized.characetrs_animation.characters[i].EmoteDuration.ToString();
            animation_Settings_charactere[i].Animation_wait_bofore_animation.text = currentEdited.blockSerialized.characetrs_animation.characters[i].WaitBeforePlayAnimation.ToString();
            
        }



        #endregion

        #region GOTO
        // Row i is filled from the i-th walk entry. Its From and To arrays must cover the row's
        // field arrays.
        for (int i=0; i< goto_Settings_charactere.Count; i++)
        {
            for (int u = 0; u < goto_Settings_charactere[i].Goto_from_coords.Length; u++)
                goto_Settings_charactere[i].Goto_from_coords[u].text = currentEdited.blockSerialized.characetrs_gotocoords.characters[i].From[u].ToString();
            for (int u = 0; u < goto_Settings_charactere[i].Goto_to_coords.Length; u++)
                goto_Settings_charactere[i].Goto_to_coords[u].text = currentEdited.blockSerialized.characetrs_gotocoords.characters[i].To[u].ToString();

            goto_Settings_charactere[i].Goto_walking_style.text = currentEdited.blockSerialized.characetrs_gotocoords.characters[i].WalkingStyle.ToString();
        }
        
        #endregion


        // Lowered last, so the user's later edits flow into the block again.
        setuping = false;
    }
    /// <summary>
    /// Registers every handler once and hides the panel until SetEdit shows it. Because the
    /// handlers look up currentEdited when they fire, switching blocks needs no re-registration.
    /// </summary>
    public void Start()
    {
        edit.SetActive(false);

        editdesc.onValueChanged.AddListener((temp) =>
        {
            SetDescription(temp);
        });
        dropdown.onValueChanged.AddListener((temp) =>
        {
            SetCharacter(temp);
        });

        // Only turning the toggle on has an effect: it marks the block as the starting one.
        // Turning it off does nothing.
        SetStartetBlock.onValueChanged.AddListener((tmp) =>
        {
            if (setuping) return;
            if (tmp)
                currentEdited.SetStartedBlock();
        });
        picker.onValueChanged.AddListener((Color color) =>
        {
            SetColor(color);
        });
        SetSave.onValueChanged.AddListener((tmp) =>
        {
            if (setuping) return;
            currentEdited.blockSerialized.save = tmp;
            
        });
        SetStop.onValueChanged.AddListener((tmp) =>
        {
            if (setuping) return;
            currentEdited.blockSerialized.stop = tmp;
            
        });
        // Empty or non-numeric text, for example while the field is cleared before a new number is
        // typed, leaves the time as it was.
        time.onValueChanged.AddListener((tmp) =>
        {
            if (int.TryParse(tmp, out int value)) currentEdited.blockSerialized.time = value;
        });

        #region CAMERA
        // All camera widgets call the same SetCamera, which re-reads every field. The lambdas
        // ignore their argument and use no loop index.
        for (int i = 0; i < camera_Settings.Camera_to_go_coords.Length; i++)
            camera_Settings.Camera_to_go_coords[i].onValueChanged.AddListener((temp) => { SetCamera(); });
        for (int i = 0; i < camera_Settings.Camera_to_rot_coords.Length; i++)
            camera_Settings.Camera_to_rot_coords[i].onValueChanged.AddListener((temp) => { SetCamera(); });
        camera_Settings.Camera_smooth.onValueChanged.AddListener((temp) => { SetCamera(); });
        for (int i = 0; i < camera_Settings.Camera_reverse.Length; i++)
            camera_Settings.Camera_reverse[i].onValueChanged.AddListener((temp) => { SetCamera(); });


        #endregion

        // Any change in any row copies every row through SetAnimations.
        for (int i = 0; i < animation_Settings_charactere.Count; i++)
        {
            animation_Settings_charactere[i].Animation_library.onValueChanged.AddListener((temp) =>
            {
                SetAnimations();
            });
            animation_Settings_charactere[i].Animation_name.onValueChanged.AddListener((temp) => { SetAnimations(); });
            animation_Settings_charactere[i].Animation_flag.onValueChanged.AddListener((temp) => { SetAnimations(); });
            animation_Settings_charactere[i].Animation_lenght.onValueChanged.AddListener((temp) => { SetAnimations(); });
            animation_Settings_charactere[i].Animation_wait_bofore_animation.onValueChanged.AddListener((temp) => { SetAnimations(); });
        }

        // Any walk-path field change rewrites every character's path through SetGoToCoords.
        for (int i = 0; i < goto_Settings_charactere.Count; i++)
        {
            for(int u = 0; u < goto_Settings_charactere[i].Goto_from_coords.Length; u++)
                goto_Settings_charactere[i].Goto_from_coords[u].onValueChanged.AddListener((temp) => { SetGoToCoords(); });
            for (int u = 0; u < goto_Settings_charactere[i].Goto_to_coords.Length; u++)
                goto_Settings_charactere[i].Goto_to_coords[u].onValueChanged.AddListener((temp) => { SetGoToCoords(); });
           
            goto_Settings_charactere[i].Goto_walking_style.onValueChanged.AddListener((temp) => { SetGoToCoords(); });
        }

    }

    void SetUp()
    {

        if (setuping) return;
        if (SetStartetBlock.isOn)
            currentEdited.SetStartedBlock();



    }

    /// <summary>
    /// Camera widgets grouped for inspector wiring. Each array is indexed in step with the block's
    /// tocoords, toRot and x_y_z arrays.
    /// </summary>
    [System.Serializable]
    public class Camera_settings
    {
        public TMP_InputField[] Camera_to_go_coords;
        public TMP_InputField[] Camera_to_rot_coords;
        public Toggle Camera_smooth;
        public Toggle[] Camera_reverse;

    }

    /// <summary>
    /// One set of widgets per character row. SetAnimations stores the flag, length and wait fields
    /// only while they hold integers.
    /// </summary>
    [System.Serializable]
    public class Animation_settings
    {
        public TMP_InputField Animation_library;
        public TMP_InputField Animation_name;
        public TMP_InputField Animation_flag;
        public TMP_InputField Animation_lenght;
        public TMP_InputField Animation_wait_bofore_animation;

    }
    /// <summary>
    /// Walk-path widgets for one character. The from and to arrays map index for index onto that
    /// entry's From and To.
    /// </summary>
    [System.Serializable]
    public class GoTo_settings
    {
        public TMP_InputField[] Goto_from_coords;
        public TMP_InputField[] Goto_to_coords;

        public TMP_InputField Goto_walking_style;
    }

    public Camera_settings camera_Settings = new Camera_settings();
    public List<Animation_settings> animation_Settings_charactere = new List<Animation_settings>();
    
    public List<GoTo_settings> goto_Settings_charactere = new List<GoTo_settings>();

    /// <summary>
    /// Rewrites every character's From, To and WalkingStyle from the fields. A field that holds no
    /// number (no whole number for the walking style) leaves its value as it was.
    /// </summary>
    public void SetGoToCoords()
    {
        if (setuping) return;
        for (int i = 0; i < goto_Settings_charactere.Count; i++)
        {
            for (int u = 0; u < goto_Settings_charactere[i].Goto_from_coords.Length; u++)
                if (float.TryParse(goto_Settings_charactere[i].Goto_from_coords[u].text, out float value)) currentEdited.blockSerialized.characetrs_gotocoords.characters[i].From[u] = value;
            for (int u = 0; u < goto_Settings_charactere[i].Goto_to_coords.Length; u++)
                if (float.TryParse(goto_Settings_charactere[i].Goto_to_coords[u].text, out float value)) currentEdited.blockSerialized.characetrs_gotocoords.characters[i].To[u] = value;

            if (int.TryParse(goto_Settings_charactere[i].Goto_walking_style.text, out int style)) currentEdited.blockSerialized.characetrs_gotocoords.characters[i].WalkingStyle = style;
        }

    }

    /// <summary>
    /// Library and name are stored as typed. Flag, duration and wait are stored only while they hold
    /// integers; a blank or non-integer field leaves its value as it was.
    /// </summary>
    public void SetAnimations()
    {
        if (setuping) return;



        for (int i = 0; i < animation_Settings_charactere.Count; i++)
        {
            currentEdited.blockSerialized.characetrs_animation.characters[i].anim_lib = animation_Settings_charactere[i].Animation_library.text;
            currentEdited.blockSerialized.characetrs_animation.characters[i].anim_name = animation_Settings_charactere[i].Animation_name.text;
            if (int.TryParse(animation_Settings_charactere[i].Animation_flag.text, out int flag)) currentEdited.blockSerialized.characetrs_animation.characters[i].flag = flag;
            if (int.TryParse(animation_Settings_charactere[i].Animation_lenght.text, out int duration)) currentEdited.blockSerialized.characetrs_animation.characters[i].EmoteDuration = duration;
            if (int.TryParse(animation_Settings_charactere[i].Animation_wait_bofore_animation.text, out int wait)) currentEdited.blockSerialized.characetrs_animation.characters[i].WaitBeforePlayAnimation = wait;
        }



    }

    /// <summary>
    /// Position and rotation are stored as numbers such as "2.5"; a field that holds none leaves its
    /// value as it was. Reverse toggles are copied one to one onto x_y_z.
    /// </summary>
    public void SetCamera()
    {
        if (setuping) return;
        for (int i = 0; i < camera_Settings.Camera_to_go_coords.Length; i++)
            if (float.TryParse(camera_Settings.Camera_to_go_coords[i].text, out float value)) currentEdited.blockSerialized.cameraOptions.tocoords[i] = value;
        for (int i = 0; i < camera_Settings.Camera_to_rot_coords.Length; i++)
            if (float.TryParse(camera_Settings.Camera_to_rot_coords[i].text, out float value)) currentEdited.blockSerialized.cameraOptions.toRot[i] = value;
        currentEdited.blockSerialized.cameraOptions.smooth = camera_Settings.Camera_smooth.isOn;
        for (int i = 0; i < camera_Settings.Camera_reverse.Length; i++)
            currentEdited.blockSerialized.cameraOptions.x_y_z[i] = camera_Settings.Camera_reverse[i].isOn;
    }

    /// <summary>
    /// Stores the new index, then types the character's name into the block's label one letter
    /// every 100 ms and adds a trailing space. A four-letter name takes about 400 ms. Typing stays
    /// on that block, and stops once a later change has retyped its label.
    /// </summary>
    public async void SetCharacter(int character_id)
    {
        if (setuping) return;
        DialogBlock block = currentEdited;
        block.blockSerialized.character = character_id;
        // Cleared first so the name is typed from empty.
        block.charText.text = "";
        string text = DialogManager.instance.characters[character_id];
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (block.charText.text != text.Substring(0, i)) return;
            block.charText.text += c.ToString();
            // The await returns control between letters, so the editor keeps running while the
            // name appears.
            await System.Threading.Tasks.Task.Delay(100);
        }
        if (block.charText.text == text) block.charText.text += " ";
    }
    /// <summary>
    /// Updates both the stored description and the block's visible text, so the canvas matches the
    /// data.
    /// </summary>
    public void SetDescription(string desc)
    {
        if (setuping) return;
        currentEdited.blockSerialized.desc = desc;
        currentEdited.descText.text = desc;
    }
    /// <summary>
    /// DialogBlock.SetColour applies the picked colour to the block.
    /// </summary>
    public void SetColor(Color color)
    {
        if (setuping) return;

        currentEdited.SetColour(color);
    }

}
