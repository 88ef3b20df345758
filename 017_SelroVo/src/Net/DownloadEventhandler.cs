/*
 * Handler type raised when a download and unpack step finishes.
 */
namespace SelroVo.Net
{
    public delegate void DownloadUnpackCompletedEventHandler(object sender, DownloadUnpackCompletedEventArgs e);
}
