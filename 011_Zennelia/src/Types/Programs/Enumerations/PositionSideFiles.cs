using System;

namespace Zennelia.Types.Programs.Enumerations
{
    /// <summary>
    /// Side files stored next to a position; each member maps to one file name
    /// (see PositionsSideFilesExtensions.GetFileName).
    /// </summary>
    [Flags]
    public enum PositionSideFiles
    {
        None = 0,
        LoadComp = 1,
        OutCtrl = 2,
        UserMat = 4,
        Remarks = 8
    }
}
