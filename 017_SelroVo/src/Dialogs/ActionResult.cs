/*
 * Outcomes of a dialog action, separating user cancellation from download failures with and
 * without retry.
 */
namespace SelroVo.Dialogs
{
    public enum ActionResult
    {
        Okay,
        Failed,
        CanceledByUser,
        DownloadFailed,
        DownloadFailedRetry
    }
}
