/*
 * Event-argument classes that hand results and progress of release, component, DC, download, FSO,
 * licence, folder-move, patch and register operations to event handlers. Most are fixed once
 * built: constructor arguments are exposed through get-only properties. The exceptions are
 * ComponentCheckProgressEventargs.Successful and both DCCheckCompletedEventArgs statuses, which
 * are settable. DownloadUnpackCompletedEventArgs uses public readonly fields instead of
 * properties.
 */
using System;
using SelroVo.Dialogs;
using SelroVo.Installation;
namespace SelroVo
{
	public class ReleaseActivatedEventArgs : EventArgs
	{
		public bool CheckForUpdates
		{
			get;
		}
		public ReleaseActivatedEventArgs(bool checkForuppdates)
		{
			this.CheckForUpdates = checkForuppdates;
		}
	}
	public class ActionProgressEventArgs : EventArgs
	{
		public string Message
		{
			get;
		}
		public ActionProgressEventArgs(string message)
		{
			this.Message = message;
		}
	}
	public class ComponentCheckCompletedEventargs : EventArgs
	{
		public ComponentCheckCompletedEventargs(string message)
		{
			this.CompletedMessage = message;
		}
		public string CompletedMessage
		{
			get;
		}
	}
	public class ComponentCheckProgressEventargs : EventArgs
	{
		public ComponentCheckProgressEventargs(string installobject, string message)
		{
			this.ProgressMessage = message;
			this.InstallObject = installobject;
		}
		public string ProgressMessage
		{
			get;
		}
		public string InstallObject
		{
			get;
		}
		/// <summary>
		/// This is the only settable member of the class, and it is nullable. It stays null until
		/// someone assigns an outcome, which keeps "not set" apart from true and false.
		/// </summary>
		public bool? Successful
		{
			get;
			set;
		}
	}
	/// <summary>
	/// This class has no constructor. Both statuses keep their default value until a setter assigns
	/// them after creation.
	/// </summary>
	public class DCCheckCompletedEventArgs : EventArgs
	{
		public InstallationStatus FoundationInstallationStatus
		{
			get;
			set;
		}
		public InstallationStatus SoilInstallationStatus
		{
			get;
			set;
		}
	}
	public class DownloadCompletedEventArgs : EventArgs
	{
		public DownloadCompletedEventArgs(ActionResult result, string filename, string message)
		{
			this.Result = result;
			this.Filename = filename;
			this.Message = message;
		}
		public ActionResult Result
		{
			get;
		}
		public string Filename
		{
			get;
		}
		public string Message
		{
			get;
		}
	}
	public class DownloadUnpackCompletedEventArgs : EventArgs
	{
		/// <summary>
		/// These are readonly fields rather than get-only properties. They are still fixed once the
		/// constructor has run.
		/// </summary>
		public readonly string Message;
		public readonly int Status;
		public readonly string Demofolder;
		public DownloadUnpackCompletedEventArgs(string message, int status, string folder)
		{
			this.Message = message;
			this.Status = status;
			this.Demofolder = folder;
		}
	}
	public class FsoCheckCompletedEventArgs : EventArgs
	{
		public FsoCheckCompletedEventArgs(InstallationStatus fsnStatus, string message)
		{
			this.FSNStatus = fsnStatus;
			this.Message = message;
		}
		public InstallationStatus FSNStatus
		{
			get;
		}
		public string Message
		{
			get;
		}
	}
	public class LicenseCheckCompletedEventargs : EventArgs
	{
		public LicenseCheckCompletedEventargs(LicenceStatus licenseStatus)
		{
			this.LicenseStatus = licenseStatus;
		}
		public LicenceStatus LicenseStatus
		{
			get;
		}
	}
	public class MoveFolderProgressEventArgs : EventArgs
	{
		public MoveFolderProgressEventArgs(string message)
		{
			this.Message = message;
		}
		public string Message
		{
			get;
		}
	}
	public class PatchCompletedEventArgs : EventArgs
	{
		public PatchCompletedEventArgs(PatchCheckResult patchStatus, string message)
		{
			this.PatchStatus = patchStatus;
			this.Message = message;
		}
		public PatchCheckResult PatchStatus
		{
			get;
		}
		/// <summary>
		/// Converts PatchStatus with Convert.ToInt32, for consumers that need a number instead of
		/// the PatchCheckResult value.
		/// </summary>
		public int PatchStatusValue
		{
			get
			{
				return System.Convert.ToInt32(this.PatchStatus);
			}
		}
		public string Message
		{
			get;
		}
	}
	public class PatchProgressEventargs : EventArgs
	{
		public PatchProgressEventargs(int progress, int maxProgress, string message)
		{
			this.Message = message;
			this.Progress = progress;
			this.MaxProgress = maxProgress;
		}
		public int MaxProgress
		{
			get;
		}
		public int Progress
		{
			get;
		}
		public string Message
		{
			get;
		}
	}
	/// <summary>
	/// The Pre- and Post- register classes have the same shape. Only the type tells which phase an
	/// event reports.
	/// </summary>
	public class PostRegisterEventargs : EventArgs
	{
		public PostRegisterEventargs(RegisterRelease register)
		{
			this.Register = register;
		}
		public RegisterRelease Register
		{
			get;
		}
	}
	public class PreRegisterEventargs : EventArgs
	{
		public PreRegisterEventargs(RegisterRelease register)
		{
			this.Register = register;
		}
		public RegisterRelease Register
		{
			get;
		}
	}
}
