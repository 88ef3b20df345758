namespace SelroVo.Models
{
    /// <summary>
    /// One step of an installation action list. For SetHklm the description holds
    /// "key%value name%value".
    /// </summary>
    public class InstallAction
    {
        public InstallAction(string description, ActionType actionType, bool runAsAdmin, bool enabled, int orderIndex, bool unpackToRelease)
        {
            Description = description;
            ActionType = actionType;
            RunAsAsdmin = runAsAdmin;
            Enabled = enabled;
            OrderIndex = orderIndex;
            UnpackToRelease = unpackToRelease;
        }

        public string Description { get; set; }

        public ActionType ActionType { get; set; }

        public bool RunAsAsdmin { get; set; }

        public bool Enabled { get; set; }

        /// <summary>
        /// 0 keeps the action in front; others run in ascending order, above 100 not in autoexec.
        /// </summary>
        public int OrderIndex { get; set; }

        /// <summary>
        /// Component index for PrepareComponents.
        /// </summary>
        public int SubIndex { get; set; }

        public bool UnpackToRelease { get; set; }
    }
}
