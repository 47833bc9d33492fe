// Stand-in for launceher.exe, the player's launcher, a separate program that is not in this repository.
// BooksController.veryenle starts it after an update and then ends the web UI's process: this stand-in waits
// until that process is gone and starts the web UI again with the command host/start left in MELLATEC_WEB_START.
using System.Diagnostics;
using System.IO;
using System.Threading;

static class Program
{
    static string ParentProcess()
    {
        var stat = File.ReadAllText("/proc/self/stat");
        return stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1];
    }

    static void Main()
    {
        var parent = ParentProcess();
        while (ParentProcess() == parent)
            Thread.Sleep(200);
        Process.Start("/bin/sh", "-c \"eval $MELLATEC_WEB_START\"");
    }
}
