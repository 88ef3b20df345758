// Stand-in for ZenneliaPatch.exe, the patch program a release may bring: SelvoTor starts it from
// the installed release folder at every start and waits for it. It appends its arguments to
// ZenneliaPatch.exe.log next to itself and exits with 0.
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
