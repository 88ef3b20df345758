namespace SelroVo.Controls
{
    /// <summary>
    /// The Zennelia styled button of the licensing dialogs, used under this namespace by the forms.
    /// </summary>
    public class ZenneliaButton : Zennelia.Licensing.Dialogs.ZenneliaButton
    {
    }
}
