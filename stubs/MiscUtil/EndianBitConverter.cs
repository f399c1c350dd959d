// Stand-in for MiscUtil: the endian-aware bit converter base that the game's big- and little-endian converters derive from.
using System;

namespace MiscUtil.Conversion
{
    /// <summary>
    /// Byte order of a converter.
    /// </summary>
    public enum Endianness
    {
        LittleEndian,
        BigEndian
    }

    /// <summary>
    /// Converts values to and from bytes; the derived class decides the byte order by writing
    /// CopyBytesImpl and FromBytes.
    /// </summary>
    public abstract class EndianBitConverter
    {
        public abstract bool IsLittleEndian();

        public abstract Endianness Endianness { get; }

        /// <summary>
        /// Writes the low `bytes` bytes of value into buffer from index.
        /// </summary>
        protected abstract void CopyBytesImpl(long value, int bytes, byte[] buffer, int index);

        /// <summary>
        /// Reads bytesToConvert bytes from buffer at startIndex into a long.
        /// </summary>
        protected abstract long FromBytes(byte[] buffer, int startIndex, int bytesToConvert);

        public byte[] GetBytes(int value)
        {
            byte[] buffer = new byte[4];
            CopyBytesImpl(value, 4, buffer, 0);
            return buffer;
        }

        public int ToInt32(byte[] value, int startIndex)
        {
            CheckByteArgument(value, startIndex, 4);
            return unchecked((int)FromBytes(value, startIndex, 4));
        }

        private static void CheckByteArgument(byte[] value, int startIndex, int bytesRequired)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            if (startIndex < 0 || startIndex > value.Length - bytesRequired)
            {
                throw new ArgumentOutOfRangeException(nameof(startIndex));
            }
        }
    }
}
