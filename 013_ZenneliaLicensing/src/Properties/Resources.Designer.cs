using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

namespace Zennelia.Licensing.Properties {
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [DebuggerNonUserCode]
    public class Resources {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources() {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager {
            get {
                if (resourceMan == null) resourceMan = new ResourceManager("Zennelia.Licensing.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string AuthenticationRequired => ResourceManager.GetString("AuthenticationRequired", resourceCulture);

        public static string BaseLicencesCount => ResourceManager.GetString("BaseLicencesCount", resourceCulture);

        public static string BaseLicencesReserved => ResourceManager.GetString("BaseLicencesReserved", resourceCulture);

        public static string Blocked => ResourceManager.GetString("Blocked", resourceCulture);

        public static string Cancel => ResourceManager.GetString("Cancel", resourceCulture);

        public static string CheckingLicence => ResourceManager.GetString("CheckingLicence", resourceCulture);

        public static string CheckProxy => ResourceManager.GetString("CheckProxy", resourceCulture);

        public static string Date => ResourceManager.GetString("Date", resourceCulture);

        public static string Days => ResourceManager.GetString("Days", resourceCulture);

        public static string DemoExpired => ResourceManager.GetString("DemoExpired", resourceCulture);

        public static string Details => ResourceManager.GetString("Details", resourceCulture);

        public static string DongleInserted => ResourceManager.GetString("DongleInserted", resourceCulture);

        public static string DongleLicenceCheck => ResourceManager.GetString("DongleLicenceCheck", resourceCulture);

        public static string DongleRemoved => ResourceManager.GetString("DongleRemoved", resourceCulture);

        public static string DongleRemovedResultText => ResourceManager.GetString("DongleRemovedResultText", resourceCulture);

        public static string ForFCC => ResourceManager.GetString("ForFCC", resourceCulture);

        public static byte[] Zennelia => (byte[])ResourceManager.GetObject("Zennelia", resourceCulture);

        public static string GrantedTemporarilyByActivationDate => ResourceManager.GetString("GrantedTemporarilyByActivationDate", resourceCulture);

        public static string GrantedTemporarilyByActivationDateTooltip => ResourceManager.GetString("GrantedTemporarilyByActivationDateTooltip", resourceCulture);

        public static string GrantedTemporarilyByUnlockDate => ResourceManager.GetString("GrantedTemporarilyByUnlockDate", resourceCulture);

        public static string GrantedTemporarilyByUnlockDateTooltip => ResourceManager.GetString("GrantedTemporarilyByUnlockDateTooltip", resourceCulture);

        public static string Hours => ResourceManager.GetString("Hours", resourceCulture);

        public static string LicenceBlocked => ResourceManager.GetString("LicenceBlocked", resourceCulture);

        public static string LicenceCheck => ResourceManager.GetString("LicenceCheck", resourceCulture);

        public static string LicenceCheckFailed => ResourceManager.GetString("LicenceCheckFailed", resourceCulture);

        public static string LicenceDongleNotAvailable => ResourceManager.GetString("LicenceDongleNotAvailable", resourceCulture);

        public static string LicenceDongleNotAvailableDeviceFound => ResourceManager.GetString("LicenceDongleNotAvailableDeviceFound", resourceCulture);

        public static string LicenceDongleNotAvailableDeviceFoundFcc => ResourceManager.GetString("LicenceDongleNotAvailableDeviceFoundFcc", resourceCulture);

        public static string LicenceDongleNotAvailableDeviceFoundTooltip => ResourceManager.GetString("LicenceDongleNotAvailableDeviceFoundTooltip", resourceCulture);

        public static string LicenceDongleNotAvailableDeviceFoundTooltipFcc => ResourceManager.GetString("LicenceDongleNotAvailableDeviceFoundTooltipFcc", resourceCulture);

        public static string LicenceDongleNotAvailableTooltip => ResourceManager.GetString("LicenceDongleNotAvailableTooltip", resourceCulture);

        public static string LicenceInfo => ResourceManager.GetString("LicenceInfo", resourceCulture);

        public static string LicenceInfoDetails => ResourceManager.GetString("LicenceInfoDetails", resourceCulture);

        public static string LicenceManagmentSearch => ResourceManager.GetString("LicenceManagmentSearch", resourceCulture);

        public static string LicenceNotAvailable => ResourceManager.GetString("LicenceNotAvailable", resourceCulture);

        public static string LicenceNotAvailableSingle => ResourceManager.GetString("LicenceNotAvailableSingle", resourceCulture);

        public static string LicenceNotAvailableSingleFcc => ResourceManager.GetString("LicenceNotAvailableSingleFcc", resourceCulture);

        public static string LicenceNotAvailableSingleTooltip => ResourceManager.GetString("LicenceNotAvailableSingleTooltip", resourceCulture);

        public static string LicenceNotAvailableSingleTooltipFcc => ResourceManager.GetString("LicenceNotAvailableSingleTooltipFcc", resourceCulture);

        public static string LicenceNotAvailableWeb => ResourceManager.GetString("LicenceNotAvailableWeb", resourceCulture);

        public static string LicenceNotAvailableWebTooltip => ResourceManager.GetString("LicenceNotAvailableWebTooltip", resourceCulture);

        public static string LicencesCount => ResourceManager.GetString("LicencesCount", resourceCulture);

        public static string LicencesReserved => ResourceManager.GetString("LicencesReserved", resourceCulture);

        public static string LicencesReservedWeb => ResourceManager.GetString("LicencesReservedWeb", resourceCulture);

        public static string LocalNetworkServerNotavailable => ResourceManager.GetString("LocalNetworkServerNotavailable", resourceCulture);

        public static string LocalNetworkTemprorailyAvailableTooltip => ResourceManager.GetString("LocalNetworkTemprorailyAvailableTooltip", resourceCulture);

        public static string Minutes => ResourceManager.GetString("Minutes", resourceCulture);

        public static string MyWorkplace => ResourceManager.GetString("MyWorkplace", resourceCulture);

        public static string NoBaseLicencesLeft => ResourceManager.GetString("NoBaseLicencesLeft", resourceCulture);

        public static string NoLicenceAvailable => ResourceManager.GetString("NoLicenceAvailable", resourceCulture);

        public static string NoLicenceFound => ResourceManager.GetString("NoLicenceFound", resourceCulture);

        public static string Program => ResourceManager.GetString("Program", resourceCulture);

        public static string ProxyNotSet => ResourceManager.GetString("ProxyNotSet", resourceCulture);

        public static string ProxyNotSetNoSystem => ResourceManager.GetString("ProxyNotSetNoSystem", resourceCulture);

        public static string ReleaseInfo => ResourceManager.GetString("ReleaseInfo", resourceCulture);

        public static string ReleaseWarning => ResourceManager.GetString("ReleaseWarning", resourceCulture);

        public static string Remaining => ResourceManager.GetString("Remaining", resourceCulture);

        public static string ReservedBaseLicences => ResourceManager.GetString("ReservedBaseLicences", resourceCulture);

        public static string ReservedDongleAndSingleLicences => ResourceManager.GetString("ReservedDongleAndSingleLicences", resourceCulture);

        public static string ReservedLicences => ResourceManager.GetString("ReservedLicences", resourceCulture);

        public static string SingleLicenceCheck => ResourceManager.GetString("SingleLicenceCheck", resourceCulture);

        public static string StartDemoFeature => ResourceManager.GetString("StartDemoFeature", resourceCulture);

        public static string State => ResourceManager.GetString("State", resourceCulture);

        public static string Unknown => ResourceManager.GetString("Unknown", resourceCulture);

        public static string WebLicenceCheck => ResourceManager.GetString("WebLicenceCheck", resourceCulture);

        public static string WebLicenceServerError => ResourceManager.GetString("WebLicenceServerError", resourceCulture);

        public static string WebLicenceTemprorailyAvailable => ResourceManager.GetString("WebLicenceTemprorailyAvailable", resourceCulture);

        public static string WebLicenceTemprorailyAvailableTooltip => ResourceManager.GetString("WebLicenceTemprorailyAvailableTooltip", resourceCulture);

        public static string Workplace => ResourceManager.GetString("Workplace", resourceCulture);

        public static string WorkplaceCountExceeded => ResourceManager.GetString("WorkplaceCountExceeded", resourceCulture);
    }
}
