// Stand-in for Windows DPAPI (System.Security.Cryptography.ProtectedData), compiled into the library
// off Windows only. The work is handed to ASP.NET Core data protection: one key ring per scope, with the
// entropy as the protector's purpose, so other entropy or altered data is refused.
using System.Collections.Concurrent;
using Microsoft.AspNetCore.DataProtection;

namespace System.Security.Cryptography
{
    /// <summary>Whose key protects the data</summary>
    public enum DataProtectionScope
    {
        CurrentUser = 0,
        LocalMachine = 1
    }

    /// <summary>Encrypts and decrypts data with a key of the current user or of the machine</summary>
    public static class ProtectedData
    {
        public static byte[] Protect(byte[] userData, byte[]? optionalEntropy, DataProtectionScope scope)
        {
            return Protector(optionalEntropy, scope).Protect(userData);
        }

        public static byte[] Unprotect(byte[] encryptedData, byte[]? optionalEntropy, DataProtectionScope scope)
        {
            return Protector(optionalEntropy, scope).Unprotect(encryptedData);
        }

        private static IDataProtector Protector(byte[]? optionalEntropy, DataProtectionScope scope)
        {
            IDataProtectionProvider provider = s_providers.GetOrAdd(scope, s =>
            {
                Environment.SpecialFolder folder = s == DataProtectionScope.CurrentUser ? Environment.SpecialFolder.LocalApplicationData
                                                                                        : Environment.SpecialFolder.CommonApplicationData;
                DirectoryInfo keyRing = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(folder), "ProtectedData-Keys"));
                return DataProtectionProvider.Create(keyRing, builder => builder.SetApplicationName("ProtectedData"));
            });
            return provider.CreateProtector(Convert.ToBase64String(optionalEntropy ?? Array.Empty<byte>()));
        }

        private static readonly ConcurrentDictionary<DataProtectionScope, IDataProtectionProvider> s_providers = new();
    }
}
