// Stand-in for Welvalia.ComputeCode.DpfCodeGenerator, a separate library that no part of this
// code base holds. Only the member 002_ComputeCodeExtension calls: it derives a code from the
// filter id (SHA-256 of the id, first four bytes as hexadecimal); an empty or missing id has no code.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Welvalia.ComputeCode
{
    public class DpfCodeGenerator
    {
        public string ComputeCodeForDpfFilter(string filterId)
        {
            if (string.IsNullOrEmpty(filterId))
            {
                return string.Empty;
            }
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(filterId));
                return BitConverter.ToString(hash, 0, 4).Replace("-", string.Empty);
            }
        }
    }
}
