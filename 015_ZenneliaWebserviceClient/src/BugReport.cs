/*
 * Collects a bug report (program key, message text, titled action texts and files) and uploads it
 * through a web service client in the background. Send zips the added files into one attachment
 * and uploads everything on a task. A continuation on the caller's synchronization context then
 * raises ReportSent with the outcome. Dispose sets a flag that the task checks after zipping, so a
 * report disposed during a send is not uploaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zennelia.Webservice.Controller;
using Zennelia.Webservice.Controller.Clients;
using Zennelia.Webservice.Controller.Helper;

namespace Zennelia.Webservice.Client
{
    public class BugReport : IDisposable
    {
        /// <summary>
        /// Zip built by ZipAttachments and passed to SendBugReport. It is null when no zip was
        /// produced.
        /// </summary>
        private AttachmentData _attachment;

        /// <summary>
        /// Maps the file name used inside the zip to its path on disk. Keys are unique, so the
        /// first path added under a name wins.
        /// </summary>
        private readonly Dictionary<string, string> _attachments = new Dictionary<string, string>();

        private readonly List<BugReportActionData> _bugReportActions = new List<BugReportActionData>();

        private readonly Controller.Clients.BugReport _client;

        private bool _disposed;

        /// <summary>
        /// Read by the background send task to skip the upload once disposal has begun. _disposed
        /// only keeps Dispose from running twice.
        /// </summary>
        private bool _disposedStarted;

        #region delegates

        public delegate void BugReportSentEventHandler(bool successful);

        public delegate void ReportSentEventHandler(object sender, BugReportArgs args);

        #endregion

        public BugReport()
        {
            // The client may be null, in which case Send reports ServerNotReachable without
            // starting a task.
            _client = (Controller.Clients.BugReport) Client2Service.GetClient(ClientServiceType.BugReport);
        }

        public BugReport(int prgKey)
            : this()
        {
            Programkey = prgKey;
        }

        public event ReportSentEventHandler ReportSent;

        public int Programkey { get; private set; }

        public string Message { get; private set; }

        public void AddAttachment(string filePath, string fileName)
        {
            // A name without a dot takes the source file's extension, e.g. ("C:\logs\app.log",
            // "trace") gives "trace.log".
            if (fileName.Contains('.') == false)
            {
                var fileInfo = new System.IO.FileInfo(filePath);
                fileName = fileName + fileInfo.Extension;
            }

            // A duplicate name is ignored rather than replacing the earlier entry.
            if (_attachments.ContainsKey(fileName) == false)
            {
                _attachments.Add(fileName, filePath);
            }
        }

        public void SetMessage(string message)
        {
            Message = message;
        }

        public void AddActionText(string title, string message)
        {
            _bugReportActions.Add(new BugReportActionData(title, message));
        }

        public void SetMessageFromException(Exception ex)
        {
            Message = ex.ToString();
        }

        public void Send()
        {
            // Without a client, the event is raised synchronously on the calling thread.
            if (_client == null)
            {
                if (ReportSent != null)
                {
                    ReportSent(this, new BugReportArgs(BugReportSentResult.ServerNotReachable));
                }
                return;
            }

            var task = new Task<BugReportSentResult>(() =>
            {
                ZipAttachments();

                // A Dispose that ran during zipping stops the upload here, and the continuation
                // turns WrongUsage into an ObjectDisposedException.
                if (_disposedStarted)
                {
                    return BugReportSentResult.WrongUsage;
                }

                var successful = false;
                if (_client != null)
                {
                    successful = _client.SendBugReport(Programkey, Message, _attachment, _bugReportActions);
                }

                if (!successful)
                {
                    return BugReportSentResult.WebserviceError;
                }

                return BugReportSentResult.Successful;
            });

            // Scheduled on the synchronization context that is current when Send is called. Send
            // therefore needs a thread that has one, such as a UI thread, or
            // FromCurrentSynchronizationContext throws InvalidOperationException.
            task.ContinueWith(result =>
            {
                if (result.Result == BugReportSentResult.WrongUsage)
                {
                    throw new ObjectDisposedException(DisposedErrorMessage);
                }

                if (ReportSent != null)
                {
                    ReportSent(this, new BugReportArgs(result.Result));
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());

            task.Start();
        }

        private void ZipAttachments()
        {
            // With no files, _attachment keeps its current value.
            if (_attachments.Count == 0)
            {
                return;
            }

            var zippedFile = CommonHelper.CreateZip("BugreportAttachment", _attachments);
            if (zippedFile != null)
            {
                _attachment = new AttachmentData
                {
                    FilePath = zippedFile.FilePath,
                    FileName = zippedFile.FileName,
                    FileData = CommonHelper.GetFileContentFromFilePath(zippedFile.FilePath)
                };
            }
            else
            {
                // Drops a zip from an earlier Send so it is not uploaded again.
                _attachment = null;
            }
        }

        #region IDisposable

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Set first so that a send task still running sees it.
                    _disposedStarted = true;

                    _attachment = null;
                    if (_client != null)
                    {
                        _client.Dispose();
                    }
                    Programkey = 0;
                    Message = string.Empty;
                    ReportSent = null;
                }
                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region constants

        private const string DisposedErrorMessage = "Wrong usage. Did you use the using statement to create a bugreport?";

        #endregion
    }

    public class BugReportArgs : EventArgs
    {
        public BugReportArgs(BugReportSentResult result)
        {
            Result = result;
        }

        public BugReportSentResult Result { get; }
    }
}
