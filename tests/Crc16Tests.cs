using System.Text;

namespace DALVERA.Common.Utilities.Tests;

public class Crc16Tests
{
    /// <summary>
    /// "123456789" is the usual check input for CRCs; each variant is pinned to its result for it.
    /// </summary>
    private static readonly byte[] CheckInput = Encoding.ASCII.GetBytes("123456789");

    [Fact]
    public void CrcsGiveTheirCheckValues()
    {
        Assert.Equal(0x2189, Crc16.Crc16Ccitt(CheckInput));
        Assert.Equal(0x2189, Crc16.NGenuityCrc16Ccitt(CheckInput));
        Assert.Equal(0x29B1, Crc16.RfidCrc16Ccitt(CheckInput));
        // Only the first 9 bytes are covered, so the trailing "abc" must not change the result.
        Assert.Equal(0x2189, Crc16.RemoteCrc16Ccitt(Encoding.ASCII.GetBytes("123456789abc"), 9));
    }

    [Fact]
    public void ChecksumKeepsTheLowByteOfTheSum()
    {
        // 0xFF + 0x02 = 0x101, and only the low byte 0x01 is kept.
        Assert.Equal(0x01, Crc16.Checksum(new byte[] { 0xFF, 0x02 }));
        Assert.Equal(0xFF, Crc16.Checksum(new byte[] { 0xFF, 0x02 }, 1));
        // A length past the end of the array throws instead of being clamped.
        Assert.Throws<IndexOutOfRangeException>(() => Crc16.Checksum(new byte[] { 0xFF }, 2));
    }
}
