// Runs the start (example/) in a folder of its own on typed input, as a user does, and reads what
// it printed and the project files it wrote.
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

class Session
{
    public const string Create = "type ProjectName demo\ntype BackupCount 3\ntype BackupPeriod 60\nclick Create\n";
    public const string Load = "click Load\nwait 300\nlongpress demo\nwait 500\n";
    // Ctrl+A blocks: A at 200,900 and B at 700,600 (top left corners), A's connector at 344,801.
    public const string TwoBlocks = "mouse 200 900\nkey LeftControl+A\nmouse 700 600\nkey LeftControl+A\n";
    public const string ConnectAB = "mouse 344 801\ndrag 844 550\nwait 300\n";

    readonly string folder = Path.Combine(Path.GetTempPath(), "program-tests", Path.GetRandomFileName());

    public Session() => Directory.CreateDirectory(folder);

    public string Run(string input)
    {
        string exe = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Example.exe");
        var start = new ProcessStartInfo("mono", "\"" + exe + "\"")
        {
            WorkingDirectory = folder, UseShellExecute = false, RedirectStandardInput = true,
            RedirectStandardOutput = true, RedirectStandardError = true, StandardOutputEncoding = new UTF8Encoding(false),
        };
        using (Process process = Process.Start(start))
        {
            process.StandardInput.Write(input + "\n");
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
            process.WaitForExit();
            return output;
        }
    }

    public string Projects(string path = "") => Path.Combine(folder, "projects", path);

    public JObject Json(string suffix = "") => JObject.Parse(File.ReadAllText(Projects("demo/demo" + suffix + ".json")));

    public JObject Block(int id) => (JObject)Json()["dialogBlocksSave"][id.ToString()];

    public static int Count(string output, string text) => output.Split(new[] { text }, 0).Length - 1;

    // The first line that shows an object of this name.
    public static string Line(string output, string name) => output.Split('\n').Select(l => l.Trim()).First(l => l.StartsWith(name + " at"));
}
