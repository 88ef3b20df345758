using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Win32;
using Xunit;
using Zennelia.Webservice.Client;
using Zennelia.Webservice.Controller;

namespace Zennelia.Tests.Webservice
{
    /// <summary>
    /// Jobs of Zennelia.Webservice.Client/Controller against the web-service stand-in
    /// (stubs/webservices, http://127.0.0.1:8089/zennelia/, the client's default address).
    /// </summary>
    public class WebserviceTests
    {
        private static XElement Last(string kind)
        {
            using (var web = new WebClient { Encoding = System.Text.Encoding.UTF8 })
            {
                // Fetches the item of this kind that the service stored last, as XML.
                return XElement.Parse(web.DownloadString("http://127.0.0.1:8089/zennelia/last/" + kind));
            }
        }

        private static void PumpUntil(Func<bool> condition)
        {
            // Gives up silently after 30 s; the callers assert afterwards.
            var end = DateTime.Now.AddSeconds(30);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void BugReportDialogLoadsWithItsTexts()
        {
            using (var dialog = new BugReportDialog(new InvalidOperationException("test")))
            {
                dialog.Show();
                // the system information task ends by adjusting the boxes: no screenshot without a window
                PumpUntil(() => !dialog.Controls["_chkboxAttachScreenshot"].Enabled);

                Assert.Equal("Fehlerbericht", dialog.Text);
                Assert.Equal("Senden", dialog.Controls["_btnSend"].Text);
                Assert.False(dialog.Controls["_chkboxAttachScreenshot"].Enabled);
                Assert.False(dialog.Controls["_btnTrySave"].Visible);
                dialog.Close();
            }
        }

        [Fact]
        public void BugReportWithAttachmentAndTwoActionsArrives()
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "trace");
            var context = SynchronizationContext.Current;
            // With a plain context, posted work runs on the thread pool, so the wait below needs
            // no message pumping.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            try
            {
                var sent = new ManualResetEventSlim();
                var result = BugReportSentResult.Nothing;
                using (var report = new BugReport(7))
                {
                    report.ReportSent += (sender, args) => { result = args.Result; sent.Set(); };
                    report.AddAttachment(file, "log");
                    report.AddActionText("Schritt", "Datei geöffnet");
                    report.AddActionText("Prozessor", "x64");
                    report.SetMessage("Fehler beim Rechnen");
                    report.Send();
                    // Fails if ReportSent is not raised within 30 s.
                    Assert.True(sent.Wait(30000));
                }

                Assert.Equal(BugReportSentResult.Successful, result);
                var stored = Last("bugreport");
                Assert.Equal("7", stored.Element("ProgramKey").Value);
                // Actions arrive in the order they were added.
                Assert.Equal(new[] { "Schritt", "Prozessor" }, stored.Element("Actions").Elements().Select(a => a.Element("Title").Value));
                // The attachment travels as base64 of a zip with exactly one entry.
                var zip = Convert.FromBase64String(stored.Element("Attachment").Element("FileData").Value);
                using (var archive = new ZipArchive(new MemoryStream(zip)))
                {
                    // a name without extension takes the file's one
                    Assert.Equal("log" + Path.GetExtension(file), archive.Entries.Single().FullName);
                }
            }
            finally
            {
                // Restored even when an assert fails, so later tests keep their context.
                SynchronizationContext.SetSynchronizationContext(context);
                File.Delete(file);
            }
        }

        [Fact]
        public void FailedReportPreselectsTheTicketTool()
        {
            using (var dialog = new BugReportConfirmationDialog(BugReportSentResult.ServerNotReachable, new TicketReport(7)))
            {
                dialog.Show();
                Application.DoEvents();

                // The text ends with the send result in parentheses.
                Assert.EndsWith("(ServerNotReachable)", dialog.Controls["panel1"].Controls["txtText"].Text);
                Assert.True(((CheckBox)dialog.Controls["cBoxCallback"]).Checked);
                Assert.False(dialog.Controls["updatePanel"].Visible);
                dialog.Close();
            }
        }

        [Fact]
        public void TicketToolGetsProgramKeyAndAttachments()
        {
            using (var folders = new TestFolders())
            {
                folders.SetDirectory("InstallPath", folders.Root);
                folders.SetDirectory("current", "R-2024-1");
                // Test input: a script in the tool's place that records its arguments.
                var tool = Path.Combine(folders.Sub("R-2024-1"), "Zennelia.TicketReport.Frontend.exe");
                var record = Path.Combine(folders.Root, "args.txt");
                // A shell script under the tool's file name, so this test needs a Unix shell.
                File.WriteAllText(tool, "#!/bin/sh\necho \"$@\" > '" + record + "'\n");
                // Marked executable so that Process can start it.
                System.Diagnostics.Process.Start("chmod", "+x '" + tool + "'").WaitForExit();

                var report = new TicketReport(7);
                report.AttachFile("log", "/tmp/a.log");
                report.ShowDialog();

                var args = File.ReadAllText(record);
                // The program key comes first, then the attachments argument.
                Assert.StartsWith("7 /attachments=", args);
                Assert.Contains("/tmp/a.log", args);
            }
        }

        [Fact]
        public void ClientMessagesComeFromTheService()
        {
            // The bool selects English; the same customer gives two German messages but one
            // English one.
            var german = new ClientMessages().GetClientMessages(1234, false);
            var english = new ClientMessages().GetClientMessages(1234, true);

            Assert.Equal(new long[] { 501, 502 }, german.Select(m => m.Id));
            Assert.Equal("New release available", english.Single().Title);
        }

        [Fact]
        public void ReleaseInformationArrivesAndSemaLicenceIsRefused()
        {
            var common = new Zennelia.Webservice.Client.Common();

            common.SendReleaseInformation();

            Assert.Equal(Zennelia.Webservice.Client.Helper.CustomerData.GetCustomerNumber().ToString(), Last("customerinfo").Element("CustomerNumber").Value);
            // The licence request is refused and the customer number comes back as 0.
            Assert.False(common.MayRequestSEMALicence("4711", "80331", out var knr));
            Assert.Equal(0, knr);
        }

        [Fact]
        public void MachineIdentifierMatchesItsCustomerOnly()
        {
            var id = Zennelia.Webservice.Client.Helper.UniqueIdentifier.GetValue();
            var customer = Zennelia.Webservice.Client.Helper.CustomerData.GetCustomerNumber();

            // Four groups of five hex digits, then one to three decimal digits.
            Assert.Matches("^[0-9A-F]{5}-[0-9A-F]{5}-[0-9A-F]{5}-[0-9A-F]{5}-[0-9]{1,3}$", id);
            Assert.Equal(Zennelia.Webservice.Client.Helper.Validation.Match, Zennelia.Webservice.Client.Helper.UniqueIdentifier.ValidIdentifier(id, customer.ToString()));
            // The identifier is bound to its customer number; the next number does not match.
            Assert.Equal(Zennelia.Webservice.Client.Helper.Validation.CustomerNoMatch, Zennelia.Webservice.Client.Helper.UniqueIdentifier.ValidIdentifier(id, (customer + 1).ToString()));
        }

        [Fact]
        public void CustomerDataReadsTheDatabaseFromConnectionsXml()
        {
            const string key = @"Software\Valsatec + Beldevan GmbH\Globals\Directories";
            object userPath;
            using (var directories = Registry.CurrentUser.CreateSubKey(key))
            {
                // The user's own value wins over the machine's: clear it for the test.
                userPath = directories.GetValue("UserPath");
                // Passing false means no throw when the value is missing.
                directories.DeleteValue("UserPath", false);
            }
            using (var folders = new TestFolders())
            try
            {
                folders.SetDirectory("UserPath", folders.Root);
                // The database names its connection by GUID, and provider and server are read from
                // that connection.
                File.WriteAllText(Path.Combine(folders.Root, "Connections.xml"),
                    "<ConnectionsAndDatabases><connection><GUID>g1</GUID><provider>mariadb</provider><serverName>dbhost</serverName></connection>"
                    + "<database><dbName>ZenneliaDB</dbName><dbConnection>g1</dbConnection></database></ConnectionsAndDatabases>");

                Assert.Equal("mariadb", Zennelia.Webservice.Controller.Helper.CustomerData.GetProvider());
                Assert.Equal("dbhost", Zennelia.Webservice.Controller.Helper.CustomerData.GetServerName());
                Assert.Equal("SQL", Zennelia.Webservice.Controller.Helper.CustomerData.GetDataAdministration());
            }
            finally
            {
                // A value that did not exist before is not recreated.
                if (userPath != null)
                {
                    using (var directories = Registry.CurrentUser.CreateSubKey(key))
                    {
                        directories.SetValue("UserPath", userPath);
                    }
                }
            }
        }

        [Fact]
        public void FsoReportWithTwoAttachmentsArrives()
        {
            // GetClient returns null when the service is unreachable, and the cast then leaves
            // client null.
            var client = (Zennelia.Webservice.Controller.Clients.TicketReport)Client2Service.GetClient(ClientServiceType.TicketReport);

            client.SendFSOreport(new List<AttachmentData>
            {
                new AttachmentData { FileName = "GraphicsInfo.xml", FileData = new byte[] { 60, 47, 62 } },
                new AttachmentData { FileName = "protocol.log", FileData = new byte[] { 49 } }
            });

            // Attachment names arrive in the order they were sent.
            Assert.Equal(new[] { "GraphicsInfo.xml", "protocol.log" },
                Last("fsoreport").Element("Attachments").Elements().Select(a => a.Element("FileName").Value));
        }

        [Fact]
        public void UnreachableServiceGivesNoClient()
        {
            const string key = @"Software\Valsatec + Beldevan GmbH\Globals\Settings";
            object url;
            using (var settings = Registry.CurrentUser.CreateSubKey(key))
            {
                url = settings.GetValue("WebserviceUrl");
                // No service answers at this address.
                settings.SetValue("WebserviceUrl", "http://127.0.0.1:9/zennelia/");
            }
            try
            {
                var result = BugReportSentResult.Nothing;
                var report = new BugReport(7);
                report.ReportSent += (sender, args) => result = args.Result;
                report.Send();

                // The result is read right after Send without waiting, so ReportSent must be
                // raised before Send returns when the service is unreachable.
                Assert.Null(Client2Service.GetClient(ClientServiceType.TicketReport));
                Assert.Null(new ClientMessages().GetClientMessages(1234, false));
                Assert.Equal(BugReportSentResult.ServerNotReachable, result);
            }
            finally
            {
                using (var settings = Registry.CurrentUser.CreateSubKey(key))
                {
                    settings.SetValue("WebserviceUrl", url);
                }
            }
        }
    }
}
