using System.Security.Cryptography;

namespace DALVERA.Common.Utilities
{
    /// <summary>Provides methods to encrypt/decrypt data</summary>

    public class DataProtection : IDataProtection
    {
        /// <summary>Constructor</summary>
        public DataProtection()
        {
        }

        /// <summary>Constructor</summary>
        public DataProtection(DataProtectionScope scope)
        {
            _scope = scope;
        }

        /// <summary>Constructor</summary>
        public DataProtection(byte[] entropy)
        {
            _entropy = entropy;
        }

        /// <summary>Constructor</summary>
        public DataProtection(DataProtectionScope scope, byte[] entropy)
        {
            _scope = scope;
            _entropy = entropy;
        }

        /// <summary>Encrypts the specified data</summary>
        /// <param name="data">The data to be encrypted</param>
        /// <returns>The encrypted data</returns>
        /// <exception cref="CryptographicException">may be thrown if there is something wrong with the data or entropy</exception>
        public byte[] Protect(byte[] data)
        {
            // CurrentUser scope means only the same Windows user can decrypt the result, and the
            // same entropy must be passed to Unprotect.
            try { return ProtectedData.Protect(data, _entropy, _scope); }
            catch (CryptographicException)
            {
                // Rethrowing keeps the original stack trace; callers receive the
                // CryptographicException unchanged.
                throw;
            }
        }

        /// <summary>Decrypts the specified encrypted data</summary>
        public byte[] Unprotect(byte[] data)
        {
            try { return ProtectedData.Unprotect(data, _entropy, _scope); }
            catch (CryptographicException)
            {
                throw;
            }
        }

        #region Private member data
        private readonly DataProtectionScope _scope = DataProtectionScope.CurrentUser;
        /// <summary>
        /// The parameterless and scope-only constructors use this entropy, so data protected with
        /// them needs the same value to decrypt.
        /// </summary>
        private byte[] _entropy = {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00}; // placeholder entropy
        #endregion
    }
}
