// Stand-in for the NuGet package Microsoft.AspNet.Identity.Core (not served here) for TELRANOR:
// PBKDF2 password hashes. Format: Base64 of [0x00][16-byte salt][32-byte subkey],
// subkey = PBKDF2(HMAC-SHA1, password, salt, 1000 iterations).
using System;
using System.Security.Cryptography;

namespace Microsoft.AspNet.Identity
{
    public enum PasswordVerificationResult
    {
        Failed = 0,
        Success = 1
    }

    public interface IPasswordHasher
    {
        string HashPassword(string password);
        PasswordVerificationResult VerifyHashedPassword(string hashedPassword, string providedPassword);
    }

    public class PasswordHasher : IPasswordHasher
    {
        private const int SaltSize = 16;
        private const int SubkeySize = 32;
        private const int Iterations = 1000;

        public virtual string HashPassword(string password)
        {
            if (password == null) throw new ArgumentNullException("password");
            byte[] salt;
            byte[] subkey;
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, SaltSize, Iterations))
            {
                salt = pbkdf2.Salt;
                subkey = pbkdf2.GetBytes(SubkeySize);
            }
            var output = new byte[1 + SaltSize + SubkeySize];
            Buffer.BlockCopy(salt, 0, output, 1, SaltSize);
            Buffer.BlockCopy(subkey, 0, output, 1 + SaltSize, SubkeySize);
            return Convert.ToBase64String(output);
        }

        public virtual PasswordVerificationResult VerifyHashedPassword(string hashedPassword, string providedPassword)
        {
            // A null provided password gives Failed here, where the package throws
            // ArgumentNullException. A hash that is not Base64 likewise gives Failed below instead
            // of the FormatException the package lets escape.
            if (hashedPassword == null || providedPassword == null) return PasswordVerificationResult.Failed;
            byte[] bytes;
            try { bytes = Convert.FromBase64String(hashedPassword); }
            catch (FormatException) { return PasswordVerificationResult.Failed; }
            if (bytes.Length != 1 + SaltSize + SubkeySize || bytes[0] != 0) return PasswordVerificationResult.Failed;
            var salt = new byte[SaltSize];
            Buffer.BlockCopy(bytes, 1, salt, 0, SaltSize);
            byte[] actual;
            using (var pbkdf2 = new Rfc2898DeriveBytes(providedPassword, salt, Iterations))
            {
                actual = pbkdf2.GetBytes(SubkeySize);
            }
            var diff = 0;
            for (var i = 0; i < SubkeySize; i++) diff |= actual[i] ^ bytes[1 + SaltSize + i];
            return diff == 0 ? PasswordVerificationResult.Success : PasswordVerificationResult.Failed;
        }
    }
}
