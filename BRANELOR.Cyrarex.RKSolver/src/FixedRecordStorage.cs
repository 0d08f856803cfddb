using System;
using System.IO;

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// Provides basic functionality for a file with fixed sized records.  If a file consists of multiple sections, it can start 
    /// at any byte offset.  If records are not a multiple of 4B (FortranReal) in length, the reader and writer objects must
    /// be manipulated directly.
    /// </summary>
    public class FixedRecordStorage
    {
        /// <summary>
        /// Records are measured in 4-byte values, so every record length must be a whole number of
        /// these.
        /// </summary>
        protected const int BytesPerValue = 4;

        protected int RecordLenInBytes;

        protected long BaseOffset;

        /// <summary>
        /// Constructs a class to manage the change ability to read and write in a fixed record structure.  A starting
        /// offset can be used for efficient block writing when other data precedes it.
        /// File data are mainly 4 bytes in size.
        /// </summary>
        /// <param name="RecLen">Record length, expected to be a multiple of 4B.</param>
        /// <param name="Offset">Offset if needed, defaults to 0</param>
        public FixedRecordStorage(int RecLen, long Offset = 0)
        {
            // A length that is not a multiple of 4 is rejected here; a zero length passes this
            // check but would make the remainder step in SeekToNextRecordStart divide by zero.
            if (RecLen % BytesPerValue != 0)
            {
                throw new InvalidOperationException("Records must be 4 Bytes in length or a multiple thereof.");
            }

            this.RecordLenInBytes = RecLen;
            this.BaseOffset = Offset;
        }

        /// <summary>
        /// Move to the first byte of a specify record
        /// </summary>
        /// <param name="ar"></param>
        /// <param name="p"></param>
        protected void SeekToRecord(BinaryReader ar, long p)
        {
            // Validate arguments...
            if (ar == null)
            {
                throw new IOException();
            }

            this.SeekToRecord(ar.BaseStream, p);
        }

        /// <summary>
        /// Move to the first byte of a specify record
        /// </summary>
        /// <param name="ar"></param>
        /// <param name="p"></param>
        protected void SeekToRecord(BinaryWriter ar, long p)
        {
            // Validate arguments...
            if (ar == null)
            {
                throw new IOException();
            }

            this.SeekToRecord(ar.BaseStream, p);
        }

        /// <summary>
        /// Skip to the start of the next record
        /// </summary>
        /// <param name="ar"></param>
        /// <param name="SkipIfAtStart">If true, this method will skip a record even though it is already at the start of a record.</param>
        protected void SeekToNextRecordStart(BinaryReader ar, bool SkipIfAtStart = true)
        {
            // Validate arguments...
            if (ar == null)
            {
                throw new IOException();
            }

            this.SeekToNextRecordStart(ar.BaseStream, SkipIfAtStart);
        }

        /// <summary>
        /// Skip to the start of the next record
        /// </summary>
        /// <param name="ar"></param>
        /// <param name="SkipIfAtStart">If true, this method will skip a record even though it is already at the start of a record.</param>
        protected void SeekToNextRecordStart(BinaryWriter ar, bool SkipIfAtStart = true)
        {
            // Validate arguments...
            if (ar == null)
            {
                throw new IOException();
            }

            this.SeekToNextRecordStart(ar.BaseStream, SkipIfAtStart);
        }

        /// <summary>
        /// Record numbers are 1-based: record 1 starts at BaseOffset, so p below 1 is rejected.
        /// </summary>
        private void SeekToRecord(Stream s, long p)
        {
            // Validate arguments...
            if (p < 1 || s == null)
            {
                throw new IOException();
            }

            // With BaseOffset 100 and a 16-byte record, p = 3 gives 100 + 2 * 16 = 132.
            var offset = this.RecordOffsetToByteOffset(p - 1);
            s.Seek(offset, SeekOrigin.Begin);
        }

        private void SeekToNextRecordStart(Stream s, bool SkipIfAtStart)
        {
            // Validate arguments...
            if (s == null)
            {
                throw new IOException();
            }

            // We keep track of byte locations, not record locations, so we need to 'remainder' 
            // math to see how much additional movement to the next record start.
            var rem = (s.Position - this.BaseOffset) % this.RecordLenInBytes;
            // With rem 0 and SkipIfAtStart false the stream stays put; with rem 0 and
            // SkipIfAtStart true it moves a whole record forward.
            if ((rem > 0) | SkipIfAtStart)
            {
                // Example: 16-byte records, BaseOffset 0, position 20 gives rem 4, so the stream
                // moves 12 bytes to 32.
                s.Seek(this.RecordLenInBytes - rem, SeekOrigin.Current);
            }
        }

        protected long RecordOffsetToByteOffset(long RecordOffset)
        {
            return this.BaseOffset + (RecordOffset * this.RecordLenInBytes);
        }

        protected void ReadDB(BinaryReader ar, out int var)
        {
            var = ar.ReadInt32();
        }

        protected void ReadDB(BinaryReader ar, out byte var)
        {
            var = ar.ReadByte();
        }

        protected void ReadDB(BinaryReader ar, out float var)
        {
            var = ar.ReadSingle();
        }

        protected void ReadDB(BinaryReader ar, out char var)
        {
            // One byte becomes one char, so only single-byte text round-trips through this read.
            var = (char)ar.ReadByte();
        }

        protected void ReadDBRealAsInt32(BinaryReader ar, out int var)
        {
            float rawValue = ar.ReadSingle();
            // A value stored as a real is rounded to the nearest whole number; Math.Round uses
            // banker's rounding, so 2.5 becomes 2 and 3.5 becomes 4.
            var = (int)Math.Round(rawValue, 0);
        }

        protected void ReadDB(BinaryReader ar, out byte[] var, int varSize)
        {
            // ReadBytes can return fewer bytes than varSize at the end of the stream.
            var = ar.ReadBytes(varSize);
        }

        protected void ReadDB(BinaryReader ar, out char[] var, int varSize)
        {
            // Read as Bytes
            byte[] rawData = ar.ReadBytes(varSize);

            // Convert to char[]
            var = new char[varSize];
            // The loop assumes rawData holds a full varSize bytes; a short read at the end of the
            // stream throws IndexOutOfRangeException.
            for (int i = 0; i < varSize; i++)
            {
                var[i] = (char)rawData[i];
            }
        }

        /// <summary>
        /// Always writes exactly len bytes: longer text is cut off, shorter or null text is padded
        /// with spaces.
        /// </summary>
        protected void WriteDB(BinaryWriter ar, string var, int len)
        {
            // Assumes strings are ASCII (1 byte)
            char[] data = (var == null) ? new char[0] : var.ToCharArray();

            int dataLen = data.Length;
            for (int i = 0; i < len; i++)
            {
                if (i < dataLen)
                {
                    // The cast to byte keeps only the low 8 bits of each char.
                    ar.Write((byte)data[i]);
                }
                else
                {
                    ar.Write((byte)' ');
                }
            }
        }
    }
}
