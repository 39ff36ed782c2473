namespace Welvalia.Identity.Contracts
{
    /// <summary>
    /// Liuip grammar constants.
    /// </summary>
    public static class LiuipConstants
    {
        /// <summary>
        /// The object ref my identifier serial number prefix
        /// </summary>
        public const string ObjectRefMyIdSerialNumberPrefix = "Object.Ref:MyId:Welvalia:LIS:CertificateSerialNo:";

        /// <summary>
        /// The object ref my identifier unique identifier prefix
        /// </summary>
        public const string ObjectRefMyIdUniqueIdPrefix = "Object.Ref:MyId:Welvalia:LIS:UniqueId:";
    }
}
