namespace DALVERA.Common.Utilities
{
    /// <summary>Encrypts and decrypts data</summary>
    public interface IDataProtection
    {
        /// <summary>Encrypts the specified data</summary>
        byte[] Protect(byte[] data);

        /// <summary>Decrypts the specified encrypted data</summary>
        byte[] Unprotect(byte[] data);
    }
}
