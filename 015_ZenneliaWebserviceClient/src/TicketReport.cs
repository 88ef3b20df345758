/*
 * Gathers file attachments and, optionally, a bug report title and text. ShowDialog passes them on
 * the command line to the ticket report frontend executable found in Environment.ReleasePath. It
 * then waits for that process to exit while keeping the caller's message loop running.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Zennelia.Webservice.Client
{
    public class TicketReport
    {
        protected readonly List<ClientFile> Attachments;
        protected readonly int? PrgKey;
        /// <summary>
        /// Set only by the constructor that takes a bug report item, and decides whether that item
        /// is appended to the command line.
        /// </summary>
        private readonly bool _isBugreport;
        private KeyValuePair<string, string> _bugReportItem;

        public TicketReport()
        {
            Attachments = new List<ClientFile>();
        }

        public TicketReport(int programkey)
        {
            PrgKey = programkey;
            Attachments = new List<ClientFile>();
        }

        /// <summary>
        /// TicketReport that is within a dialog saying "You experienced a exception...please contact zennelia...". Button => jump to ticketreport
        /// </summary>
        /// <param name="programkey"></param>
        /// <param name="bugReportItem"></param>
        public TicketReport(int programkey, KeyValuePair<string, string> bugReportItem)
        {
            _isBugreport = true;
            _bugReportItem = bugReportItem;
            PrgKey = programkey;
            Attachments = new List<ClientFile>();
        }

        public void AttachFile(string displayName, string path)
        {
            Attachments.Add(new ClientFile {FileName = displayName, FilePath = path, IsPosFile = false});
        }

        public void AttachPosFile(string path)
        {
            // The null FileName formats as an empty quoted field.
            Attachments.Add(new ClientFile {FileName = null, FilePath = path, IsPosFile = true});
        }

        public void ShowDialog()
        {
            var attachments = "";
            foreach (var attachment in Attachments)
            {
                // Each attachment becomes a quoted name, a newline, a quoted path, a newline, then
                // True or False and a ¿ separator. For example, ("log", "C:\a.txt", false) gives
                // "log", newline, "C:\a.txt", newline, False¿.
                attachments +=
                    string.Format(
                        "\"{0}\"" + System.Environment.NewLine + "\"{1}\"" + System.Environment.NewLine + "{2}¿",
                        attachment.FileName,
                        attachment.FilePath,
                        attachment.IsPosFile
                        );
            }
            var path = Path.Combine(Environment.ReleasePath, "Zennelia.TicketReport.Frontend.exe");
            // A missing key is sent as 0 and the trailing ¿ is trimmed. Double quotes in the bug
            // report key and value become single quotes before both are quoted and joined by ¿.
            var commandLineArguments = (PrgKey.HasValue ? PrgKey.ToString() : "0") + " /attachments=" + attachments.TrimEnd('¿') +
                             (_isBugreport ? " \""+_bugReportItem.Key.Replace("\"", "'")+"\"¿\""+_bugReportItem.Value.Replace("\"", "'")+"\"" : "");
            var psi = new ProcessStartInfo(path, commandLineArguments);
            // A missing executable ends the call silently.
            if (!File.Exists(path))
            {
                return;
            }

            try
            {
                var p = new Process
                {
                    StartInfo = psi
                };
                p.Start();
                // Polls every 200 ms and pumps pending window messages, so the caller's UI keeps
                // repainting while this method blocks.
                while (!p.HasExited)
                {
                    p.WaitForExit(200); //wait application to exit
                    Application.DoEvents();
                }
            }
            catch (Win32Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
