/*
 * Defines a block's dialog data and its option classes, each with a Shallowcopy that gives copies
 * their own nested option objects. Connections live in ConnectedDialogBlock and
 * FromConnectedDialogBlock, which JSON skips; the saved form carries them through the computed
 * to_id and isquestion, and the character index through author.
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
using Dialog;

namespace Dialog {
[System.Serializable]
public class Animation {
    public string anim_lib = "";
    public string anim_name = "";
    public int flag;
    public int EmoteDuration;
    public int WaitBeforePlayAnimation;
    public object Shallowcopy() {
        return this.MemberwiseClone();
    }
}
}
[System.Serializable]
public class GoToCoords {
    public Vector4 From;
    public Vector4 To;
    public int WalkingStyle;
    public object Shallowcopy() {
        return this.MemberwiseClone();
    }
}
[System.Serializable]
public class CameraOptions {
    public bool[] x_y_z = new bool[3];
    public Vector3 tocoords;
    public Vector3 toRot;
    public bool smooth;
    public object Shallowcopy() {
        // The flag array is copied so a copy's axis choices do not change the original; the
        // vectors are structs and already copied.
        CameraOptions tmp = (CameraOptions)this.MemberwiseClone();
        tmp.x_y_z = new bool[3];
        for (int i = 0; i < 3; ++i) {
            tmp.x_y_z[i] = this.x_y_z[i];
        }
        return tmp;
    }
}
[System.Serializable]
public class Characetrs_gotocoords {
    public List<GoToCoords> characters = new List<GoToCoords>();
    public object Shallowcopy() {
        // Copies only the first two entries and throws if the list holds fewer than two.
        Characetrs_gotocoords tmp = (Characetrs_gotocoords)this.MemberwiseClone();
        List<GoToCoords> list = new List<GoToCoords>();
        list.Add((GoToCoords)this.characters[0].Shallowcopy());
        list.Add((GoToCoords)this.characters[1].Shallowcopy());
        tmp.characters = list;
        return tmp;
    }
}
[System.Serializable]
public class Characetrs_animation {
    public List<Animation> characters = new List<Animation>();
    public object Shallowcopy() {
        // Like Characetrs_gotocoords, expects at least two entries and keeps only the first two.
        Characetrs_animation tmp = (Characetrs_animation)this.MemberwiseClone();
        List<Animation> list = new List<Animation>();
        list.Add((Animation)this.characters[0].Shallowcopy());
        list.Add((Animation)this.characters[1].Shallowcopy());
        tmp.characters = list;
        return tmp;
    }
}
[System.Serializable]
public class DialogBlockSerialized {
    /// <summary>
    /// True when the block has more than one outgoing connection.
    /// </summary>
    public bool isquestion { get { return this.ConnectedDialogBlock.Count > 1; } }
    /// <summary>
    /// Target ids in the dictionary's enumeration order, built anew on each read.
    /// </summary>
    public List<int> to_id {
        get {
            List<int> tmp = new List<int>();
            foreach(KeyValuePair<DialogBlock, ConnectedDialogBlock> kvp in this.ConnectedDialogBlock) {
                tmp.Add(kvp.Key.blockSerialized.id);
            }
            return tmp;
        }
    }
    /// <summary>
    /// -2 marks an id not yet assigned; SetBlockSerialized replaces it.
    /// </summary>
    public int id = -2;
    public string desc = "";
    public int time = 3000;
    public bool save = false;
    public bool stop = false;
    public CameraOptions cameraOptions = new CameraOptions();
    public Characetrs_gotocoords characetrs_gotocoords = new Characetrs_gotocoords();
    public Characetrs_animation characetrs_animation = new Characetrs_animation();
    /// <summary>
    /// Maps the character index through DialogManager's characters list; setting a name not in the
    /// list stores -1 from IndexOf.
    /// </summary>
    public string author { get { return DialogManager.instance.characters[character]; } set { character = DialogManager.instance.characters.IndexOf(value); } }
    [JsonIgnore]
    public int character;
    [JsonIgnore]
    public Dictionary<DialogBlock, ConnectedDialogBlock> ConnectedDialogBlock = new Dictionary<DialogBlock, ConnectedDialogBlock>();
    [JsonIgnore]
    public List<DialogBlock> FromConnectedDialogBlock = new List<DialogBlock>();
    public object Shallowcopy() {
        // The connection dictionary and incoming list are not duplicated, so the copy shares them
        // with the original.
        var tmp = (DialogBlockSerialized)this.MemberwiseClone();
        tmp.cameraOptions = (CameraOptions)this.cameraOptions.Shallowcopy();
        tmp.characetrs_gotocoords = (Characetrs_gotocoords)this.characetrs_gotocoords.Shallowcopy();
        tmp.characetrs_animation = (Characetrs_animation)this.characetrs_animation.Shallowcopy();
        return tmp;
    }
}
