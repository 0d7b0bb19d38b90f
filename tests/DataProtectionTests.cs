using System.Security.Cryptography;

namespace DALVERA.Common.Utilities.Tests;

public class DataProtectionTests
{
    private static readonly byte[] Secret = { 1, 2, 3, 4, 5 };

    [Fact]
    public void ProtectedDataUnprotectsToTheSameBytes()
    {
        IDataProtection protection = new DataProtection();
        byte[] protectedData = protection.Protect(Secret);

        // Protected output must differ from the input bytes.
        Assert.NotEqual(Secret, protectedData);
        Assert.Equal(Secret, protection.Unprotect(protectedData));
        // The same entropy must be given when protecting and when unprotecting.
        IDataProtection withEntropy = new DataProtection(new byte[] { 9, 8, 7 });
        Assert.Equal(Secret, withEntropy.Unprotect(withEntropy.Protect(Secret)));
    }

    [Fact]
    public void OtherEntropyOrAlteredDataIsRefused()
    {
        byte[] protectedData = new DataProtection(DataProtectionScope.CurrentUser, new byte[] { 9, 8, 7 }).Protect(Secret);

        // Entropy differing in one byte is enough to make the data refused.
        Assert.Throws<CryptographicException>(() => new DataProtection(new byte[] { 9, 8, 6 }).Unprotect(protectedData));
        // Flipping one bit of the last byte makes the data refused, even with the right entropy.
        protectedData[^1] ^= 0x01;
        Assert.Throws<CryptographicException>(() => new DataProtection(new byte[] { 9, 8, 7 }).Unprotect(protectedData));
    }
}
