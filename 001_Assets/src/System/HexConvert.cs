/*
 * Converts between byte arrays and hexadecimal text. ToHex writes two lowercase digits per byte,
 * high nibble first, and ToBuffer reads the pairs back in either case.
 */
namespace System
{
    public static class HexConvert
    {
        private const string HexDigits = "0123456789abcdef";

        public static string ToHex(byte[] buffer)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");
            return ToHex(buffer, 0, buffer.Length);
        }

        public static string ToHex(byte[] buffer, int offset, int count)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");
            if (offset < 0 || offset > buffer.Length) throw new ArgumentOutOfRangeException("offset");
            // Comparing count with the space left after offset avoids computing offset + count,
            // which could overflow. An offset equal to the length is allowed with a count of 0.
            if (count < 0 || count > buffer.Length - offset) throw new ArgumentOutOfRangeException("count");

            var hex = new char[count * 2];
            for (var i = 0; i < count; i++)
            {
                var value = buffer[offset + i];
                // For the byte 171 the high nibble 10 gives 'a' and the low nibble 11 gives 'b',
                // so the pair is "ab".
                hex[i * 2] = HexDigits[value >> 4];
                hex[i * 2 + 1] = HexDigits[value & 0x0F];
            }
            return new string(hex);
        }

        public static byte[] ToBuffer(string hex)
        {
            if (hex == null) throw new ArgumentNullException("hex");
            // An empty string passes and yields an empty array. Any character outside 0-9, a-f or
            // A-F makes ParseDigit throw FormatException.
            if (hex.Length % 2 != 0) throw new FormatException("A hex string must have an even number of digits.");

            var buffer = new byte[hex.Length / 2];
            for (var i = 0; i < buffer.Length; i++)
                buffer[i] = (byte)((ParseDigit(hex[i * 2]) << 4) | ParseDigit(hex[i * 2 + 1]));
            return buffer;
        }

        private static int ParseDigit(char digit)
        {
            if (digit >= '0' && digit <= '9') return digit - '0';
            if (digit >= 'a' && digit <= 'f') return digit - 'a' + 10;
            if (digit >= 'A' && digit <= 'F') return digit - 'A' + 10;
            throw new FormatException(string.Format("'{0}' is not a hex digit.", digit));
        }
    }
}
