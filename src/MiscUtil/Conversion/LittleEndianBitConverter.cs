/*
 * Little-endian specialisation of EndianBitConverter. It writes a value's low byte first and reads
 * bytes back so that the byte at the lowest index becomes the least significant.
 */
namespace MiscUtil.Conversion
{
    public sealed class LittleEndianBitConverter : EndianBitConverter
    {
        public LittleEndianBitConverter()
            : base()
        {
        }

        public sealed override bool IsLittleEndian()
        {
            return true;
        }
        public sealed override Endianness Endianness
        {
            get { return Endianness.LittleEndian; }
        }
        protected override void CopyBytesImpl(long value, int bytes, byte[] buffer, int index)
        {
            for (int i = 0; i < bytes; i++)
            {
                buffer[i + index] = unchecked((byte)(value & 0xff));
                value = value >> 8;
            }
        }
        protected override long FromBytes(byte[] buffer, int startIndex, int bytesToConvert)
        {
            long ret = 0;
            for (int i = 0; i < bytesToConvert; i++)
            {
                // Walks from the last byte to the first, shifting left each time; for bytes 0x34,
                // 0x12 from startIndex the result is 0x1234.
                ret = unchecked((ret << 8) | buffer[startIndex + bytesToConvert - 1 - i]);
            }
            return ret;
        }
    }
}
