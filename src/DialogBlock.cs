/*
 * Drives one dialog node on the editor canvas: it registers with DialogManager under an id, counts
 * clicks for double-click editing, follows the pointer when dragged and draws lines to other
 * nodes. Dropping a dragged line handle on another node runs OnDrop there, which clears the
 * source's enddrag flag and calls Connect; otherwise LineDragEnd spawns a new node.
 * SetBlockSerialized must run before the id or blocksave are used. Moves and new connections push
 * reverting callbacks into DialogManager.History.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using TMPro;
using Newtonsoft.Json;
using HSVPicker;
using System.Threading.Tasks;
using SFB;
using System.Timers;

public class DialogBlock : MonoBehaviour , IDropHandler {

	public DialogBlockSave blocksave;

	public TextMeshProUGUI charText;
	public TextMeshProUGUI descText;

	public GameObject LinerendererPrefab;
	public GameObject ArrowPrefab;

	public Transform lineshover;
	public Transform lineshover2;

	public Resize resize;

	public DialogBlockSerialized blockSerialized = new DialogBlockSerialized();
	/// <summary>
	/// Click count toward a double click; the resetclicks coroutine sets it back to zero.
	/// </summary>
	public int click;

	public Vector2 lastposition;
	public float smooth;

	private UILineRenderer tmp_linerenderer;
	public Image[] to_set_on_started_block;

	public void UnSetStartedBlock() {
		foreach (Image m in to_set_on_started_block) {
			m.color = new Color(this.blocksave.color[0], this.blocksave.color[1], this.blocksave.color[2], this.blocksave.color[3]);
		}
	}

	/// <summary>
	/// Stores the colour in blocksave as r, g, b, a and paints it on the same images that mark the
	/// start block.
	/// </summary>
	public void SetColour(Color color) {
		this.blocksave.color[0] = color.r;
		this.blocksave.color[1] = color.g;
		this.blocksave.color[2] = color.b;
		this.blocksave.color[3] = color.a;
		foreach (Image m in to_set_on_started_block) {
			m.color = color;
		}
	}

	public void SetStartedBlock() {

		// -2 means no start block is set, so only a real, registered previous start block is
		// repainted first.
		if (DialogManager.instance.dialogManagerSave.id_bloku_startujoncego_dialog != -2 && DialogManager.instance.dialogBlocks.ContainsKey(DialogManager.instance.dialogManagerSave.id_bloku_startujoncego_dialog)) {
			DialogManager.instance.dialogBlocks[DialogManager.instance.dialogManagerSave.id_bloku_startujoncego_dialog].UnSetStartedBlock();
		}
		foreach (Image m in to_set_on_started_block) {
			m.color = new Color(0, 1, 41 / 255f, 1);
		}
		DialogManager.instance.dialogManagerSave.id_bloku_startujoncego_dialog = this.blockSerialized.id;
	}

	/// <summary>
	/// Every click selects the block; a second click before resetclicks clears the count opens it
	/// in EditingBlock.
	/// </summary>
	public void OnClick(BaseEventData data) {
		click++;
		DialogManager.instance.SetupCurentSelected(this);
		if (click >= 2) {
			click = 0;
			EditingBlock.instance.SetEdit(this);
		}

	}

	void Start()
	{
		this.lineshover2 = GameObject.Find("LinesContainer").GetComponent<Transform>();
		StartCoroutine(resetclicks());
	}
	public void SetBlockSerialized(DialogBlockSerialized serialized, bool AddToSave = false) {
		this.blockSerialized = serialized;
		// An id of -2 means unassigned: blocks are re-sorted by key and the new id is the largest
		// key plus one, or 1 when empty; keys 1, 2, 5 give 6.
		if(this.blockSerialized.id == -2) {
			int last_id = -2;
			do {
				DialogManager.instance.dialogBlocks = DialogManager.instance.dialogBlocks.OrderBy(obj => obj.Key).ToDictionary(obj => obj.Key, obj => obj.Value);
				last_id = DialogManager.instance.dialogBlocks.Count > 0 ? (DialogManager.instance.dialogBlocks.Last().Key + 1) : 1;

			} while(last_id == -2 || DialogManager.instance.dialogBlocks.ContainsKey(last_id));
			this.blockSerialized.id = last_id;
		}
		
		// Dictionary.Add throws if a block with this id is already registered.
		DialogManager.instance.dialogBlocks.Add(this.blockSerialized.id, this);
		this.blocksave = new DialogBlockSave(this.blockSerialized);
		if(AddToSave) {
			DialogManager.instance.dialogManagerSave.dialogBlocksSave.Add(this.blockSerialized.id, this.blocksave);

			// The first block added to an empty project becomes the start block.
			if(DialogManager.instance.dialogBlocks.Count == 1) {
				this.SetStartedBlock();
			}
		}
	}
	/// <summary>
	/// Polls every 0.1 s; once a click is seen it waits 0.4 s and clears the count, so clicks only
	/// pair up within that window.
	/// </summary>
	private IEnumerator resetclicks() {
		while(true) {
			if(click > 0) {
				yield return new WaitForSeconds(0.4f);
				click = 0;
			}

			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// Does nothing if this block already links to the target, so each source and target pair gets
	/// at most one line.
	/// </summary>
	public void Connect(DialogBlock block) {

		if(!this.blockSerialized.ConnectedDialogBlock.ContainsKey(block)) {
			UILineRenderer linerenderer = Instantiate(LinerendererPrefab, GameObject.Find("LinesContainer").GetComponent<Transform>()).GetComponent<UILineRenderer>();
			Image arrow = Instantiate(ArrowPrefab, GameObject.Find("LinesContainer").GetComponent<Transform>()).GetComponent<Image>();

			// The line runs from this block's local position to the target's, both taken at
			// connection time.
			linerenderer.Points = new Vector2[2];
			linerenderer.Points[0] = this.transform.localPosition;
			linerenderer.Points[1] = block.transform.localPosition;

			linerenderer.GetComponent<Connect>().main_block = this;

			this.blockSerialized.ConnectedDialogBlock.Add(block, new ConnectedDialogBlock(block, linerenderer, arrow));

			ConnectedDialogBlockMain saveserialized = new ConnectedDialogBlockMain(this, block, linerenderer, arrow);
			DialogManager.instance.dialogManagerSave.blocksmain.Add(saveserialized);

			// The callback reverses every step above and also drops this block from the target's
			// incoming list, which OnDrop filled before calling Connect.
			DialogManager.instance.History.Add(() => {
				this.blockSerialized.ConnectedDialogBlock.Remove(block);
				Destroy(linerenderer.gameObject);
				Destroy(arrow.gameObject);
				DialogManager.instance.dialogManagerSave.blocksmain.Remove(saveserialized);
				block.blockSerialized.FromConnectedDialogBlock.Remove(this);
			});
		}
		
	}
	
	public bool enddrag;

	public void BeginDrag(BaseEventData data) {
		PointerEventData eventData = (PointerEventData)data;
		this.lastposition = eventData.position;
		this.beginpos = this.GetComponent<RectTransform>().position;

	}

	Vector2 beginpos;
	public void Drag(BaseEventData data) {
		PointerEventData eventData = (PointerEventData)data;

		lastposition = eventData.position;

		Vector2 localpoint;
		// Uses the current mouse position, not the event position, converted into DialogsContainer
		// local space through camera_main.
		RectTransformUtility.ScreenPointToLocalPointInRectangle(DialogManager.instance.DialogsContainer.GetComponent<RectTransform>(), (Vector2)Input.mousePosition, DialogManager.instance.camera_main, out localpoint);

		this.transform.localPosition = localpoint;
		this.blocksave.pos = localpoint;
	}
	public void EndDrag(BaseEventData data) {
		// Pushes a callback that moves the block back to where BeginDrag found it and copies that
		// position into blocksave.
		DialogManager.instance.History.Add(() => {
			this.GetComponent<RectTransform>().position = this.beginpos;
			this.blocksave.pos = this.transform.localPosition;
		});
	}

	public void LineBeginDrag(BaseEventData data) { 
		// Set here and cleared by a target's OnDrop; LineDragEnd reads it to decide whether to
		// spawn a new block.
		enddrag = true;

		tmp_linerenderer = Instantiate(LinerendererPrefab, lineshover2).GetComponent<UILineRenderer>();

		tmp_linerenderer.Points = new Vector2[2]; 
		Vector2 localpoint;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(DialogManager.instance.DialogsContainer.GetComponent<RectTransform>(), (Vector2)Input.mousePosition, DialogManager.instance.camera_main, out localpoint);

		tmp_linerenderer.Points[0] = localpoint;
		tmp_linerenderer.Points[1] = new Vector2(0, 0);
	}
	public void LineDrag(BaseEventData data) {
		Vector2 localpoint;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(DialogManager.instance.DialogsContainer.GetComponent<RectTransform>(), (Vector2)Input.mousePosition, DialogManager.instance.camera_main, out localpoint);

		tmp_linerenderer.Points[1] = localpoint;
		tmp_linerenderer.SetAllDirty();
	}

	public async void LineDragEnd(BaseEventData data) {
		Destroy(tmp_linerenderer.gameObject);

		// The 200 ms wait gives OnDrop on a target block time to clear enddrag; if none did, a new
		// block is spawned at the mouse position.
		await Task.Delay(200);
		if(enddrag) {
			Vector2 localpoint;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(DialogManager.instance.DialogsContainer.GetComponent<RectTransform>(), (Vector2)Input.mousePosition, DialogManager.instance.camera_main, out localpoint);
			DialogManager.instance.SpawnDialogBlock(localpoint.x, localpoint.y, true);
		}
	}

	public void OnDrop(PointerEventData eventData) {
		// Accepts only drags whose grandparent is another object named "Dialog(Clone)", that is a
		// handle two levels below a different block; drags from this block itself are ignored.
		if(eventData.pointerDrag.transform != null && eventData.pointerDrag.transform.parent != null
			&& eventData.pointerDrag.transform.parent.parent != null
			&& eventData.pointerDrag.transform.parent.parent != this.transform && 
			eventData.pointerDrag.transform.parent.parent.name != "Canvas" && 
			eventData.pointerDrag.transform.parent.parent.name == "Dialog(Clone)") {
			eventData.pointerDrag.transform.parent.parent.GetComponent<DialogBlock>().enddrag = false;
			if (!this.blockSerialized.FromConnectedDialogBlock.Contains(eventData.pointerDrag.transform.parent.parent.GetComponent<DialogBlock>()))
				this.blockSerialized.FromConnectedDialogBlock.Add(eventData.pointerDrag.transform.parent.parent.GetComponent<DialogBlock>());
			eventData.pointerDrag.transform.parent.parent.GetComponent<DialogBlock>().Connect(this);
		}
	}
}
