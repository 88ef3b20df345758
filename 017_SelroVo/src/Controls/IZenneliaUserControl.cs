/*
 * Contract for user controls that load their data on request and supply a title.
 */
namespace SelroVo.Controls
{
    public interface IZenneliaUserControl
    {
        void InitData();
        string GetTitle();
    }
}
