/*
 * Handler types for progress reports and for completion of moving a folder; completion carries no
 * data.
 */
namespace SelroVo.IO
{
    public delegate void MoveFolderProgressHandler(object sender, MoveFolderProgressEventArgs e);

    public delegate void MoveFolderCompletedHandler();
}
