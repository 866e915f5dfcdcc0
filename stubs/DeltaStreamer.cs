// Replaces RsyncNet's DeltaStreamer, which no package here serves: the same namespace and the two
// members that the patcher calls, applying a delta format of this project's own (see README.md).
using System.Buffers.Binary;
using System.IO;

namespace RsyncNet.Delta
{
    public class DeltaStreamer
    {
        readonly int blockSize;

        public DeltaStreamer(int blockSize)
        {
            this.blockSize = blockSize;
        }

        /// <summary>
        /// Rebuilds the new file into output. The delta is read forward only, as commands of one
        /// byte and an int32 (little-endian): 'C' and a block index copies that block of the
        /// original (the last block may be short); 'L' and a length writes that many bytes of the
        /// delta as they are.
        /// </summary>
        public void Receive(Stream delta, Stream original, Stream output)
        {
            byte[] buffer = new byte[blockSize];
            byte[] number = new byte[4];
            int command;
            while ((command = delta.ReadByte()) != -1)
            {
                delta.ReadExactly(number);
                int value = BinaryPrimitives.ReadInt32LittleEndian(number);
                if (command == 'C')
                {
                    original.Seek((long)value * blockSize, SeekOrigin.Begin);
                    output.Write(buffer, 0, original.ReadAtLeast(buffer, blockSize, false));
                }
                else if (command == 'L')
                {
                    for (int left = value, n; left > 0; left -= n)
                    {
                        n = System.Math.Min(left, blockSize);
                        delta.ReadExactly(buffer, 0, n);
                        output.Write(buffer, 0, n);
                    }
                }
                else throw new InvalidDataException("Unknown delta command " + command);
            }
        }
    }
}
