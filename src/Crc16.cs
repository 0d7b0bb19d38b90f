namespace DALVERA.Common.Utilities;

/// <summary>Provides functions to calculate CRC-16 checksums</summary>
public static class Crc16
{
    /// <summary>
    /// This is a plain additive 8-bit checksum, not a CRC. Example: bytes 0xFF and 0x02 sum to
    /// 0x101, which returns 0x01.
    /// </summary>
    public static byte Checksum(byte[] buffer)
    {
        ushort sum = 0;

        for(int i = 0; i < buffer.Length; ++i)
        {
            // The ushort cast wraps on overflow, which cannot change the low byte that is
            // returned.
            sum = (ushort)(sum + buffer[i]);
        }

        return (byte)(sum & 0xff);
    }

    /// <summary>
    /// Sums only the first length bytes; a length greater than buffer.Length throws.
    /// </summary>
    public static byte Checksum(byte[] buffer, int length)
    {
        ushort sum = 0;

        for(int i = 0; i < length; ++i)
        {
            sum = (ushort)(sum + buffer[i]);
        }

        return (byte)(sum & 0xff);
    }

    /// <summary>Calculates the CRC-16 CCITT of the supplied input buffer using the polynomial 0x8408 and the initial value zero</summary>
    public static ushort Crc16Ccitt(byte[] buffer)
    {
        // 0x8408 is 0x1021 bit-reversed, for the least-significant-bit-first (reflected) form. An
        // empty buffer returns 0.
        return Crc16CcittKermit(0x8408, 0x0000, buffer, buffer.Length);
    }

    /// <summary>Calculates the CRC-16 CCITT of the supplied input buffer using the Ngenuity initial polynomial and the initial value zero</summary>
    public static ushort NGenuityCrc16Ccitt(byte[] buffer)
    {
        return Crc16CcittKermit(0x8408, 0x0000, buffer, buffer.Length);
    }

    /// <summary>Calculates the CRC-16 CCITT of the supplied input buffer using the Rfid polynomial 0x1021 and the initial value 0xffff</summary>
    public static ushort RfidCrc16Ccitt(byte[] buffer)
    {
        // 0x1021 is used here in the most-significant-bit-first form with an initial value of
        // 0xFFFF.
        return Crc16Ccitt(0x1021, 0xFFFF, buffer, buffer.Length);
    }

    /// <summary>Calculates the CRC-16 CCITT of the supplied input buffer using the Remote initial polynomial and the initial value zero</summary>
    public static ushort RemoteCrc16Ccitt(byte[] buffer, int length)
    {
        return Crc16CcittKermit(0x8408, 0x0000, buffer, length);
    }

    #region Crc implementations
    /// <summary>Calculates the CRC-16 CCITT of the supplied input buffer using the supplied crc polynomial and initial value</summary>
    private static ushort Crc16Ccitt(ushort polynomial, ushort crcInitial, byte[] buffer, int length)
    {
        ushort crc = crcInitial;

        // Create lookup table
        ushort temp, a;
        // The table is rebuilt on every call, so each call costs 256×8 steps before any data is
        // processed.
        ushort[] table = new ushort[256];
        for(int i = 0; i < table.Length; ++i)
        {
            temp       = 0;
            a          = (ushort)(i << 8);
            for(int j = 0; j < 8; ++j)
            {
                if (((temp ^ a) & 0x8000) != 0)
                {
                    temp = (ushort)((temp << 1) ^ polynomial);
                }
                else
                {
                    temp <<= 1;
                }
                a <<= 1;
            }
            table[i] = temp;
        }
        
        // Calculate crc
        for(int i = 0; i < length; ++i)
        {
            // The high byte of crc is combined with the next data byte to pick a table entry,
            // which processes the MSB-first variant one byte at a time.
            crc = (ushort)((crc << 8) ^ table[((crc >> 8) ^ (0xff & buffer[i]))]);
        }
        return crc;

    }

    /// <summary>Calculates the CRC-16 CCITT of the supplied input buffer using the supplied crc polynomial and initial value</summary>
    private static ushort Crc16CcittKermit(ushort polynomial, ushort crcInitial, byte[] buffer, int length)
    {
        lock(_lock)
        {
            ushort crc = crcInitial;

            // Create lookup table
            ushort temp;
            ushort a;

            ushort[] table = new ushort[256];

            for(ushort i = 0; i < table.Length; ++i)
            {
                temp = 0;
                a = i;
                for(byte j = 0; j < 8; ++j)
                {
                    // Tests the lowest bit and shifts right, matching the reflected polynomial
                    // 0x8408.
                    if(((temp ^ a) & 1) == 1)
                    {
                        temp = (ushort)((temp >> 1) ^ polynomial);
                    }
                    else
                    {
                        temp = (ushort)(temp >> 1);
                    }
                    a = (ushort)(a >> 1);
                }
                table[i] = temp;
            }
            // Calculate crc
            for(int i = 0; i < length; ++i)
            {
                // Only the low byte of crc is combined with the data byte, as the reflected form
                // requires.
                byte b = (byte)(crc ^ buffer[i]);
                crc = (ushort)((crc >> 8) ^ table[b]);
            }

            return crc;
        }
    }
    private static readonly object _lock = new object();
    #endregion
}
