/*
 * Numbered from 1, so the default value 0 matches no named member.
 */
namespace SelroVo
{
    public enum UACResult
    {
        CreateFile = 1,
        CheckExist = 2,
        DeleteFile = 3,
        Isdeleted = 4
    }
}
