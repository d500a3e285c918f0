using System.IO;
using System;

namespace BRIVIMEX.IO
{
	/// <summary>
	/// Big Endian binary writer by revering the byte array between the transfer from the nominal data type.
	/// </summary>	
	public class BinaryWriterBigEndian : BinaryWriter
	{
		/// <summary>
		/// Each override writes the BitConverter bytes reversed; on a little-endian host int
		/// 0x01020304 goes out as 01 02 03 04.
		/// </summary>
		public BinaryWriterBigEndian (System.IO.Stream stream) : base (stream)
		{
		}
		
		/// <summary>
		/// The decimal's four ints go out as one 16-byte block reversed, the layout
		/// BinaryReaderBigEndian.ReadDecimal reverses back.
		/// </summary>
		public override void Write (decimal value)
		{
			byte[] val = new byte[16];
			int[] bits = decimal.GetBits (value);
			for (int i = 0; i < bits.Length; i++) {
				BitConverter.GetBytes (bits [i]).CopyTo (val, i * 4);
			}
			Array.Reverse (val);
			base.Write (val);
		}
		
		public override void Write (double value)
		{
			byte[] val = BitConverter.GetBytes (value);
			Array.Reverse (val);
			// Write(byte[]) adds no length prefix, so each value takes exactly its 2, 4 or 8
			// bytes.
			base.Write (val);
		}
		
		public override void Write (float value)
		{
			byte[] val = BitConverter.GetBytes (value);
			Array.Reverse (val);
			base.Write (val);
		}
		
		public override void Write (short value)
		{
			byte[] val = BitConverter.GetBytes (value);
			Array.Reverse (val);
			base.Write (val);
		}
		
		public override void Write (ushort value)
		{
			byte[] val = BitConverter.GetBytes (value);
			Array.Reverse (val);
			base.Write (val);
		}
		
		public override void Write (int value)
		{
			byte[] val = BitConverter.GetBytes (value);
			Array.Reverse (val);
			base.Write (val);
		}
		
		public override void Write (uint value)
		{
			byte[] val = BitConverter.GetBytes (value);
			Array.Reverse (val);
			base.Write (val);
		}
		
		public override void Write (long value)
		{
			byte[] val = BitConverter.GetBytes (value);
			Array.Reverse (val);
			base.Write (val);
		}
		
		public override void Write (ulong value)
		{
			byte[] val = BitConverter.GetBytes (value);
			Array.Reverse (val);
			base.Write (val);
		}
	}
}
