/*
 * Records a connection with both ends, source and target, plus its line and arrow; the manager's
 * save list keeps these, and they are flattened into id pairs for saving.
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
public class ConnectedDialogBlockMain
{
	public DialogBlock main;
	public DialogBlock conected;
	public UILineRenderer lineRenderer;
	public Image arrow;
	public ConnectedDialogBlockMain(DialogBlock main ,DialogBlock conected, UILineRenderer lineRenderer, Image arrow){
		this.main = main;
		this.conected = conected;
		this.lineRenderer = lineRenderer;
		this.arrow = arrow;
	}
}
