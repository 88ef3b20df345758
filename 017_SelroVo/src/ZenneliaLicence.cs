/*
 * Loads the system licence file into LicenseData on construction and writes it back through a
 * temporary encrypted file. If the file is missing, a demo licence can be created first; if the
 * file is still missing after that, the process exits. Save encrypts the licence to a file, copies
 * that file over the system licence and deletes it. A failure is reported by message box, or by a
 * log warning when silent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SelroVo.IO;
using SelroVo.Properties;
using Zennelia.Security;
namespace SelroVo
{
	public class ZenneliaLicence
	{
		public ZenneliaLicence(bool withDefaultLicense)
		{
			string text = LicenseFunctions.SystemLicenseFilename();
			if (!File.Exists(text))
			{
				if (withDefaultLicense)
				{
					LicenseFunctions.CreateAndInstallDemoLicence();
				}
				text = LicenseFunctions.SystemLicenseFilename();
				if (!File.Exists(text))
				{
					System.Windows.Forms.MessageBox.Show(Resources.SystemLicenseMissing);
					// Environment.Exit ends the whole process, so no instance is returned in this
					// case.
					Environment.Exit(0);
				}
			}
			LicenseData licenseData = new LicenseData();
			try
			{
				licenseData.ReadFromCryptedLegacy(text);
			}
			catch (Exception ex)
			{
				// A read error is only shown to the user. The LicenseData instance is kept and
				// assigned either way.
				System.Windows.Forms.MessageBox.Show(Resources.ErrorReadingSystemLicence + ": " + ex.Message);
			}
			this.CustomerLicense = licenseData;
		}
		public void Save(string filename = null, bool silent = false)
		{
			bool flag = false;
			string text = "";
			try
			{
				if (string.IsNullOrEmpty(filename))
				{
					// Without a filename, a temporary name ending in the current ticks is used.
					filename = Path.Combine(Directories.GetTempPath(), "ZenneliaLicense." + DateTime.Now.Ticks.ToString());
				}
				this.CustomerLicense.WriteToCrypted(filename, this.CustomerLicense.GetKey());
				if (!LicenseFunctions.CopyFileToSystemLicenseFile(filename))
				{
					flag = true;
				}
				// This runs only when writing succeeded. The temporary file is deleted even when
				// the copy reported failure.
				Files.DeleteFile(filename);
			}
			catch (Exception ex)
			{
				text = ex.Message;
				flag = true;
			}
			if (!flag)
			{
				return;
			}
			if (!silent)
			{
				System.Windows.Forms.MessageBox.Show(Resources.CopySystemLicenseFailed + (!string.IsNullOrEmpty(text) ? (": " + text) : ""));
				return;
			}
			Logging.Default.Warning(Resources.CopySystemLicenseFailed + (!string.IsNullOrEmpty(text) ? (": " + text) : ""));
		}
		public LicenseData CustomerLicense
		{
			get;
		}
		public int CustomerId
		{
			get
			{
				return this.CustomerLicense.ClientNumber;
			}
		}
		public string CustomerName
		{
			get
			{
				return this.CustomerLicense.ClientName;
			}
		}
		public bool CustomerService
		{
			get
			{
				return this.CustomerLicense.IsSSV;
			}
		}
		public DateTime ServiceAutoUpdateUntil
		{
			get
			{
				return this.CustomerLicense.ExpirationDateSsvUpdate;
			}
		}
		public bool IsInternal()
		{
			// The licence counts as internal when any setting's value equals "internal", ignoring
			// case. Setting keys are not checked.
			return this.CustomerLicense.Settings.Any((KeyValuePair<string, string> p) => p.Value.ToLowerInvariant() == "internal");
		}
	}
}
