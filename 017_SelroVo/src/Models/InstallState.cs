namespace SelroVo.Models
{
    /// <summary>
    /// Values of IComponent.InstallRequired.
    /// </summary>
    public static class InstallState
    {
        /// <summary>
        /// Plain int constants, so other numbers can still occur and match none of them.
        /// </summary>
        public const int NotRequired = 0;
        public const int Required = 1;
        public const int UpdateRequired = 2;
    }
}
