/*
 * Big-endian converter: CopyBytesImpl writes the lowest byte at the last position and moves
 * backwards, while FromBytes shifts each byte in from the left.
 */
namespace MiscUtil.Conversion
{
    public sealed class BigEndianBitConverter : EndianBitConverter
    {
        public sealed override bool IsLittleEndian() { return false; }
        public sealed override Endianness Endianness { get { return Endianness.BigEndian; } }
        protected override void CopyBytesImpl(long value, int bytes, byte[] buffer, int index)
        {
            int endOffset = index + bytes - 1;
            for (int i = 0; i < bytes; i++)
            {
                buffer[endOffset - i] = unchecked((byte)(value & 0xff));
                value >>= 8;
            }
        }

        protected override long FromBytes(byte[] buffer, int startIndex, int bytesToConvert)
        {
            long ret = 0;
            
            for (int i = 0; i < bytesToConvert; i++)
            {
                // E.g. bytes 0x12, 0x34 give (0x12 << 8) | 0x34 = 0x1234. There is no sign
                // extension, so fewer than eight bytes always yield a non-negative value.
                ret = unchecked((ret << 8) | buffer[startIndex + i]);
            }
            return ret;
        }
    }
}
