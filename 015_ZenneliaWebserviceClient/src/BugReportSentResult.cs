/*
 * Lists the possible outcomes of sending a bug report.
 */
using System.Windows.Forms;
using System.Net.NetworkInformation;

namespace Zennelia.Webservice.Client
{
  public enum BugReportSentResult { Nothing, Successful, ServerNotReachable, WebserviceError, WrongUsage }
}
