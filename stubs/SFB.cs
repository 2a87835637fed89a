// Stand-in for the standalone file browser package: the scripts name its namespace in usings only.
namespace SFB
{
    public class StandaloneFileBrowser { }
}
