// One test a job of the dialog editor, typed into the start as a user types it.
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using static Session;

/// <summary>
/// Each test starts a new Session, feeds one script of input lines to Run, and checks the text Run
/// returns or the saved JSON read back through Json, Block and Projects. Create is the prefix that
/// makes the project "demo", and Load is the one that opens it again.
/// </summary>
public class JobTests
{
    [Fact]
    public void NewProject_WritesProjectAndFirstBackup_AndHidesStartPanels()
    {
        var s = new Session();
        string output = s.Run(Create + "show Canvas");
        // Creating the project already writes backup number 1, so the first Ctrl+S in the other
        // tests writes demo_2.
        Assert.True(File.Exists(s.Projects("demo/backups/demo_1.json")));
        Assert.Equal(3, (int)s.Json()["backupcount"]);
        Assert.Equal(60, (float)s.Json()["backup_cooldown"]);
        Assert.DoesNotContain("NewProject at", output);
        Assert.DoesNotContain("StartMenu at", output);
    }

    [Fact]
    public void Load_RebuildsBlocksConnectionsSizesColoursAndView()
    {
        var s = new Session();
        string before = s.Run(Create + "mouse 200 900\nkey LeftControl+A\nmouse 700 600\nkey LeftControl+D\nwait 800\n" + ConnectAB +
            "mouse 483 806\ndrag 600 700\nmouse 344 850\nclick\nclick\ntype Desc Hi\nkey Escape\n" +
            "mouse 1500 200\nscroll 1\ndrag 1450 150\nwait 300\nshow DialogsContainerScroll\nkey LeftControl+S\nwait 100");
        string after = s.Run(Load + "wait 800\nshow DialogsContainerScroll");
        Assert.Contains("Discord presence: Creating demo", after);
        foreach (string name in new[] { "DialogsContainerScroll", "DialogsContainer", "Line(Clone)", "Arrow(Clone)" })
            Assert.Equal(Line(before, name), Line(after, name));
        // Only the part of the block's line before " colour" has to match after loading.
        Assert.StartsWith(Line(before, "Dialog(Clone)").Split(new[] { " colour" }, 2, 0)[0], Line(after, "Dialog(Clone)"));
        Assert.Contains("text \"Hi\"", after);
        Assert.Contains("text \"Player \"", after);
        Assert.Contains("colour 0,1,0.01,1", after);
        Assert.Contains("colour 0,1,0.16,1", after);
    }

    [Fact]
    public void Save_WritesProjectAndNumberedBackups_KeepingBackupCount_AndShowsSavedForTwoSeconds()
    {
        var s = new Session();
        // With BackupCount 2, creating writes demo_1 and the three Ctrl+S write demo_2, demo_3 and
        // demo_4. Only the newest two, demo_3 and demo_4, are kept.
        string output = s.Run(Create.Replace("BackupCount 3", "BackupCount 2") + "mouse 200 900\nkey LeftControl+A\nkey LeftControl+S\nwait 100\n" +
            "show SavedIndicator\nwait 2100\nshow Toolbar\nkey LeftControl+S\nwait 100\nkey LeftControl+S\nwait 100");
        // The text before "Toolbar at" is what show SavedIndicator printed 100 ms after a save.
        // The text after it was printed 2.1 s later, by which time the indicator must be gone.
        Assert.Contains("SavedIndicator at", output.Split(new[] { "Toolbar at" }, 0)[0]);
        Assert.DoesNotContain("SavedIndicator at", output.Split(new[] { "Toolbar at" }, 0)[1]);
        Assert.Equal(new[] { "demo_3.json", "demo_4.json" }, Directory.GetFiles(s.Projects("demo/backups")).Select(Path.GetFileName).OrderBy(n => n));
        Assert.NotNull(s.Block(1));
        // After a load, one more save continues the numbering with demo_5, and demo_3 is dropped
        // to keep two backups.
        s.Run(Load + "key LeftControl+S\nwait 100");
        Assert.Equal(new[] { "demo_4.json", "demo_5.json" }, Directory.GetFiles(s.Projects("demo/backups")).Select(Path.GetFileName).OrderBy(n => n));
    }

    [Fact]
    public void Export_WritesConnectedBlocksOnly_WithStartTargetsAndQuestion()
    {
        var s = new Session();
        // TwoBlocks gives blocks 1 and 2, and Ctrl+A adds block 3 at 200,500 and block 4 at
        // 1200,500. ConnectAB links 1 to 2, and the drag from 344,801 to 344,450 links block 1 to
        // block 3, so block 4 stays unconnected.
        s.Run(Create + TwoBlocks + "mouse 200 500\nkey LeftControl+A\nmouse 1200 500\nkey LeftControl+A\n" + ConnectAB +
            "mouse 344 801\ndrag 344 450\nwait 300\nclick Export");
        var export = s.Json("_export");
        Assert.Equal(1, (int)export["start_from_id"]);
        var blocks = export["dialogBlocksDone"];
        // Block 4 has no connection, so the export holds only 1, 2 and 3. Block 1, with the two
        // targets 2 and 3, is the one marked as a question.
        Assert.Equal(new[] { "1", "2", "3" }, blocks.Children<Newtonsoft.Json.Linq.JProperty>().Select(p => p.Name));
        Assert.Equal(new[] { 2, 3 }, blocks["1"]["to_id"].Select(t => (int)t));
        Assert.True((bool)blocks["1"]["isquestion"]);
        Assert.False((bool)blocks["2"]["isquestion"]);
        Assert.Equal("Narrator", (string)blocks["2"]["author"]);
        foreach (string field in new[] { "id", "desc", "time", "save", "stop", "cameraOptions", "characetrs_animation", "characetrs_gotocoords" })
            Assert.NotNull(blocks["3"][field]);
    }

    [Fact]
    public void AddBlocks_ByKeysAndButtons_WithCharacterColourAndAuthor_FirstIsStart_NotWhileEditing()
    {
        var s = new Session();
        // Ctrl+A, Ctrl+D and Ctrl+F give blocks 1 to 3 with the authors Narrator, Player and
        // Merchant, and the three buttons add three more. The Ctrl+A pressed while the editor is
        // open must not add a seventh, as the saved ids 1 to 6 show.
        string output = s.Run(Create + "mouse 200 900\nkey LeftControl+A\nmouse 700 900\nkey LeftControl+D\nmouse 200 500\nkey LeftControl+F\n" +
            "click Add\nclick Add2\nclick Add3\nwait 1200\nshow DialogsContainer\nmouse 344 850\nclick\nclick\nmouse 1000 300\nkey LeftControl+A\nkey Escape\nkey LeftControl+S");
        Assert.Contains("Dialog(Clone) at 700,900", output);
        Assert.Contains("Dialog(Clone) at 800,680", output);
        foreach (string colour in new[] { "0.01,0.94,0.94,1", "0,1,0.01,1", "0.66,1,0,1" }) Assert.Equal(4, Count(output, "colour " + colour));
        foreach (string author in new[] { "Narrator", "Player", "Merchant" }) Assert.Equal(2, Count(output, $"text \"{author} \""));
        Assert.Equal(1, (int)s.Json()["id_bloku_startujoncego_dialog"]);
        Assert.Equal(Enumerable.Range(1, 6).Select(i => i.ToString()), ((Newtonsoft.Json.Linq.JObject)s.Json()["dialogBlocksSave"]).Properties().Select(p => p.Name));
        Assert.Equal(new[] { "Narrator", "Player", "Merchant" }, new[] { 1, 2, 3 }.Select(i => (string)s.Block(i)["dialogBlockSerialized"]["author"]));
    }

    [Fact]
    public void SelectAndOpen_ClickHighlights_DoubleClickOpensEditorFilled()
    {
        var s = new Session();
        // The first show follows one click on block 1. Two clicks on block 2 then open the editor
        // for ID 2 before the second show.
        string output = s.Run(Create + TwoBlocks + "mouse 344 850\nclick\nshow Dialog(Clone)\nmouse 844 550\nclick\nclick\nshow Dialog(Clone)\nshow EditPanel");
        string[] shows = output.Split(new[] { "Dialog(Clone) at" }, 0);
        Assert.StartsWith(" 200,900 size 287.94x98.68 colour 1,0,0,0.59", shows[1]);
        Assert.StartsWith(" 200,900 size 287.94x98.68 colour 255,0,0,0", shows[2]);
        Assert.Contains("text \"ID: 2\"", output);
        Assert.EndsWith("field \"3000\"", Line(output, "Time"));
    }

    [Fact]
    public void EditBlock_WritesEveryWidgetIntoTheBlock()
    {
        var s = new Session();
        // Character index 1 is Player, matching Narrator for 0 and Merchant for 2 elsewhere. The
        // widgets named Anim2 and Walk1 land in characters[1] and characters[0], so those names
        // count from 1.
        string output = s.Run(Create + TwoBlocks + "mouse 844 550\nclick\nclick\ntype Desc Hello there\nchoose Character 1\ntoggle StartBlock\n" +
            "click Colour\ncolor Picker 1 0 0\ntoggle SaveFlag\ntoggle StopFlag\ntype Time 2500\ntype CamX 5\ntype RotZ 90\ntoggle Smooth\ntoggle RevY\n" +
            "type Anim2Lib ped\ntype Anim2Name walk\ntype Anim2Flag 1\ntype Anim2Duration 2\ntype Anim2Wait 3\ntype Walk1FromW 4\ntype Walk1ToX 5\ntype Walk1Style 6\n" +
            "wait 700\nkey Escape\nshow DialogsContainer\nkey LeftControl+S");
        Assert.Contains("text \"Hello there\"", output);
        Assert.Contains("text \"Player \"", output);
        Assert.Contains("colour 1,0,0,1", output);
        Assert.Equal(2, (int)s.Json()["id_bloku_startujoncego_dialog"]);
        var block = s.Block(2)["dialogBlockSerialized"];
        Assert.Equal("Hello there|Player|True|True|2500", string.Join("|", block["desc"], block["author"], block["save"], block["stop"], block["time"]));
        Assert.Equal("5|90|True|False,True,False", string.Join("|", block["cameraOptions"]["tocoords"]["x"], block["cameraOptions"]["toRot"]["z"], block["cameraOptions"]["smooth"], string.Join(",", block["cameraOptions"]["x_y_z"])));
        var anim = block["characetrs_animation"]["characters"][1];
        Assert.Equal("ped|walk|1|2|3", string.Join("|", anim["anim_lib"], anim["anim_name"], anim["flag"], anim["EmoteDuration"], anim["WaitBeforePlayAnimation"]));
        var walk = block["characetrs_gotocoords"]["characters"][0];
        Assert.Equal("4|5|6", string.Join("|", walk["From"]["w"], walk["To"]["x"], walk["WalkingStyle"]));
        Assert.Equal(new[] { 1f, 0, 0, 1 }, s.Block(2)["color"].Select(c => (float)c));
    }

    [Fact]
    public void Connect_DrawsLineAndArrowThatFollow_SavesIt_DropOnEmptyAddsBlockAndOpensEditor()
    {
        var s = new Session();
        // Block 2 sits at 700,600, and pointing at 844,550 grabs it at the same 144,-50 offset
        // used for block 1 at 200,900. The later drag from 344,801 ends on empty space at
        // 1200,300, which adds block 3 there with its editor open.
        string output = s.Run(Create + TwoBlocks + ConnectAB + "show LinesContainer\nmouse 844 550\ndrag 900 400\nwait 300\nshow LinesContainer\n" +
            "mouse 344 801\ndrag 1200 300\nwait 400\nshow EditPanel\nkey Escape\nkey LeftControl+S");
        Assert.Contains("Line(Clone) at 0,0 size 0x0 colour 1,1,1,1 mesh 343.97,850.66:1,1,1,1 843.97,850.66:1,1,1,1 843.97,550.66:1,1,1,1", output);
        Assert.Contains("Arrow(Clone) at 843.97,600 size 20x20 turned -90", output);
        Assert.Contains("mesh 343.97,850.66:1,1,1,1 1043.97,850.66:1,1,1,1 1043.97,350.66:1,1,1,1", output);
        Assert.Contains("text \"ID: 3\"", output);
        Assert.Equal("[[1,2]]", s.Json()["blocksmainserialize"].ToString(0));
        Assert.Equal(1200, (float)s.Block(3)["pos"]["x"]);
    }

    [Fact]
    public void Disconnect_ClickOnLine_RemovesTheConnectionLineArrowFromSaveAndExport()
    {
        var s = new Session();
        // The click at 600,851 lies 0.34 px below the line's first segment, which runs at y 850.66
        // from x 343.97 to 843.97. That is inside the 5 px the line renderer accepts, so the click
        // removes the connection.
        string output = s.Run(Create + TwoBlocks + ConnectAB + "mouse 600 851\nclick\nclick Export\nkey LeftControl+S\nwait 100\nshow LinesContainer");
        Assert.Contains("Disconnecd", output);
        Assert.Empty(s.Json("_export")["dialogBlocksDone"]);
        Assert.Equal("[]", s.Json()["blocksmainserialize"].ToString(0));
        Assert.DoesNotContain("(Clone)", output);
    }

    [Fact]
    public void MoveBlock_FollowsPointer_PositionSaved()
    {
        var s = new Session();
        // Pressing inside block 1 and dragging to 500,400 leaves the block at exactly 500,400, and
        // Ctrl+S saves that position.
        string output = s.Run(Create + "mouse 200 900\nkey LeftControl+A\nmouse 344 850\ndrag 500 400\nshow Dialog(Clone)\nkey LeftControl+S");
        Assert.StartsWith("Dialog(Clone) at 500,400 ", Line(output, "Dialog(Clone)"));
        Assert.Equal("500|400", string.Join("|", s.Block(1)["pos"]["x"], s.Block(1)["pos"]["y"]));
    }

    [Fact]
    public void ResizeBlock_AboveMinimumsOnly_SavedAndRestoredOnLoad()
    {
        var s = new Session();
        // Block 1 sits at 200,900, so dragging its corner to 600,700 makes it 600-200 = 400 wide
        // and 900-700 = 200 high. The test expects the second drag, toward 300,850, to leave that
        // size unchanged.
        s.Run(Create + "mouse 200 900\nkey LeftControl+A\nmouse 483 806\ndrag 600 700\nmouse 483 806\ndrag 300 850\nkey LeftControl+S");
        Assert.Equal("400|200", string.Join("|", s.Block(1)["width"], s.Block(1)["height"]));
        Assert.StartsWith("Dialog(Clone) at 200,900 size 400x200 ", Line(s.Run(Load + "show Dialog(Clone)"), "Dialog(Clone)"));
    }

    [Fact]
    public void PanZoomReset_MovesScalesHidesOffScreen_PanAndZoomSaved()
    {
        var s = new Session();
        // Dragging empty space from 1000,300 to 1100,250 pans by 100,-50, so block 1 moves from
        // 200,900 to 300,850 and that pan is saved. The next drag, 1800 to the right, puts the
        // block off screen, and ResetView brings it back to 200,900 at its first size.
        string output = s.Run(Create + "mouse 200 900\nkey LeftControl+A\nmouse 1000 300\ndrag 1100 250\nshow Dialog(Clone)\nscroll 1\nkey LeftControl+S\n" +
            "mouse 100 250\ndrag 1900 250\nwait 100\nshow DialogsContainer\nclick ResetView\nwait 100\nshow DialogsContainer");
        Assert.StartsWith("Dialog(Clone) at 300,850 ", Line(output, "Dialog(Clone)"));
        Assert.Equal("100|-50", string.Join("|", s.Json()["DialogsContainer_pos"]["x"], s.Json()["DialogsContainer_pos"]["y"]));
        Assert.True((float)s.Json()["DialogsContainer_scale"] > 1);
        string[] shows = output.Split(new[] { "DialogsContainer at" }, 0);
        Assert.DoesNotContain("Dialog(Clone)", shows[1]);
        Assert.Contains("Dialog(Clone) at 200,900 size 287.94x98.68", shows[2]);
    }

    [Fact]
    public void CopyPaste_NewIdSameContentAtPointer_NoConnections()
    {
        var s = new Session();
        // Character 2 gives the author Merchant. The copy pasted at 1200,300 gets id 3 with the
        // same text and colour, and blocksmainserialize still lists only the link from 1 to 2.
        string output = s.Run(Create + TwoBlocks + ConnectAB + "mouse 344 850\nclick\nclick\ntype Desc Hi\nchoose Character 2\nclick Colour\ncolor Picker 0 0 1\nwait 500\nkey Escape\n" +
            "wait 500\nclick\nkey LeftControl+C\nmouse 1200 300\nkey LeftControl+V\nwait 1000\nshow DialogsContainer\nkey LeftControl+S");
        Assert.Contains("Dialog(Clone) at 1200,300", output);
        Assert.Equal(2, Count(output, "text \"Hi\""));
        var pasted = s.Block(3);
        Assert.Equal("Hi|Merchant|1200", string.Join("|", pasted["dialogBlockSerialized"]["desc"], pasted["dialogBlockSerialized"]["author"], pasted["pos"]["x"]));
        Assert.Equal(s.Block(1)["color"].ToString(), pasted["color"].ToString());
        Assert.Equal("[[1,2]]", s.Json()["blocksmainserialize"].ToString(0));
    }

    [Fact]
    public void DeleteBlock_RemovesItsLinesArrowsAndLinks_NoLongerSaved_AnotherBlockCanStart()
    {
        var s = new Session();
        // Deleting block 1 also removes its link to block 2. Block 2 can then be made the start
        // block, and the export is empty because no connections are left.
        string output = s.Run(Create + TwoBlocks + ConnectAB + "mouse 344 850\nclick\nkey Delete\nwait 100\nshow DialogsContainer\n" +
            "mouse 844 550\nclick\nclick\ntoggle StartBlock\nkey Escape\nkey LeftControl+S\nclick Export");
        Assert.DoesNotContain("Line(Clone)", output);
        Assert.DoesNotContain("Arrow(Clone)", output);
        Assert.Equal(1, Count(output, "Dialog(Clone) at"));
        Assert.Null(s.Block(1));
        Assert.Equal("[]", s.Json()["blocksmainserialize"].ToString(0));
        Assert.Equal(2, (int)s.Json()["id_bloku_startujoncego_dialog"]);
        Assert.Empty(s.Json("_export")["dialogBlocksDone"]);
    }

    [Fact]
    public void Undo_RunsTheLastStepsOfMoveConnectAndAdd()
    {
        var s = new Session();
        // The first Ctrl+Z undoes the drag of block 2, and the save after it writes demo_2 with x
        // 700. The next two undo the connection and then the adding of block 2, leaving one block
        // and no links.
        string output = s.Run(Create + TwoBlocks + ConnectAB + "mouse 844 550\ndrag 1000 300\nkey LeftControl+Z\nshow DialogsContainer\nkey LeftControl+S\nwait 100\n" +
            "key LeftControl+Z\nkey LeftControl+Z\nwait 100\nshow DialogsContainer\nkey LeftControl+S");
        string[] shows = output.Split(new[] { "DialogsContainer at" }, 0);
        Assert.Contains("Dialog(Clone) at 700,600", shows[1]);
        Assert.Equal(700, (float)JObject.Parse(File.ReadAllText(s.Projects("demo/backups/demo_2.json")))["dialogBlocksSave"]["2"]["pos"]["x"]);
        Assert.Equal(1, Count(shows[2], "Dialog(Clone) at"));
        Assert.Null(s.Block(2));
        Assert.Equal("[]", s.Json()["blocksmainserialize"].ToString(0));
    }

    [Fact]
    public void Help_CtrlH_ShowsAndHidesTheShortcuts()
    {
        string output = new Session().Run("key LeftControl+H\nshow Help\nkey LeftControl+H\nshow Help");
        string[] shows = output.Split(new[] { "Help at" }, 0);
        Assert.Contains("Ctrl + Z - cofnij", shows[1]);
        Assert.Contains("text \"Ctrl + H - pokaż menu z pomocą\"", shows[2]);
    }

    [Fact]
    public void OpenProjectFolder_PrintsTheFolder()
    {
        // The printed path ends in projects/demo, the folder of the project that Create makes.
        Assert.Contains("Data/../projects/demo\n", new Session().Run(Create + "click OpenFolder"));
    }

    [Fact]
    public void Discord_ShowsMainMenuAtStart()
    {
        Assert.Contains("Discord presence: In main menu | Program author: pelveza", new Session().Run("wait 100"));
    }

    [Fact]
    public void DropdownSample_ErrorWithoutSelection_ThenBothValues()
    {
        // ShowValues with nothing chosen prints the error. After choosing, the label lists
        // DropdownA's value 2 before DropdownB's value 1.
        string output = new Session().Run("click ShowValues\nshow SampleLabel\nchoose DropdownB 1\nchoose DropdownA 2\nclick ShowValues\nshow SampleLabel");
        Assert.Contains("text \"Error: Please make a selection\"", output);
        Assert.Contains("text \"Selected values:\\n2 - 1\"", output);
    }

    [Fact]
    public void DigitsField_KeepsDigitsOnly()
    {
        // Only the digits of "a1-2b 3" remain, giving 123.
        Assert.Contains("field \"123\"", new Session().Run("type Digits a1-2b 3\nshow Digits"));
    }

    [Fact]
    public void PhoneField_FormatsDigits_DropsOthers()
    {
        // The typed digits are 1234567890123. The first ten fill (123) 456-7890, and the extra
        // digits, the letters and the dash are dropped.
        Assert.Contains("field \"(123) 456-7890\"", new Session().Run("type Phone 12a3 456-78x90123\nshow Phone"));
    }

    [Fact]
    public void LineGraphic_MeshIsFourCornersInItsColour_FilledByTwoTriangles()
    {
        // A size of 100x30 gives the local corners 0,0, 0,30, 100,30 and 100,0. The faces 0,1,2
        // and 2,3,0 split that rectangle along its diagonal from 0,0 to 100,30.
        Assert.Contains("LineGraphic at 960,35 size 100x30 colour 0,0.5,1,1 mesh 0,0:0,0.5,1,1 0,30:0,0.5,1,1 100,30:0,0.5,1,1 100,0:0,0.5,1,1 face 0,1,2 face 2,3,0",
            new Session().Run("show LineGraphic"));
    }
}
