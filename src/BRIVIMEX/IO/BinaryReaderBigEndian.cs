/*
 * Reads numbers from a stream as big-endian. Each override takes the type's fixed byte count,
 * reverses it and decodes it with BitConverter, which works in the host's byte order, so the
 * reversal maps big-endian input onto little-endian hosts.
 */
using System.IO;

namespace BRIVIMEX.IO
{
	/// <summary>
	/// Big Endian binary reader by reversing the byte array between transfering it to its nominal data type.
	/// </summary>
	public class BinaryReaderBigEndian : BinaryReader
	{
		public BinaryReaderBigEndian (System.IO.Stream stream) : base (stream)
		{
		}
		
		/// <summary>
		/// Reads a 16-byte block written by BinaryWriterBigEndian.Write(decimal), which packs
		/// decimal.GetBits into little-endian ints and then reverses the whole block.
		/// </summary>
		public override decimal ReadDecimal ()
		{
			byte[] bytes = ReadBytes (16);
			
			// Reversing the whole block restores the writer's layout, so the int at offset i*4 is
			// GetBits element i. That is the lo, mid, hi, flags order the decimal(int[])
			// constructor expects.
			System.Array.Reverse (bytes);
			int num = 4;
			int[] nums = new int[num];
			for (int i = 0; i < num; i++) {
				nums [i] = System.BitConverter.ToInt32 (bytes, i * 4);
			}
			
			return new decimal (nums);
		}
		
		public override double ReadDouble ()
		{
			byte[] bytes = ReadBytes (8);
			System.Array.Reverse (bytes);
			
			return System.BitConverter.ToDouble (bytes, 0);
		}
		
		public override float ReadSingle ()
		{
			byte[] bytes = ReadBytes (4);
			System.Array.Reverse (bytes);
			
			return System.BitConverter.ToSingle (bytes, 0);
		}
		
		public override short ReadInt16 ()
		{
			byte[] bytes = ReadBytes (2);
			System.Array.Reverse (bytes);
			
			return System.BitConverter.ToInt16 (bytes, 0);
		}
		
		public override ushort ReadUInt16 ()
		{
			byte[] bytes = ReadBytes (2);
			System.Array.Reverse (bytes);
			
			return System.BitConverter.ToUInt16 (bytes, 0);
		}
		
		public override int ReadInt32 ()
		{
			byte[] bytes = ReadBytes (4);
			System.Array.Reverse (bytes);
			
			return System.BitConverter.ToInt32 (bytes, 0);
		}
		
		public override uint ReadUInt32 ()
		{
			byte[] bytes = ReadBytes (4);
			System.Array.Reverse (bytes);
			
			return System.BitConverter.ToUInt32 (bytes, 0);
		}
		
		public override long ReadInt64 ()
		{
			byte[] bytes = ReadBytes (8);
			System.Array.Reverse (bytes);
			
			return System.BitConverter.ToInt64 (bytes, 0);
		}
		
		public override ulong ReadUInt64 ()
		{
			byte[] bytes = ReadBytes (8);
			System.Array.Reverse (bytes);
			
			return System.BitConverter.ToUInt64 (bytes, 0);
		}
		
	}
}
