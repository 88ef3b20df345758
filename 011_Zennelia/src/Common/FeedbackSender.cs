using System;
using System.Diagnostics;
using System.IO;
using Zennelia.Common;
using Zennelia.Types.Programs.Enumerations;

namespace Zennelia.Common
{
    /// <summary>
    /// Sends feedback and handles all the conversion needed to do so.
    /// Single static instance can be used.
    /// </summary>
    public class FeedbackSender
    {
        /// <summary>
        /// Sends feedback form, fills in the program to convert, and starts the form.
        /// This function can be provided an easier to read program name, it will convert this given name to the internal program key.
        /// Use this variant when you are not confident using the int key and you only know the new name.
        /// </summary>
        public static void SendFeedback(string programShortName)
        {
            // A name that matches no program fails here instead of starting the tool with an
            // unknown key.
            var prog = ProgramList.Instance.FromName(programShortName);
            if (prog == null)
            {
                throw new OperationFailedException("Unknown program " + programShortName);
            }

            SendFeedback(prog.Key);
        }

        /// <summary>
        /// Sends feedback form, fills in the program to convert, and starts the form.
        /// This function directly provides the internal int key of the program.
        /// </summary>
        public static void SendFeedback(int programKey)
        {
            // The feedback tool is looked up next to the running release, not on the path or in
            // the working directory.
            string exePath = Path.Combine(Environment.ReleasePath, "FL.CustomerFeedback.exe");
            int pid = Process.GetCurrentProcess().Id;
            // The tool receives the caller's process id first and the program key second,
            // separated by a space.
            ProcessStartInfo processStartInfo = new ProcessStartInfo(exePath, $"{pid} {programKey}");

            // This call blocks the calling thread until the feedback tool exits; Process.Start can
            // return null, so the wait is guarded.
            using (Process process = Process.Start(processStartInfo))
            {
                if (process != null)
                {
                    process.WaitForExit();
                }
            }
        }
    }
}
