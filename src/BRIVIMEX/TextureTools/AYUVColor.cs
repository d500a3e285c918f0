using System;

namespace BRIVIMEX.TextureTools
{
	/// <summary>
	/// AYUV color is combination of A,Y,U,V is packed by UInt structure.
	/// Since UInt is unsigend type, the bit-wise operator can be used.
	/// </summary>
	public struct AYUVColor
	{
		/// <summary>
		/// Same bit layout as UIntARGBColor with Y, U, V in place of R, G, B: A in 24–31, Y in
		/// 16–23, U in 8–15, V in 0–7.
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
		public uint Y {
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
		public uint U {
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
		public uint V {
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
		/// 各成分の差がしきい値以内か判定する
		/// </summary>
		/// <returns>
		/// The match.
		/// </returns>
		/// <param name='color1'>
		/// Color1.
		/// </param>
		/// <param name='color2'>
		/// Color2.
		/// </param>
		/// <param name='threshold'>
		/// Threshold.
		/// </param>
		public static bool ThresholdMatch (AYUVColor color1, AYUVColor color2, AYUVColor threshold)
		{
			// uint is unsigned value. so, use Math.Abs method.
			uint aDiff = (uint)Math.Abs ((int)(color1.A - color2.A));
			// The uint subtraction wraps, and the int cast recovers the signed difference: Y 10
			// minus 30 wraps to 4294967276, read as int -20, so the diff is 20.
			uint yDiff = (uint)Math.Abs ((int)(color1.Y - color2.Y));
			uint uDiff = (uint)Math.Abs ((int)(color1.U - color2.U));
			uint vDiff = (uint)Math.Abs ((int)(color1.V - color2.V));

			// Bounds are inclusive and per component: a diff equal to its threshold still matches,
			// and all four must pass.
			return threshold.A >= aDiff && threshold.Y >= yDiff && threshold.U >= uDiff && threshold.V >= vDiff;
			
			
		}
		
		/// <summary>
		/// 暗い色を指定する
		/// </summary>
		/// <param name="color1">Color1.</param>
		/// <param name="color2">Color2.</param>
		public static AYUVColor GetDarker (AYUVColor color1, AYUVColor color2)
		{
			// Only luma Y is compared; on a tie color2 is returned.
			return color1.Y >= color2.Y ? color2 : color1;
		}

		/// <summary>
		/// 明るい色を指定する
		/// </summary>
		/// <param name="color1">Color1.</param>
		/// <param name="color2">Color2.</param>
		public static AYUVColor GetLighter (AYUVColor color1, AYUVColor color2)
		{
			// Ties also return color2 here.
			return color1.Y <= color2.Y ? color2 : color1;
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
		
		public static bool operator == (AYUVColor c1, AYUVColor c2)
		{
			return c1.Value == c2.Value;
		}
		
		public static bool operator != (AYUVColor c1, AYUVColor c2)
		{
			return !(c1.Value == c2.Value);
		}
	}
}
