// Stand-in for FCC.exe, the host program of a release: SelvoTor starts it from the installed
// release folder, and the installation lets it adapt the release (/registerStart, /registerDone,
// /sendreleaseinformation). It appends its arguments to FCC.exe.log next to itself and exits
// with 0. make-release.sh gives each copy the file version of its release.
using System;
using System.IO;

static class Program
{
    static int Main(string[] args)
    {
        File.AppendAllText(typeof(Program).Assembly.Location + ".log", DateTime.Now.ToString("s") + " " + string.Join(" ", args) + Environment.NewLine);
        return 0;
    }
}
