/*
 * Holds the details of one certificate as plain settable properties, with the dates also stored as
 * text. COM clients read it through IMComSculiCertificate. Nothing here validates or converts the
 * values.
 */
using System.Runtime.InteropServices;
using Welvalia.MCom.MComSculi.Connection;

namespace Welvalia.MCom.MComSculi.Impl.Connection
{
    [Guid("F0488636-FC28-4511-BF31-4EF6DB38471F")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class MComSculiCertificate : IMComSculiCertificate
    {
        public string Subject { get; set; }
        public string Thumb { get; set; }
        public string TokenName { get; set; }
        public string TokenType { get; set; }
        public string TokenSerialNumber { get; set; }
        public string TokenSerializedId { get; set; }
        public string DateFrom { get; set; }
        public string DateTo { get; set; }
        public string Issuer { get; set; }
        public bool IsActiveCertificate { get; set; }

        public string PrintToString()
        {
            // base.ToString() is object's version, so the text starts with the full type name,
            // followed by each property in declaration order. Null properties appear as empty
            // text.
            return string.Format(
                    "{0}, Subject = {1}, Thumb = {2}, TokenName = {3}, TokenType = {4}, TokenSerialNumber = {5}, TokenSerializedId = {6}, DateFrom = {7}, DateTo = {8}, Issuer = {9}, IsActiveCertificate = {10}",
                    base.ToString(), Subject, Thumb, TokenName, TokenType, TokenSerialNumber, TokenSerializedId, DateFrom,
                    DateTo, Issuer, IsActiveCertificate);
        }
    }
}
