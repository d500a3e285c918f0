using System;

namespace BRIVIMEX.TextureTools
{
	/// <summary>
	/// UIntARGB color is combination of A,R,G,B is packed by UInt structure.
	/// Since UInt is unsigend type, the bit-wise operator can be used.
	/// </summary>
	public struct UIntARGBColor
	{
		/// <summary>
		/// Packs A in bits 24–31, R in 16–23, G in 8–15, B in 0–7; e.g. 0x80FF4000 is A 128, R 255,
		/// G 64, B 0.
		/// </summary>
		public uint Value;
		
		/// <summary>
		/// 0x000000ff ~ 0xff000000
		/// </summary>
		/// <value>
		/// uint value
		/// </value>
		public uint A {
			get {
				//右にシフトしてマスクをかける
				return (Value >> 24) & 0xff;

			}
			// Values above 255 wrap rather than clamp: 256 stores 0 and 0x1FF stores 255.
			set {
				//下位8ビットだけ残す
				value &= 0xff;
				//最上位バイトをクリア
				Value &= 0x00ffffff;
				//所定のバイトに値をセット
				Value |= value << 24;
			}

		}
		
		/// <summary>
		/// 0x0000ff ~ 0x00ff0000
		/// </summary>
		/// <value>
		/// uint value
		/// </value>
		public uint R {
			get {
				//右にシフトしてマスクをかける
				return (Value >> 16) & 0xff;
				
			}
			set {
				// 不要な分をクリアする
				value &= 0xff;
				//0x00ff0000のデータをクリア
				Value &= 0xff00ffff;
				//データの挿入
				Value |= value << 16;
			}

			
		}
		
		/// <summary>
		/// 0x00000ff ~ 0x0000ff00
		/// </summary>
		/// <value>
		/// uint value
		/// </value>
		public uint G {
			get {
				//右にシフトしてマスクをかける
				return (Value >> 8) & 0xff;

			}
			set {
				value &= 0xff;
				
				Value &= 0xffff00ff;
				Value |= value << 8;
			}
			
		}

		/// <summary>
		/// 0x000000ff ~ 0x000000ff
		/// </summary>
		/// <value>
		/// uint value
		/// </value>
		public uint B {
			get {
				return Value & 0xff;
				
			}
			set {
				value &= 0xff;
				//0x000000ffの部分をクリアする
				Value &= 0xffffff00;
				//新しいデータを挿入する
				Value |= value;
			}
			
		}
		
		/// <summary>
		/// 二色の平均を返す
		/// </summary>
		/// <returns>
		/// The lerp.
		/// </returns>
		/// <param name='other'>
		/// Other.
		/// </param>
		public UIntARGBColor Lerp (UIntARGBColor other)
		{
			// Each half truncates: 255 and 0 average to 127. Sums stay small since every component
			// is at most 255.
			return new UIntARGBColor{ A = (this.A + other.A) / 2, 
				R = (this.R + other.R) / 2,
				G = (this.G + other.G) / 2,
				B = (this.B + other.B) / 2 };
		}
		
		/// <summary>
		/// 暗い色を指定する
		/// </summary>
		/// <param name="color1">Color1.</param>
		/// <param name="color2">Color2.</param>
		public static UIntARGBColor GetDarker (UIntARGBColor color1, UIntARGBColor color2)
		{
			// Brightness is the plain R + G + B sum, 0–765, ignoring alpha; on a tie color2 is
			// returned.
			uint color1Ind = color1.R + color1.G + color1.B;
			uint color2Ind = color2.R + color2.G + color2.B;
			return color1Ind >= color2Ind ? color2 : color1;
		}
		
		/// <summary>
		/// 明るい色を指定する
		/// </summary>
		/// <param name="color1">Color1.</param>
		/// <param name="color2">Color2.</param>
		public static UIntARGBColor GetLighter (UIntARGBColor color1, UIntARGBColor color2)
		{
			// On a tie color2 is returned here too.
			uint color1Ind = color1.R + color1.G + color1.B;
			uint color2Ind = color2.R + color2.G + color2.B;
			return color1Ind <= color2Ind ? color2 : color1;
		}
		
		public override bool Equals (object obj)
		{
			// ValueType.Equals compares the single Value field, so it agrees with ==.
			return base.Equals (obj);
		}
		
		public override int GetHashCode ()
		{
			return base.GetHashCode ();
		}
		
		/// <summary>
		/// 文字表現を返す
		/// </summary>
		/// <returns>
		/// The string.
		/// </returns>
		public override string ToString ()
		{
			return string.Format ("[UIntARGBColor: A{0}. R{1}, G{2}, B{3}]", this.A, this.R, this.G, this.B);
		}
		
		public static bool operator == (UIntARGBColor c1, UIntARGBColor c2)
		{
			return c1.Value == c2.Value;
		}
		
		public static bool operator != (UIntARGBColor c1, UIntARGBColor c2)
		{
			return !(c1.Value == c2.Value);
		}
	}
}
