// The rules, branches and error paths that the jobs rest on.
using System.IO;
using System.Linq;
using TMPro;
using Xunit;
using static Session;

public class RuleTests
{
    [Fact]
    public void NewProject_CreatesNothing_ForExistingNameOrNonNumbers()
    {
        var s = new Session();
        s.Run(Create);
        // Project a has a non-number backup count and b a backup period of 1.5; the run ends on
        // the new-project screen and then loads demo.
        string output = s.Run(Create + "type ProjectName a\ntype BackupCount x\nclick Create\n" +
            "type ProjectName b\ntype BackupCount 3\ntype BackupPeriod 1.5\nclick Create\nshow NewProject\n" + Load);
        // Only demo may exist afterwards: neither a nor b gets a folder.
        Assert.Equal(new[] { "demo" }, Directory.GetDirectories(s.Projects()).Select(Path.GetFileName));
        // One backup file shows that the repeated Create of demo wrote nothing more.
        Assert.Single(Directory.GetFiles(s.Projects("demo/backups")));
        Assert.Contains("NewProject at", output);
        Assert.Contains("Discord presence: Creating demo", output);
    }

    [Fact]
    public void Load_SavesByItselfEveryBackupPeriod()
    {
        var s = new Session();
        // With a one-second period and room for five backups, 1.5 seconds after creating should
        // leave two files, and loading then waiting 3.5 more seconds should reach five.
        s.Run(Create.Replace("BackupCount 3", "BackupCount 5").Replace("BackupPeriod 60", "BackupPeriod 1") + "wait 1500");
        Assert.Equal(2, Directory.GetFiles(s.Projects("demo/backups")).Length);
        s.Run(Load + "wait 3500");
        Assert.Equal(5, Directory.GetFiles(s.Projects("demo/backups")).Length);
    }

    [Fact]
    public void EditBlock_NonNumberInNumericField_LeavesValue_OtherFieldsStillWritten_DecimalsKept()
    {
        var s = new Session();
        // Time gets a non-number, CamY a lone minus and Walk2FromZ nothing, while the other fields
        // take decimals, text or a toggle.
        string output = s.Run(Create + "mouse 200 900\nkey LeftControl+A\nmouse 344 850\nclick\nclick\ntype Time abc\ntype CamX 2.5\ntype CamY -\ntoggle Smooth\n" +
            "type Anim1Flag x\ntype Anim2Lib ped\ntype Walk1FromX 1.5\ntype Walk2FromZ\ntype Walk2Style 6\ntype Desc ok\nkey LeftControl+S");
        Assert.DoesNotContain("Exception", output);
        var block = s.Block(1)["dialogBlockSerialized"];
        // Time keeps 3000 and CamY stays 0, yet CamX 2.5 and the toggled Smooth are still written
        // beside the description.
        Assert.Equal("ok|3000|2.5|0|True", string.Join("|", block["desc"], block["time"], block["cameraOptions"]["tocoords"]["x"], block["cameraOptions"]["tocoords"]["y"], block["cameraOptions"]["smooth"]));
        Assert.Equal("0|ped", string.Join("|", block["characetrs_animation"]["characters"][0]["flag"], block["characetrs_animation"]["characters"][1]["anim_lib"]));
        var walks = block["characetrs_gotocoords"]["characters"];
        Assert.Equal("1.5|0|6", string.Join("|", walks[0]["From"]["x"], walks[1]["From"]["z"], walks[1]["WalkingStyle"]));
    }

    [Fact]
    public void Editor_EscapeClosesEditorAndPicker_PickerHidesASecondAfterPointerLeaves()
    {
        // Leaving for 500 ms and then coming back cancels the hide, so the picker still shows
        // after 800 ms; leaving again for 1300 ms hides it before EditPanel is shown.
        string output = new Session().Run(Create + "mouse 200 900\nkey LeftControl+A\nmouse 344 850\nclick\nclick\nexit Picker\nwait 500\nenter Picker\nwait 800\nshow Picker\n" +
            "exit Picker\nwait 1300\nshow EditPanel\nclick Colour\nkey Escape\nshow Editor\nclick\nclick\nshow EditPanel");
        Assert.True(output.IndexOf("Picker at") < output.IndexOf("EditPanel at"));
        Assert.Equal(1, Count(output, "Picker at"));
        Assert.DoesNotContain("  EditPanel at", output);
        // EditPanel shows once before Escape and once after the two clicks reopen the editor.
        Assert.Equal(2, Count(output, "EditPanel at"));
    }

    /// <summary>
    /// Where a digit goes depends on the text length: after three digits a closing bracket and
    /// space follow, after six a dash, and a fourteen-character text stays as it is.
    /// </summary>
    [Theory]
    [InlineData("", '1', "(1")]
    [InlineData("(12", '3', "(123) ")]
    [InlineData("(123", '4', "(123) 4")]
    [InlineData("(123)", '4', "(123) 4")]
    [InlineData("(123) 45", '6', "(123) 456-")]
    [InlineData("(123) 456", '7', "(123) 456-7")]
    [InlineData("(123) 456-789", '0', "(123) 456-7890")]
    [InlineData("(123) 456-7890", '1', "(123) 456-7890")]
    public void PhoneValidator_PlacesEachDigitByTextLength(string text, char digit, string expected)
    {
        int pos = 0;
        Assert.Equal(digit, new TMP_PhoneNumberValidator().Validate(ref text, ref pos, digit));
        Assert.Equal(expected, text);
    }

    [Fact]
    public void PhoneValidator_RejectsNonDigits()
    {
        string text = "(12";
        int pos = 3;
        // A non-digit returns the zero char and leaves the text unchanged.
        Assert.Equal(0, new TMP_PhoneNumberValidator().Validate(ref text, ref pos, '-'));
        Assert.Equal("(12", text);
    }
}
