/*
 * Keeps installs and patches from running while programs started from the installed release folder
 * are still open. CheckAllClosed first asks each matching process to close its main window. It
 * then shows the ones still running in an OK/Cancel box: OK scans again, and Cancel logs the abort
 * and returns false. KillFsoProcesses is separate: it kills other instances of the current
 * executable, then sends the update notifier a close message.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using SelroVo.Installation;
using SelroVo.IO;
namespace SelroVo
{
	public static class CheckProcess
	{
		public static bool CheckAllClosedForPatchInstallation(Control form = null)
		{
			return CheckProcess.CheckAllClosed(Properties.Resources.CloseAllZenneliaPrograms, form, true);
		}
		public static bool CheckAllClosed(Control form = null)
		{
			return CheckProcess.CheckAllClosed(Properties.Resources.CloseAllPrograms, form, true);
		}
		private static bool CheckAllClosed(string message, Control form = null, bool sendclose = false)
		{
			string installedReleaseFolder = Directories.GetInstalledReleaseFolder();
			// With no installed release folder, nothing can be running from it, so the check
			// passes at once.
			if (string.IsNullOrEmpty(installedReleaseFolder) || !System.IO.Directory.Exists(installedReleaseFolder))
			{
				return true;
			}
			List<string> list = CheckProcess.GetOpenProcessedInReleaseFolder(sendclose);
			while (list.Count > 0)
			{
				Control owner;
				if (form != null)
				{
					owner = form;
				}
				else
				{
					// When the caller gives no form, a new topmost Form is used as the message box
					// owner.
					owner = new Form
					{
						TopMost = true
					};
				}
				if (System.Windows.Forms.MessageBox.Show(owner, message + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, list), Properties.Resources.ProcessCheck, MessageBoxButtons.OKCancel) == DialogResult.Cancel)
				{
					Logging.Default.Info("Operation canceled by user. Zennelia programs were open during execution.");
					return false;
				}
				// The rescan sends no close requests, so closing is requested only once, on the
				// first scan.
				list = CheckProcess.GetOpenProcessedInReleaseFolder(false);
			}
			return true;
		}
		private static List<string> GetOpenProcessedInReleaseFolder(bool sendclose = false)
		{
			Process[] processes = Process.GetProcesses();
			List<string> list = new List<string>();
			foreach (Process process in processes)
			{
				try
				{
					// MainModule throws for processes this process may not inspect, and the outer
					// catch skips them. A match is a case-insensitive substring test of the
					// executable path against the release folder.
					if (process.MainModule != null && process.MainModule.FileName.ToLower().Contains(Directories.GetInstalledReleaseFolder().ToLower()))
					{
						try
						{
							// A process that accepted the close request stays off the list here.
							// The rescan below lists it again if it is still running.
							if (sendclose && process.CloseMainWindow())
							{
								continue;
							}
						}
						catch
						{
						}
						if (process.MainModule != null)
						{
							list.Add(process.ProcessName + " (" + process.MainModule.FileName + ")");
						}
					}
				}
				catch
				{
				}
			}
			if (sendclose)
			{
				// CloseMainWindow only posts a request, so a fresh scan without closing reports
				// what is actually still running.
				list = CheckProcess.GetOpenProcessedInReleaseFolder(false);
			}
			return list;
		}
		public static void KillFsoProcesses()
		{
			try
			{
				Process currentProcess = Process.GetCurrentProcess();
				List<Process> list = (from c in Process.GetProcessesByName(currentProcess.ProcessName)
				where c.Id != currentProcess.Id
				select c).ToList<Process>();
				if (list.Any<Process>())
				{
					foreach (Process process in list)
					{
						process.Kill();
					}
				}
				UpdateFunctions.SendUpdateNotifierCloseMessage();
			}
			catch (Exception ex)
			{
				// Any failure, including a failed Kill, ends the loop early and skips the notifier
				// message, and it is only logged.
				Logging.Default.Error(ex);
			}
		}
	}
}
