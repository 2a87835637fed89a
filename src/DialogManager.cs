/*
 * Runs a node-based dialog editor on a Unity canvas. It spawns, copies, links, deletes and draws
 * DialogBlock objects inside a container that can be panned and zoomed, and it saves projects as
 * JSON under a projects folder beside the application data. Keyboard shortcuts in Update and
 * EventTrigger callbacks drive creation, removal, undo, panning and zooming. A coroutine redraws
 * an elbow line and an arrow for each entry in dialogManagerSave.blocksmain, and LateUpdate
 * deactivates blocks that are off screen. Removal and undo take a block out of both dialogBlocks
 * and dialogManagerSave.dialogBlocksSave by its id, and only Load and CreateProject start the
 * periodic autosave.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.IO;
using TMPro;
using Dialog;
using System.Threading.Tasks;

/// <summary>
/// Awake stores this component in the static instance field, and the spawn and paste paths reach
/// History and characters through it.
/// </summary>
public class DialogManager : MonoBehaviour
{
    /// <summary>
    /// Camera used for the corner-visibility tests and for turning mouse positions into
    /// container-local points when spawning or pasting under the cursor.
    /// </summary>
    public Camera camera_main;
    public Canvas main_canvas;
    /// <summary>
    /// Live blocks keyed by block id. Load looks blocks up here by the ids stored in connection
    /// pairs, then replaces the dictionary with a copy in ascending key order.
    /// </summary>
    public Dictionary<int, DialogBlock> dialogBlocks = new Dictionary<int, DialogBlock>();
    public DialogManagerSave dialogManagerSave = new DialogManagerSave();
    /// <summary>
    /// Speaker names indexed by DialogBlockSerialized.character. Ctrl+D and Ctrl+F read indexes 1
    /// and 2, so the list needs at least three entries, or List indexing throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public List<string> characters = new List<string>();
    public static DialogManager instance;

    /// <summary>
    /// Builds a new dictionary on every read and keeps only blocks with at least one outgoing or
    /// incoming connection, so unlinked blocks never reach Export.
    /// </summary>
    public Dictionary<int, DialogBlockSerialized> dialogBlocksDone { get {
          Dictionary<int, DialogBlockSerialized> dialogBlocksDone = new Dictionary<int, DialogBlockSerialized>();
          foreach (var dialogs in dialogBlocks)
          {
              if (dialogs.Value.blockSerialized.ConnectedDialogBlock.Count>0 || dialogs.Value.blockSerialized.FromConnectedDialogBlock.Count>0)
              {
                  dialogBlocksDone.Add(dialogs.Key,dialogs.Value.blockSerialized);
              }
          }

          return dialogBlocksDone;
          
      } }
    public DialogBlock currentEdited;
    public GameObject edit;
    public RectTransform DialogsContainerScroll;
    public RectTransform DialogsContainer;
    public GameObject dialogblock;
    public Transform spawnPos;
    /// <summary>
    /// Block highlighted through SetupCurentSelected. Ctrl+C copies from it, and Delete removes it.
    /// </summary>
    public DialogBlock currentselected;
    public TextMeshProUGUI helpText;
    public void ClearCurrentSelected()
    {
        SetupCurentSelected(null);
    }

    /// <summary>
    /// Moves the highlight. The old selection's Image gets alpha 0, so its tint disappears whatever
    /// the RGB values are, and the new one gets red at alpha 150/255 (about 0.59). Passing null
    /// only clears the old highlight.
    /// </summary>
    public void SetupCurentSelected(DialogBlock selected) {

        if (currentselected != null) {
            currentselected.gameObject.GetComponent<Image>().color = new Color(255, 0, 0, 0);
        }
        currentselected = selected;
        if (currentselected != null)
        {
            currentselected.gameObject.GetComponent<Image>().color = new Color(1, 0, 0, 150 / 255f);
        }

    }
    public GameObject[] disable_onandroid;
    public GameObject[] disable_windows;
	/// <summary>
	/// Runs before any Start, so instance and ApplicationMainPath are already set when other
	/// components start.
	/// </summary>
	private void Awake()
	{
        instance = this;
        // Resolves to a projects folder next to the data folder. Every save, export and load path
        // is built by appending the project name to this string.
        ApplicationMainPath = Application.dataPath + "/../projects/";
        // These two lines edit the dialogblock template itself. Every block instantiated
        // afterwards starts with that child sized 20×20 and with the long-press delete child
        // hidden.
        dialogblock.transform.GetChild(2).GetChild(1).GetComponent<RectTransform>().sizeDelta = new Vector2(20f, 20f);
        dialogblock.transform.GetChild(1).GetChild(2).gameObject.SetActive(false);
        foreach (var item in disable_windows)
        {
            item.SetActive(false);
        }
		// Starts the line redraw loop once for this object's lifetime, and nothing here stops it.
		StartCoroutine(UpdateLinesIE());
        if (!Directory.Exists(ApplicationMainPath))
        {
            Directory.CreateDirectory(ApplicationMainPath);
        }
    }
    /// <summary>
    /// Returns the pan to the origin and the zoom to 1. DialogsContainer_pos and
    /// DialogsContainer_scale in the save stay unchanged until the next Drag or Scroll writes them.
    /// </summary>
    public void ResetPosition()
    {
        DialogsContainer.localPosition = Vector3.zero;
        DialogsContainerScroll.localScale = new Vector3(1f, 1f, 1f);
    }
    bool Picker_entered=false;
    public void Picker_Enter()
    {
        Picker_entered = true;
    }
    /// <summary>
    /// Gives the pointer about one second to come back. It checks the flag ten times at 100 ms
    /// intervals and hides the picker only if Picker_Enter has not set the flag again. Example: the
    /// pointer leaves and re-enters after 250 ms, the loop breaks on its fourth check, and the
    /// picker stays open.
    /// </summary>
    public async void Picker_Exit()
    {
        Picker_entered = false;
        for (int i = 0; i < 10; i++)
        {
            if (Picker_entered == true)
            {

                break;


            }
            await Task.Delay(100);
        }
        if (Picker_entered == false)
        {
            EditingBlock.instance.picker.gameObject.SetActive(false);
        }
    }



    /// <summary>
    /// Clipboard that Ctrl+C fills from the selected block's save record through Shallowcopy.
    /// Ctrl+V is ignored while it is null.
    /// </summary>
    DialogBlockSave fromcoppy;



    /// <summary>
    /// Full help text swapped in by Ctrl+H. The short hint string is compared literally in Update,
    /// so both places that hold it must change together.
    /// </summary>
    [Multiline]
    public string helpText_text;
    /// <summary>
    /// Text field holding the line refresh interval in seconds.
    /// </summary>
    public TMP_InputField updatetime;
    /// <summary>
    /// Redraws the connections, then waits the interval parsed from updatetime. Text that does not
    /// parse falls back to 0.1 s, and parsing follows the current culture's decimal separator.
    /// WaitForSecondsRealtime keeps the loop running when Time.timeScale is 0, and a value of 0 or
    /// less resumes on the next frame.
    /// </summary>
    public System.Collections.IEnumerator UpdateLinesIE()
    {

        while (true)
        {
            UpdateLines();
            float number;
            if(float.TryParse(updatetime.text, out number)){
                yield return new WaitForSecondsRealtime(number);
            } else {
                yield return new WaitForSecondsRealtime(0.1f);
            }

        }

    }

    /// <summary>
    /// On every frame, deactivates blocks whose four corners all project outside the screen and
    /// reactivates the rest. Inactive blocks stay in dialogBlocks, and UpdateLines tests visibility
    /// for its lines separately.
    /// </summary>
    private void LateUpdate()
    {
        foreach (var item in dialogBlocks)
        {
            bool show = IsVisibleFrom(item.Value.gameObject.GetComponent<RectTransform>(),camera_main);
            item.Value.gameObject.SetActive(show);

        }
    }
    /// <summary>
    /// Counts how many of the rect's four world corners land inside the full-screen pixel rectangle
    /// after projection; only the projected x and y are tested.
    /// </summary>
    static int CountCornersVisibleFrom(RectTransform rectTransform, Camera camera)
    {
        Rect screenBounds = new Rect(0f, 0f, Screen.width, Screen.height); // Screen space bounds (assumes camera renders across the entire screen)
        Vector3[] objectCorners = new Vector3[4];
        rectTransform.GetWorldCorners(objectCorners);

        int visibleCorners = 0;
        Vector3 tempScreenSpaceCorner; // Cached
        for (var i = 0; i < objectCorners.Length; i++) // For each corner in rectTransform
        {
            tempScreenSpaceCorner = camera.WorldToScreenPoint(objectCorners[i]); // Transform world space position of corner to screen space
            if (screenBounds.Contains(tempScreenSpaceCorner)) // If the corner is inside the screen
            {
                visibleCorners++;
            }
        }
        return visibleCorners;
    }
    /// <summary>
    /// A single corner on screen is enough for the rect to count as visible.
    /// </summary>
    public static bool IsVisibleFrom(RectTransform rectTransform, Camera camera)
    {
        return CountCornersVisibleFrom(rectTransform, camera) > 0;
    }

    /// <summary>
    /// Undo stack of closures, and Ctrl+Z pops and runs the newest one. Only spawning and pasting
    /// push entries. Each entry removes its block from both dictionaries by the id the block holds
    /// when the undo runs, then destroys it.
    /// </summary>
    public List<Action> History = new List<Action>();
    public string ApplicationMainPath="";
    public GameObject saveindicator;
    public GameObject savedindicator;
    //Ctrl + C / Ctrl + V - copy and paste dialog Block
	private void Update()
	{
        // Every Ctrl shortcut below acts on the key-down frame and needs Left Ctrl held and Left
        // Shift released. Spawning and pasting are skipped while the EditingBlock edit panel is
        // open, but Ctrl+S, Ctrl+C, Ctrl+H and Ctrl+Z are not.
        if (Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.S))
        {
            Save();
        }
        // Converts the mouse position into DialogsContainer-local coordinates through camera_main,
        // so the new block appears under the cursor at any pan or zoom. A result of exactly (0,0)
        // makes SpawnDialogBlock fall back to spawnPos.
        if (Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.A) && !EditingBlock.instance.edit.activeSelf) {
            Vector2 transform_pos = new Vector2();
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
    DialogsContainer.GetComponent<RectTransform>(),
    Input.mousePosition,
    camera_main,
    out transform_pos);
            SpawnDialogBlock(transform_pos.x, transform_pos.y);
        }
        // Ctrl+D and Ctrl+F do the same through the variants that preset character 1 and character
        // 2.
        if (Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.D) && !EditingBlock.instance.edit.activeSelf)
        {
			Vector2 transform_pos = new Vector2();
			RectTransformUtility.ScreenPointToLocalPointInRectangle(
	DialogsContainer.GetComponent<RectTransform>(),
	Input.mousePosition,
	camera_main,
	out transform_pos);
			SpawnDialogBlock2(transform_pos.x,transform_pos.y);
        }
        if (Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.F) && !EditingBlock.instance.edit.activeSelf)
        {
			Vector2 transform_pos = new Vector2();
			RectTransformUtility.ScreenPointToLocalPointInRectangle(
	DialogsContainer.GetComponent<RectTransform>(),
	Input.mousePosition,
	camera_main,
	out transform_pos);
			SpawnDialogBlock3(transform_pos.x,transform_pos.y);
        }

		if (Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.C))
        {
            if (currentselected != null)
            {
                fromcoppy = (DialogBlockSave)currentselected.blocksave.Shallowcopy();
            }
        }
        // Toggles between the one-line hint and the full help text.
        if (Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.H))
        {
            if (helpText.text == "Ctrl + H - pokaż menu z pomocą")
            {
                helpText.text = helpText_text;
            }
            else {
                helpText.text = "Ctrl + H - pokaż menu z pomocą";
            }
        }

        // Pastes the clipboard as a new, unlinked block at the cursor. The serialized data is
        // copied, its id is set to -2, and both connection collections are replaced with empty
        // ones, so the copy shares no links with the source block.
        if (Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.V) && fromcoppy != null && !EditingBlock.instance.edit.activeSelf)
        {
            Vector2 transform_pos = new Vector2();
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
    DialogsContainer.GetComponent<RectTransform>(),
    Input.mousePosition,
    camera_main,
    out transform_pos);
            // Instantiate with a parent treats the position as world space, so the next line sets
            // localPosition again with the container-local point.
            DialogBlock dial = Instantiate(dialogblock, transform_pos, Quaternion.identity,DialogsContainer.transform).GetComponent<DialogBlock>();
            dial.GetComponent<RectTransform>().localPosition = transform_pos;
            
            DialogBlockSerialized new_obj = (DialogBlockSerialized)fromcoppy.dialogBlockSerialized.Shallowcopy();
            new_obj.id = -2;
            new_obj.ConnectedDialogBlock = new Dictionary<DialogBlock, ConnectedDialogBlock>();
            new_obj.FromConnectedDialogBlock =new List<DialogBlock>();
            // A long press on the block's delete child removes the block through Remove, which
            // also tears down its lines.
            EventTrigger eventtrigger = dial.transform.GetChild(1).GetChild(2).GetComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.LongPress;
            entry.callback.AddListener((data) => { Remove(dial); });
            eventtrigger.triggers.Add(entry);
            // Passes true, as the fresh-spawn paths do; Load passes false for blocks restored with
            // their saved ids.
            dial.SetBlockSerialized(new_obj, true);
            dial.blocksave.pos = transform_pos;
            dial.SetColour(new Color(fromcoppy.color[0],fromcoppy.color[1], fromcoppy.color[2],fromcoppy.color[3]));
            dial.charText.text = "";

            // Types the speaker name into the label one letter every 100 ms without blocking
            // Update. The async lambda is fire-and-forget, and the block's character index must be
            // valid in characters.
            new Action(async () =>
            {

                string ss = characters[dial.blockSerialized.character];
                for (int n = 0; n < ss.Length; n++)
                {
                    char item = ss[n];
                    dial.charText.text += item.ToString();
                    await Task.Delay(100);
                }
                dial.charText.text += " ";
            }).Invoke();

            dial.descText.text = dial.blockSerialized.desc;
            // Same default size as the spawn methods. Load later restores saved sizes through
            // resize.ToResize.
            dial.blocksave.height = 98.67664f;
            dial.blocksave.width = 287.9429f;
            dial.GetComponent<RectTransform>().pivot = new Vector2(0, 1);
            instance.History.Add(new System.Action(() => { 
                dialogBlocks.Remove(dial.blockSerialized.id);
                dialogManagerSave.dialogBlocksSave.Remove(dial.blockSerialized.id);
                Destroy(dial.gameObject);
            }));
        }

        // The entry is removed before it is invoked, so an undo that throws is still gone from
        // History.
        if (Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.Z) && History.Count > 0)
        {
            Action undo = History[History.Count - 1];
            History.RemoveAt(History.Count - 1);
            undo();
        }

        // Escape closes the edit panel and the colour picker together.
        if (Input.GetKeyDown(KeyCode.Escape)&&EditingBlock.instance.edit.activeSelf)
        {
            EditingBlock.instance.edit.SetActive(false);
            EditingBlock.instance.picker.gameObject.SetActive(false);


        }
        // Delete needs no Ctrl. Clearing currentselected after Remove stops the destroyed block
        // from being highlighted or removed a second time.
        if (Input.GetKeyDown(KeyCode.Delete)&&currentselected!=null&& !EditingBlock.instance.edit.activeSelf)
        {
            Remove(currentselected);
            currentselected = null;
        }
    }
    /// <summary>
    /// Draws each connection as a three-point elbow. The line runs from the main block's centre
    /// across to the connected block's centre x at the main centre's height, then vertically to the
    /// connected block's centre. When neither end is on screen, the line and arrow are hidden
    /// instead of recomputed.
    /// </summary>
    private void UpdateLines()
    {

        foreach (var line in dialogManagerSave.blocksmain)
        {
            bool arrowvisible = DialogManager.IsVisibleFrom(line.main.gameObject.GetComponent<RectTransform>(), camera_main);
            bool arrowvisible2 = DialogManager.IsVisibleFrom(line.conected.gameObject.GetComponent<RectTransform>(), camera_main);
            if (arrowvisible ||
                arrowvisible2)
            {
                line.lineRenderer.gameObject.SetActive(true);
                line.arrow.gameObject.SetActive(true);
                // Allocates a new point array only when the length is not 3, so later passes reuse
                // the same array.
                if (line.lineRenderer.Points.Length!=3) {
                    line.lineRenderer.Points = new Vector2[3];
                }
                var end = line.conected.transform.localPosition.y;

                //setup arrow
                
                RectTransform transform_main = line.main.GetComponent<RectTransform>();
                RectTransform transform_conected = line.conected.GetComponent<RectTransform>();
                // With the (0,1) pivot that every block gets, rect.center is (width/2, -height/2),
                // which is the offset from the block's top-left position to its centre.
                Vector3 pivot_trans_main = transform_main.rect.center;
                Vector3 pivot_trans = transform_conected.rect.center;

                Vector3 pos_main = transform_main.localPosition;
                Vector3 pos_conected = transform_conected.localPosition;
                // Horizontal case: the main centre's y lies inside the connected block's vertical
                // span, which runs from its top y down by sizeDelta.y. Example: main at (0,0) and
                // connected at (400,20), both 99 high, give a centre y of -49.5, inside [-79, 20].
                // Since 0 < 400, the arrow sits on the left edge at (400, -49.5) at angle 0.
                if (pos_main.y + pivot_trans_main.y <= pos_conected.y && pos_main.y + pivot_trans_main.y >= pos_conected.y - transform_conected.sizeDelta.y)
                {
                    if (pos_main.x<pos_conected.x)
                    {
                        line.arrow.transform.eulerAngles = new Vector3(0, 0, 0);
                        line.arrow.transform.localPosition = new Vector2(pos_conected.x, pos_main.y + pivot_trans_main.y);
                    }
                    else
                    {
                        // The main block is to the right, so the arrow sits on the right edge,
                        // turned 180 degrees.
                        line.arrow.transform.eulerAngles = new Vector3(0, 0, 180);
                        line.arrow.transform.localPosition = new Vector2(pos_conected.x + transform_conected.sizeDelta.x, pos_main.y + pivot_trans_main.y);
                    }

                }
                else if (pos_main.y > pos_conected.y)
                {

                    // The main block is higher, so the arrow sits at the middle of the connected
                    // block's top edge, rotated -90 degrees.
                    line.arrow.transform.eulerAngles = new Vector3(0, 0, -90);
                    line.arrow.transform.localPosition = new Vector2(pos_conected.x + pivot_trans.x, pos_conected.y);




                }
                else
                {
                    // The main block is lower, so the arrow sits at the middle of the bottom edge,
                    // rotated 90 degrees.
                    line.arrow.transform.eulerAngles = new Vector3(0, 0, 90);
                    line.arrow.transform.localPosition = new Vector2(pos_conected.x + pivot_trans.x, pos_conected.y - transform_conected.sizeDelta.y);
                }







                
                line.lineRenderer.Points[0] = new Vector2(line.main.transform.localPosition.x, line.main.transform.localPosition.y) + line.main.GetComponent<RectTransform>().rect.center;
                // The corner point takes its x from the connected block's centre and its y from
                // the main block's centre, which makes the first segment horizontal and the second
                // vertical.
                line.lineRenderer.Points[1] = new Vector2(line.conected.transform.localPosition.x + line.conected.GetComponent<RectTransform>().rect.center.x,
                line.main.transform.localPosition.y + line.main.GetComponent<RectTransform>().rect.center.y);
                
                line.lineRenderer.Points[2] = new Vector2(line.conected.transform.localPosition.x, end) + line.conected.GetComponent<RectTransform>().rect.center;
                // Marks the line graphic dirty so the canvas rebuilds it. Writing into array
                // elements does not go through the Points setter, so nothing else triggers the
                // redraw.
                line.lineRenderer.SetAllDirty(); 
                
            }
            else
            {
                line.lineRenderer.gameObject.SetActive(false);
                line.arrow.gameObject.SetActive(false);
            }
            
        }
    }
    /// <summary>
    /// (0,0) selects spawnPos as the position.
    /// </summary>
    public void SpawnDialogBlock() {
        SpawnDialogBlock(0,0);
    }
    /// <summary>
    /// Creates a block with the default character at container-local (x, y), or at spawnPos when
    /// both are zero. With runedit set, it opens the new block in EditingBlock straight away.
    /// </summary>
    public void SpawnDialogBlock(float x, float y,bool runedit=false)
    {
        
        Vector3 pos = spawnPos.position;
        if (x != 0 || y != 0)
        {
            pos.x = x;
            pos.y = y;
        }
        DialogBlock dial = Instantiate(dialogblock, pos, Quaternion.identity, DialogsContainer.transform).GetComponent<DialogBlock>();

        if (x != 0 || y != 0)
        {
            dial.GetComponent<RectTransform>().localPosition = pos;
        }

        //setup delete
        EventTrigger eventtrigger = dial.transform.GetChild(1).GetChild(2).GetComponent<EventTrigger>();

        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.LongPress;
        entry.callback.AddListener((data) => { 
            Remove(dial);
            
        });
        eventtrigger.triggers.Add(entry);

        // The lines after this one read blocksave and blockSerialized, so this call has to come
        // first.
        dial.SetBlockSerialized(new DialogBlockSerialized(), true);
        dial.blocksave.pos = pos;
        dial.blocksave.height = 98.67664f;
        dial.blocksave.width = 287.9429f;
        dial.GetComponent<RectTransform>().pivot = new Vector2(0, 1);
        // Seeds two Animation and two GoToCoords entries; the three spawn variants add the same
        // two of each.
        dial.blockSerialized.characetrs_animation.characters.Add(new Dialog.Animation());
        dial.blockSerialized.characetrs_animation.characters.Add(new Dialog.Animation());
        dial.blockSerialized.characetrs_gotocoords.characters.Add(new GoToCoords());
        dial.blockSerialized.characetrs_gotocoords.characters.Add(new GoToCoords());
        dial.blockSerialized.cameraOptions.x_y_z.Append(false);
          dial.blockSerialized.cameraOptions.x_y_z.Append(false);
            dial.blockSerialized.cameraOptions.x_y_z.Append(false);


            instance.History.Add(new System.Action(() => { 
                dialogBlocks.Remove(dial.blockSerialized.id);
                dialogManagerSave.dialogBlocksSave.Remove(dial.blockSerialized.id);
                Destroy(dial.gameObject);
            }));

		if (runedit)
			EditingBlock.instance.SetEdit(dial);
        dial.SetColour(new Color(0.011764706f, 0.9372549f, 0.9372549f, 1));





    }
    /// <summary>
    /// Removes a block and every connection that touches it in either direction. Matching lines go
    /// into a separate list first, because removing from blocksmain while iterating it would throw
    /// InvalidOperationException. For each line, the link is removed from both ends' serialized
    /// data, the line record is dropped, and its line and arrow objects are destroyed. Then the
    /// block leaves both dictionaries by id and is destroyed.
    /// </summary>
    public void Remove(DialogBlock dial) {
        List<ConnectedDialogBlockMain> ConnectedDialogBlockMainToRemove = new List<ConnectedDialogBlockMain>();
        foreach (ConnectedDialogBlockMain line in dialogManagerSave.blocksmain)
        {
            if (line.main == dial || line.conected == dial)
            {
                ConnectedDialogBlockMainToRemove.Add(line);
            }
        }
        foreach (ConnectedDialogBlockMain line in ConnectedDialogBlockMainToRemove)
        {
            line.main.blockSerialized.ConnectedDialogBlock.Remove(dial);
            line.conected.blockSerialized.FromConnectedDialogBlock.Remove(line.main);
            dialogManagerSave.blocksmain.Remove(line);
            Destroy(line.lineRenderer.gameObject);
            Destroy(line.arrow.gameObject);
        }
        dialogManagerSave.dialogBlocksSave.Remove(dial.blockSerialized.id);
        dialogBlocks.Remove(dial.blockSerialized.id);
        Destroy(dial.gameObject); 
    }
    public void SpawnDialogBlock2()
    {
        SpawnDialogBlock2(0,0);
    }
    /// <summary>
    /// Same as SpawnDialogBlock, but it presets character 1 with its own colour and types
    /// characters[1] into the name label at 100 ms per letter. Being async void, it returns to the
    /// caller at the first await.
    /// </summary>
    public async void SpawnDialogBlock2(float x,float y)
    {
        Vector3 pos = spawnPos.position;
        if (x != 0 || y != 0)
        {
            pos.x = x;
            pos.y = y;
        }
        DialogBlock dial = Instantiate(dialogblock, pos, Quaternion.identity, DialogsContainer.transform).GetComponent<DialogBlock>();

        if (x != 0 || y != 0)
        {
            dial.GetComponent<RectTransform>().localPosition = pos;
        }
        

        dial.SetBlockSerialized(new DialogBlockSerialized(), true);
            dial.blocksave.height = 98.67664f;
            dial.blocksave.width = 287.9429f;
        
        EventTrigger eventtrigger = dial.transform.GetChild(1).GetChild(2).GetComponent<EventTrigger>();

        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.LongPress;
        entry.callback.AddListener((data) => {
            Remove(dial);
        });
        eventtrigger.triggers.Add(entry);

        dial.blocksave.pos = pos;

        dial.GetComponent<RectTransform>().pivot = new Vector2(0, 1);
        dial.blockSerialized.characetrs_animation.characters.Add(new Dialog.Animation());
        dial.blockSerialized.characetrs_animation.characters.Add(new Dialog.Animation());
        dial.blockSerialized.characetrs_gotocoords.characters.Add(new GoToCoords());
        dial.blockSerialized.characetrs_gotocoords.characters.Add(new GoToCoords());
        dial.blockSerialized.cameraOptions.x_y_z.Append(false);
        dial.blockSerialized.cameraOptions.x_y_z.Append(false);
        dial.blockSerialized.cameraOptions.x_y_z.Append(false);
        dial.blockSerialized.character = 1;
        dial.charText.text = "";
        dial.SetColour(new Color(0, 1, 0.011764706f, 1));
        instance.History.Add(new System.Action(() => { 
            dialogBlocks.Remove(dial.blockSerialized.id);
            dialogManagerSave.dialogBlocksSave.Remove(dial.blockSerialized.id);
            Destroy(dial.gameObject);
        }));
        string ss =instance.characters[1];
        for (int n = 0; n < ss.Length; n++)
        {
            char item = ss[n];
            dial.charText.text += item.ToString();
            await Task.Delay(100);
        }
        dial.charText.text += " ";
    }

	public void SpawnDialogBlock3()
	{
		SpawnDialogBlock3(0, 0);
	}
	/// <summary>
	/// Variant of SpawnDialogBlock2 for character 2 with another colour. It reads characters[2].
	/// </summary>
	public async void SpawnDialogBlock3(float x, float y)
	{
		Vector3 pos = spawnPos.position;
		if (x != 0 || y != 0)
		{
			pos.x = x;
			pos.y = y;
		}

		DialogBlock dial = Instantiate(dialogblock, pos, Quaternion.identity, DialogsContainer.transform).GetComponent<DialogBlock>();

		if (x != 0 || y != 0)
		{
			dial.GetComponent<RectTransform>().localPosition = pos;
		}


		dial.SetBlockSerialized(new DialogBlockSerialized(), true);
		dial.blocksave.height = 98.67664f;
		dial.blocksave.width = 287.9429f;

		EventTrigger eventtrigger = dial.transform.GetChild(1).GetChild(2).GetComponent<EventTrigger>();

		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.LongPress;
		entry.callback.AddListener((data) =>
		{
			Remove(dial);
		});
		eventtrigger.triggers.Add(entry);

		dial.blocksave.pos = pos;

		dial.GetComponent<RectTransform>().pivot = new Vector2(0, 1);
		dial.blockSerialized.characetrs_animation.characters.Add(new Dialog.Animation());
		dial.blockSerialized.characetrs_animation.characters.Add(new Dialog.Animation());
		dial.blockSerialized.characetrs_gotocoords.characters.Add(new GoToCoords());
		dial.blockSerialized.characetrs_gotocoords.characters.Add(new GoToCoords());
		dial.blockSerialized.cameraOptions.x_y_z.Append(false);
		dial.blockSerialized.cameraOptions.x_y_z.Append(false);
		dial.blockSerialized.cameraOptions.x_y_z.Append(false);
		dial.blockSerialized.character = 2;
		dial.charText.text = "";
		// The three-argument Color constructor sets alpha to 1.
		dial.SetColour(new Color(0.65882355f, 1, 0f));
        instance.History.Add(new System.Action(() => {
            dialogBlocks.Remove(dial.blockSerialized.id);
            dialogManagerSave.dialogBlocksSave.Remove(dial.blockSerialized.id);
            Destroy(dial.gameObject);
        }));
		string ss = instance.characters[2];
		for (int n = 0; n < ss.Length; n++)
		{
			char item = ss[n];
			dial.charText.text += item.ToString();
			await Task.Delay(100);
		}

		dial.charText.text += " ";
    }

	/// <summary>
	/// Records the pointer position at drag start, so the first Drag offset is measured from here
	/// and not from an older position.
	/// </summary>
	public void BeginDrag(BaseEventData data) {
        PointerEventData pointerData = (PointerEventData)data;
        lastposition = pointerData.position;
    }
    /// <summary>
    /// Replaces the wheel delta with +0.25 when y &gt; 0 and -0.25 otherwise, whatever its size. It
    /// then lerps the scale toward scale + delta·scrollsensitive on all axes. Example: scale 1,
    /// scrollsensitive 0.4, smooth_scroll 10 and deltaTime 0.016 give t = 0.16 and a target of 1.1,
    /// so the new scale is 1.016. Lerp clamps t to 1, so a large smooth_scroll jumps straight to
    /// the target.
    /// </summary>
    public void Scroll(BaseEventData data) {
        PointerEventData pointerData = (PointerEventData)data;

        if (pointerData.scrollDelta.y > 0)
        {
            pointerData.scrollDelta = new Vector2(0, 0.25f);

        }
        else
        {
            pointerData.scrollDelta = new Vector2(0, -0.25f);
        }
        Vector3 newscale=Vector3.Lerp(DialogsContainerScroll.localScale, DialogsContainerScroll.localScale + (new Vector3(pointerData.scrollDelta.y, pointerData.scrollDelta.y, pointerData.scrollDelta.y)*scrollsensitive), Time.deltaTime * smooth_scroll);
        // A step that would bring the scale to zero or below is dropped, so zooming out cannot
        // collapse or mirror the container.
        if (newscale.x <= 0) return;
	    DialogsContainerScroll.localScale = newscale;
        dialogManagerSave.DialogsContainer_scale = newscale.x;
	}

    /// <summary>
    /// Returns the screen point relative to the container's world position, with no scale or camera
    /// conversion, unlike the hotkey path that uses ScreenPointToLocalPointInRectangle.
    /// </summary>
    public Vector2 ScreenToRectPos(Vector2 screen_pos)
    {
        RectTransform Posrect = DialogsContainer.GetComponent<RectTransform>();
        Vector2 relativeMousePosition = screen_pos - new Vector2(Posrect.transform.position.x, Posrect.transform.position.y);
        
        return relativeMousePosition;
    }

    public Vector2 lastposition;
    /// <summary>
    /// Lerp speeds multiplied by Time.deltaTime. scrollsensitive scales each ±0.25 zoom step.
    /// </summary>
    public float smooth;
    public float smooth_scroll;
    public float scrollsensitive;
    /// <summary>
    /// Objects hidden when a project is loaded or created.
    /// </summary>
    public GameObject[] toturnoffwhenload;
    /// <summary>
    /// Pans the container by the pointer movement since the previous event, with lastposition
    /// seeded by BeginDrag.
    /// </summary>
    public void Drag(BaseEventData data)
    {

        if (Input.touchCount == 2 && changing == true)
        {
            return;
        }
        changing = true;




        PointerEventData pointerData = (PointerEventData)data;
        Vector2 offset = pointerData.position - lastposition;
        lastposition = pointerData.position;
        Vector3 dest = DialogsContainer.localPosition = DialogsContainer.localPosition + new Vector3(offset.x, offset.y, 0);


        // Below a scale of 0.4149034, the pan gets an extra |1 − scale| × 5 times the offset.
        // Example: at scale 0.2 the extra factor is 4, so a 10-pixel drag moves the container 10 +
        // 40 = 50 units.
        if (DialogsContainerScroll.localScale.x < 0.4149034)
        {
            var size = Math.Abs(1f - DialogsContainerScroll.localScale.x);
            dest = DialogsContainer.localPosition = DialogsContainer.localPosition + new Vector3(offset.x, offset.y, 0) * size * 5;
        }

        DialogsContainer.localPosition = Vector3.Lerp(DialogsContainer.localPosition, dest, Time.deltaTime * smooth);
        // Stores the pan so that Save writes it and Load restores it.
        dialogManagerSave.DialogsContainer_pos = Vector3.Lerp(DialogsContainer.localPosition, dest, Time.deltaTime * smooth);

        changing = false;














    }
    bool changing = false;
    /// <summary>
    /// Writes only linked blocks and the start block id to
    /// &lt;project&gt;/&lt;project&gt;_export.json, and can also be run from the component's
    /// context menu in the editor. ReferenceLoopHandling.Ignore makes Json.NET skip references back
    /// to an object already being serialized. The project folder must already exist, as Save
    /// creates it, or WriteAllText throws DirectoryNotFoundException.
    /// </summary>
    [ContextMenu("Export")]
    public void Export()
    {

        string json = JsonConvert.SerializeObject(new SetUpDialogBlocks(dialogManagerSave.id_bloku_startujoncego_dialog, dialogBlocksDone), Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });

        File.WriteAllText(ApplicationMainPath + dialogManagerSave.projectName + "/" + dialogManagerSave.projectName + "_export.json", json);

    }
    /// <summary>
    /// Panel hidden once a project is loaded or created.
    /// </summary>
    public GameObject nw;
    /// <summary>
    /// Increments last_backup_count_save before serializing, so the stored counter matches the
    /// backup file's number and continues after a reload. Writes
    /// &lt;project&gt;/&lt;project&gt;.json and backups/&lt;project&gt;_&lt;count&gt;.json. If the
    /// backups folder then holds more files than backupcount, it deletes the single oldest entry by
    /// creation time. Example: with backupcount 5, a sixth backup file causes the first one to be
    /// deleted.
    /// </summary>
    [ContextMenu("Save")]
    public async void Save()
    {
        saveindicator.SetActive(true);
        dialogManagerSave.last_backup_count_save++;
        string json = JsonConvert.SerializeObject(dialogManagerSave, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });

        if (!Directory.Exists(ApplicationMainPath + dialogManagerSave.projectName))
        {
            Directory.CreateDirectory(ApplicationMainPath + dialogManagerSave.projectName);
        }



        if (!Directory.Exists(ApplicationMainPath + dialogManagerSave.projectName + "/" + "backups"))
        {
            Directory.CreateDirectory(ApplicationMainPath + dialogManagerSave.projectName + "/" + "backups");
        }



        File.WriteAllText(ApplicationMainPath + dialogManagerSave.projectName + "/" + dialogManagerSave.projectName + ".json", json);
        File.WriteAllText(ApplicationMainPath + dialogManagerSave.projectName + "/" + "backups/" + dialogManagerSave.projectName + "_" + dialogManagerSave.last_backup_count_save.ToString() + ".json", json);

        string folderPath = ApplicationMainPath + dialogManagerSave.projectName + "/" + "backups/";
        if (Directory.GetFiles(folderPath, "*", SearchOption.TopDirectoryOnly).Length > dialogManagerSave.backupcount)
        {
            DirectoryInfo dir = new DirectoryInfo(folderPath);
            FileSystemInfo file = dir.GetFileSystemInfos().OrderBy(fi => fi.CreationTime).First();
            File.Delete(folderPath + file.Name);


        }
        saveindicator.SetActive(false);
        // The saved indicator stays visible for about 2 seconds, and Save returns to its caller at
        // this await.
        savedindicator.SetActive(true);
        await Task.Delay(2000);
        savedindicator.SetActive(false);
    }
    public GameObject selectmenu;
    public Transform selectproject_container;
    public GameObject selectproject_instance;
    /// <summary>
    /// Input fields read by CreateProject for the project name, the backup count and the autosave
    /// interval in seconds.
    /// </summary>
    public TMP_InputField nazwa_projektu;
    public TMP_InputField ilosc_backapow;
    public TMP_InputField czenstotliwosc_backapow;

    /// <summary>
    /// Handle of the running autosave coroutine, kept so that Load can stop it.
    /// </summary>
    System.Collections.IEnumerator BackupIE;
    /// <summary>
    /// Calls Save every time seconds of scaled game time, so autosave pauses while Time.timeScale
    /// is 0. The first save comes one full interval after the coroutine starts.
    /// </summary>
    private System.Collections.IEnumerator BackupSaveAutomate(float time)
    {
        while (true)
        {
            yield return new WaitForSeconds(time);
            Save();
        }
    }

    /// <summary>
    /// Passes the project folder path to the operating system through Process.Start and logs the
    /// path with print.
    /// </summary>
    public void OpenProjectFolder()
    {
		string targetPath = ApplicationMainPath + dialogManagerSave.projectName;
        print(targetPath);
		System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(targetPath));
	}



    /// <summary>
    /// Shows one picker entry per project folder and waits until one is chosen, then rebuilds the
    /// canvas from that project's JSON. If projectName is already non-empty, the wait ends at once
    /// and that project is read.
    /// </summary>
    [ContextMenu("Load")]
    public async void Load()
    {


        dialogBlocks = new Dictionary<int, DialogBlock>();



        // Stops the running autosave. A new one starts at the end with the loaded backup_cooldown.
        if (BackupIE != null)
            StopCoroutine(BackupIE);


        foreach (var item in toturnoffwhenload)
        {
            item.SetActive(false);
        }
        // Each top-level folder under ApplicationMainPath becomes one entry. fileName is declared
        // inside the loop, so each entry's long press sets its own folder name.
        string[] directories = Directory.GetDirectories(ApplicationMainPath, "*", SearchOption.TopDirectoryOnly);
        List<string> directories_done = new List<string>();
        selectmenu.SetActive(true);
        foreach (string directory in directories)
        {
            // This local named instance hides the static instance field inside the loop.
            GameObject instance = Instantiate(selectproject_instance, Vector3.zero, Quaternion.identity, selectproject_container);
            EventTrigger event_trigger=instance.GetComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.LongPress;
			string fileName = Path.GetFileName(directory);
            entry.callback.AddListener((data) => {
                dialogManagerSave.projectName = fileName;
            });

            TMP_Text text = instance.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
            text.text = fileName;
            event_trigger.triggers.Add(entry);

        }

        // Polls every 200 ms with no timeout, so the method stays suspended until a name is set.
        while (dialogManagerSave.projectName=="")
        {
            await Task.Delay(200);
        }
        DiscordManager.instance.UpdateRichPresence("Creating "+dialogManagerSave.projectName);
		// Reads <project>/<project>.json. A missing file throws inside this async void method.
		string data = File.ReadAllText(ApplicationMainPath + dialogManagerSave.projectName + "/" + dialogManagerSave.projectName + ".json");


		foreach (var item in toturnoffwhenload)
        {
            item.SetActive(false);
        }
        // The same JSON is read twice: as DialogManagerSave for blocks and view state, and as
        // DialogManagerSaveGetConnections for the connection id pairs in blocksmainserialize.
        dialogManagerSave = JsonConvert.DeserializeObject<DialogManagerSave>(data);
        DialogManagerSaveGetConnections savesconnection = JsonConvert.DeserializeObject<DialogManagerSaveGetConnections>(data);
        Dictionary<int, DialogBlock> dialog_blocks_cloned = new Dictionary<int, DialogBlock>();
        // Recreates one DialogBlock per saved record, then places, sizes and colours it and marks
        // the start block from the saved values.
        foreach (var dialblock in dialogManagerSave.dialogBlocksSave)
        {
            DialogBlock dial = Instantiate(dialogblock, spawnPos.position, Quaternion.identity, DialogsContainer.transform).GetComponent<DialogBlock>();
            dial.charText.text = "";
            int character = dialblock.Value.dialogBlockSerialized.character;

            // The returned Task is discarded, so the name types in at 10 ms per letter while Load
            // continues.
            _ = MakeAuthor(dial,characters[character]);
            EventTrigger eventtrigger = dial.transform.GetChild(1).GetChild(2).GetComponent<EventTrigger>();

            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.LongPress;
            // Same steps as Remove, written inline for loaded blocks.
            entry.callback.AddListener((data) => { 


                List<ConnectedDialogBlockMain> ConnectedDialogBlockMainToRemove = new List<ConnectedDialogBlockMain>();
                foreach (ConnectedDialogBlockMain line in dialogManagerSave.blocksmain)
                {
                    if (line.main == dial || line.conected == dial)
                    {
                        ConnectedDialogBlockMainToRemove.Add(line);
                    }
                }
                foreach (ConnectedDialogBlockMain line in ConnectedDialogBlockMainToRemove)
                {
                    line.main.blockSerialized.ConnectedDialogBlock.Remove(dial);
                    line.conected.blockSerialized.FromConnectedDialogBlock.Remove(line.main);
                    dialogManagerSave.blocksmain.Remove(line);
                    Destroy(line.lineRenderer.gameObject);
                    Destroy(line.arrow.gameObject);
                }
                dialogManagerSave.dialogBlocksSave.Remove(dial.blockSerialized.id);
                dialogBlocks.Remove(dial.blockSerialized.id);
                Destroy(dial.gameObject);

            });
            eventtrigger.triggers.Add(entry);

            dial.descText.text = dialblock.Value.dialogBlockSerialized.desc;
            // Writes the dictionary key into the block's id before SetBlockSerialized, so the key
            // and the id agree after loading.
            dialblock.Value.dialogBlockSerialized.id = dialblock.Key;




            dial.SetBlockSerialized(dialblock.Value.dialogBlockSerialized,false);

            dial.blocksave.height = dialblock.Value.height;
            dial.blocksave.width = dialblock.Value.width;
            dial.blocksave.pos = dialblock.Value.pos;
            dialog_blocks_cloned.Add(dial.blockSerialized.id, dial);
            // The pivot is set to the top-left before localPosition, so the saved position refers
            // to the same corner that the spawn paths and UpdateLines use.
            dial.GetComponent<RectTransform>().pivot= new Vector2(0, 1);
            dial.GetComponent<RectTransform>().localPosition = dialblock.Value.pos;
            dial.resize.ToResize(dialblock.Value.width, dialblock.Value.height);
            dial.SetColour(new Color(dialblock.Value.color[0], dialblock.Value.color[1], dialblock.Value.color[2], dialblock.Value.color[3]));
            if (dialblock.Value.dialogBlockSerialized.id == dialogManagerSave.id_bloku_startujoncego_dialog)
            {
                dial.SetStartedBlock();
            }
        }
        // Rebuilds dialogBlocksSave so each id maps to the new block's blocksave object, so later
        // saves serialize the live blocks' state.
        dialogManagerSave.dialogBlocksSave.Clear();
        foreach (var item in dialog_blocks_cloned)
        {
            dialogManagerSave.dialogBlocksSave.Add(item.Key,item.Value.blocksave);
        }

        DialogsContainerScroll.localScale = new Vector3(dialogManagerSave.DialogsContainer_scale, dialogManagerSave.DialogsContainer_scale, dialogManagerSave.DialogsContainer_scale);
        DialogsContainer.localPosition = dialogManagerSave.DialogsContainer_pos;
        // Each pair is [from id, to id]. The target records the source in
        // FromConnectedDialogBlock, then source.Connect(target) links them. Both ids must be keys
        // of dialogBlocks by this point, or the indexer throws KeyNotFoundException.
        foreach (var line in savesconnection.blocksmainserialize)
        {

            
            dialogBlocks[line[1]].blockSerialized.FromConnectedDialogBlock.Add(dialogBlocks[line[0]]);
			dialogBlocks[line[0]].Connect(dialogBlocks[line[1]]);

		}
        // Replaces dialogBlocks with a copy built in ascending key order.
        dialogBlocks = dialogBlocks.OrderBy(obj => obj.Key).ToDictionary(obj => obj.Key, obj => obj.Value);
        nw.SetActive(false);
        BackupIE = BackupSaveAutomate(dialogManagerSave.backup_cooldown);
        StartCoroutine(BackupIE);
    }
    /// <summary>
    /// Clears the name label and types character_npc into it at 10 ms per letter, then adds a
    /// trailing space. It returns a Task so callers can await it, though Load discards it.
    /// </summary>
    public async Task MakeAuthor(DialogBlock dial,string character_npc)
    {
		dial.charText.text = "";
        for (int n = 0; n < character_npc.Length; n++)
        {
            char item = character_npc[n];
            dial.charText.text += item.ToString();

            await Task.Delay(10);
        }
        dial.charText.text += " ";
    }
    /// <summary>
    /// Starts a new project from the three input fields. It returns early if a folder with that
    /// name exists or if either number fails to parse; backupcount is already set when only the
    /// second number fails. Save then creates the folder and the first files, and autosave starts
    /// with the entered interval.
    /// </summary>
    public void CreateProject()
    {
        if (Directory.Exists(ApplicationMainPath + nazwa_projektu.text))
            return;
        int output;
        if (!int.TryParse(ilosc_backapow.text, out output))
        {
            return;
        }
	    dialogManagerSave.backupcount = output;

        int output2;
        if (!int.TryParse(czenstotliwosc_backapow.text, out output2))
        {
            return;
        }
	    dialogManagerSave.backup_cooldown = output2;
        dialogManagerSave.projectName = nazwa_projektu.text;


        foreach (var item in toturnoffwhenload)
        {
            item.SetActive(false);
        }
        
        nw.SetActive(false);

        Save();
        BackupIE = BackupSaveAutomate(dialogManagerSave.backup_cooldown);
        StartCoroutine(BackupIE);
    }
    /// <summary>
    /// Shape written by Export: start_from_id plus the linked blocks. Json.NET writes the int keys
    /// of dialogBlocksDone as JSON property-name strings.
    /// </summary>
    [System.Serializable] class SetUpDialogBlocks
    {
        public int start_from_id;
        public Dictionary<int, DialogBlockSerialized> dialogBlocksDone;
        public SetUpDialogBlocks(int start_from_id , Dictionary<int, DialogBlockSerialized> dialogBlocksDone)
        {
            this.start_from_id = start_from_id;
            this.dialogBlocksDone = dialogBlocksDone;
        }
    }
}
