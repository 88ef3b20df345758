/*
 * Outcomes of running an admin command, including the case where the admin program is missing.
 */
namespace SelroVo.Enums
{
    public enum AdminCommandResult
    {
        Successful,
        Unsuccessful,
        NotExecuted,
        AdminProgramNotFound,
        Canceled
    }
}
