/*
 * Holds project save state: backup settings, start block id, view position and scale, and block
 * save data by id. Connections, held as objects in blocksmain which JSON skips, are written as
 * [source id, target id] pairs.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using TMPro;
using Newtonsoft.Json;
using HSVPicker;
using SFB;
using System.Timers;




[System.Serializable]
public class DialogManagerSave
{
	public string projectName;
	public int backupcount;
	public float backup_cooldown;
	public int last_backup_count_save;

	public int id_bloku_startujoncego_dialog = -2;


	public Vector3 DialogsContainer_pos;
	public float DialogsContainer_scale = 1;

	[JsonIgnore]
	public List<ConnectedDialogBlockMain> blocksmain = new List<ConnectedDialogBlockMain>();

	public Dictionary<int, DialogBlockSave> dialogBlocksSave = new Dictionary<int, DialogBlockSave>();
	public List<int[]> blocksmainserialize{
		get {
			List<int[]> tmp = new List<int[]>();
			foreach(var block in this.blocksmain) {
				tmp.Add(new int[]{block.main.blockSerialized.id, block.conected.blockSerialized.id});
			}
			return tmp;   
		}
	}
}

/// <summary>
/// Matches blocksmainserialize by name, so saved connection pairs can be read on their own.
/// </summary>
class DialogManagerSaveGetConnections {
	public List<int[]> blocksmainserialize = new List<int[]>();
}
