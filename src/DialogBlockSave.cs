/*
 * Holds what is saved per block: position, RGBA colour, size and the block's serialized data;
 * Shallowcopy duplicates the fields but shares the colour array and serialized object with the
 * source.
 */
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
public class DialogBlockSave
{
	public Vector3 pos;
	public float[] color = new float[]{255,255,255,255};
	public DialogBlockSerialized dialogBlockSerialized;

	public float width;
	public float height;

	public DialogBlockSave(){}
	public DialogBlockSave(DialogBlockSerialized serialized){
		dialogBlockSerialized = serialized;
	}
	public object Shallowcopy() {
		return this.MemberwiseClone();
	}
}
