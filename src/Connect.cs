/*
 * Removes one connection between dialog blocks when called on the line object that draws it,
 * clearing both blocks' records, the save list entry, the arrow and the line.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using TMPro;
using Newtonsoft.Json;
using HSVPicker;
using SFB;
using System.Timers;

public class Connect : MonoBehaviour
{

    public DialogBlock main_block;

    void Update()
    {

    }

    public void DeleteConnect() {
        print("Disconnecd");
        // A ToList snapshot lets entries be removed from the dictionary inside the loop.
        foreach(var k in main_block.blockSerialized.ConnectedDialogBlock.ToList()) {
            if(k.Value.lineRenderer == GetComponent<UILineRenderer>()) {
                main_block.blockSerialized.ConnectedDialogBlock.Remove(k.Key);
                k.Key.blockSerialized.FromConnectedDialogBlock.Remove(main_block);
                DialogManager.instance.dialogManagerSave.blocksmain.RemoveAll(line => line.lineRenderer == k.Value.lineRenderer);
                Destroy(k.Value.arrow.gameObject);
                Destroy(gameObject);
            }
        }
    }
}
