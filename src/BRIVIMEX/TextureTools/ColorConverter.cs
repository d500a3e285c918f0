using System;
using UnityEngine;

namespace BRIVIMEX.TextureTools {
	/// <summary>
	/// Converts between packed UIntARGBColor, Unity Color, Float4Color, Double4Color and byte
	/// quads. A component byte b maps to b/256, except 255, which maps to exactly 1.0.
	/// </summary>
	public static class ColorConverter {
		
		/// <summary>
		/// Convert from UIntARGBColor to Unity Color
		/// </summary>
		/// <returns>
		/// Unity color value
		/// </returns>
		/// <param name='input'>
		/// UIntARGBColor
		/// </param>
		public static UnityEngine.Color UIntARGBColorToColor (UIntARGBColor input)
		{
			// Unity Color takes R, G, B, A in that order, although the packed value stores A in
			// the top byte.
			UnityEngine.Color c = new UnityEngine.Color (ColorByteToFloat (input.R), ColorByteToFloat (input.G), ColorByteToFloat (input.B), ColorByteToFloat (input.A));
			return c;
		}
		
		/// <summary>
		/// Convert from UIntARGBColor to Float4Color
		/// </summary>
		/// <returns>
		/// Float4Color
		/// </returns>
		/// <param name='input'>
		/// UIntARGBColor
		/// </param>
		public static Float4Color UIntARGBColorToFloat4Color (UIntARGBColor input)
		{
			Float4Color color = new Float4Color (ColorByteToFloat (input.R), ColorByteToFloat (input.G), ColorByteToFloat (input.B), ColorByteToFloat (input.A));
			return color;
		}
		
		/// <summary>
		/// Convert from UIntARGBColor to Double4Color
		/// </summary>
		/// <returns>
		/// Double4Color
		/// </returns>
		/// <param name='input'>
		/// UIntARGBColor
		/// </param>
		public static Double4Color UIntARGBColorToDouble4Color (UIntARGBColor input)
		{
			Double4Color color = new Double4Color (ColorByteToDouble (input.R), ColorByteToDouble (input.G), ColorByteToDouble (input.B), ColorByteToDouble (input.A));
			return color;
		}
		
		/// <summary>
		/// Convert from UIntARGBColor array to Unity Color array
		/// </summary>
		/// <returns>
		/// Unity color value
		/// </returns>
		/// <param name='input'>
		/// UIntARGBColor array
		/// </param>
		public static UnityEngine.Color[] UIntARGBColorArrayToColorArray (UIntARGBColor[] input)
		{
			// The result has the input's length; an empty array gives an empty array and a null
			// one throws on Length.
			UnityEngine.Color[] colors = new UnityEngine.Color[input.Length];
			for (int i = 0; i < input.Length; i++) {
				colors [i] = UIntARGBColorToColor (input [i]);
			}
			return colors;
		}
		
		/// <summary>
		/// Convert from UIntARGBColor array to Float4Color array
		/// </summary>
		/// <returns>
		/// Float4Color value
		/// </returns>
		/// <param name='input'>
		/// UIntARGBColor array
		/// </param>
		public static Float4Color[] UIntARGBColorArrayToFloat4ColorArray (UIntARGBColor[] input)
		{
			Float4Color[] colors = new Float4Color[input.Length];
			for (int i = 0; i < input.Length; i++) {
				colors [i] = UIntARGBColorToFloat4Color (input [i]);
			}
			return colors;
		}

		/// <summary>
		/// Convert from Unity Color to UIntARGBColor
		/// </summary>
		/// <returns>
		/// UIntARGBColor
		/// </returns>
		/// <param name='input'>
		/// Unity Color
		/// </param>
		public static UIntARGBColor ColorToUIntARGBColor (UnityEngine.Color input)
		{
			return new UIntARGBColor{ A = ColorFloatToUint (input.a), R = ColorFloatToUint (input.r),
										G = ColorFloatToUint (input.g), B = ColorFloatToUint (input.b) };
		}
		
		/// <summary>
		/// Convert from Float4Color to UIntARGBColor
		/// </summary>
		/// <returns>
		/// UIntARGBColor
		/// </returns>
		/// <param name='input'>
		/// Float4Color
		/// </param>
		public static UIntARGBColor Float4ColorToUIntARGBColor (Float4Color input)
		{
			return new UIntARGBColor{ A = ColorFloatToUint (input.A), R = ColorFloatToUint (input.R),
										G = ColorFloatToUint (input.G), B = ColorFloatToUint (input.B)};
		}
		
		/// <summary>
		/// Convert from Double4Color to UIntARGBColor
		/// </summary>
		/// <returns>
		/// UIntARGBColor
		/// </returns>
		/// <param name='input'>
		/// Double4Color
		/// </param>
		public static UIntARGBColor Double4ColorToUIntARGBColor (Double4Color input)
		{
			return new UIntARGBColor{ A = ColorDoubleToUint (input.A), R = ColorDoubleToUint (input.R),
										G = ColorDoubleToUint (input.G), B = ColorDoubleToUint (input.B)};
		}
		
		/// <summary>
		/// Convert from Unity Color array to UIntARGBColor array
		/// </summary>
		/// <returns>
		/// UIntARGBColor
		/// </returns>
		/// <param name='input'>
		/// Unity Color array
		/// </param>
		public static UIntARGBColor[] ColorArrayToUIntARGBColorArray (UnityEngine.Color[] input)
		{
			UIntARGBColor[] colors = new UIntARGBColor[input.Length];
			for (int i = 0; i < input.Length; i++) {
				colors [i] = ColorToUIntARGBColor (input [i]);
			}
			return colors;
		}
		
		/// <summary>
		/// Convert from Float4Color array to UIntARGBColor array
		/// </summary>
		/// <returns>
		/// UIntARGBColor
		/// </returns>
		/// <param name='input'>
		/// Float4Color array
		/// </param>
		public static UIntARGBColor[] Float4ColorArrayToUIntARGBColorArray (Float4Color[] input)
		{
			UIntARGBColor[] colors = new UIntARGBColor[input.Length];
			for (int i = 0; i < input.Length; i++) {
				colors [i] = Float4ColorToUIntARGBColor (input [i]);
			}
			return colors;
		}
		
		/// <summary>
		/// Convert color value from int to float
		/// </summary>
		/// <returns>
		/// float
		/// </returns>
		/// <param name='bytev'>
		/// Byteの値
		/// </param>
		public static float ColorByteToFloat (uint bytev)
		{
			// Examples: 0 gives 0, 128 gives 0.5, 254 gives 0.9921875, and 255 jumps to 1.0 rather
			// than 0.99609375. Values above 255 are not clamped: 300 gives 1.171875.
			return bytev == 255 ? 1.0f : (float)bytev / 256.0f;
		}
		
		/// <summary>
		/// Convert color value from int to float
		/// </summary>
		/// <returns>
		/// float
		/// </returns>
		/// <param name='bytev'>
		/// Byteの値
		/// </param>
		public static float ColorByteToFloat (byte bytev)
		{
			return bytev == 255 ? 1.0f : (float)bytev / 256.0f;
		}
		
		/// <summary>
		/// Convert color value from int to float
		/// </summary>
		/// <returns>
		/// float
		/// </returns>
		/// <param name='bytev'>
		/// Byteの値
		/// </param>
		public static float ColorByteToFloat (int bytev)
		{
			// Negative input is not clamped either; -64 gives -0.25.
			return bytev == 255 ? 1.0f : (float)bytev / 256.0f;
		}
		
		/// <summary>
		/// Convert color value from int to double
		/// </summary>
		/// <returns>
		/// double
		/// </returns>
		/// <param name='bytev'>
		/// Byteの値
		/// </param>
		public static double ColorByteToDouble (int bytev)
		{
			return bytev == 255 ? 1.0 : (double)bytev / 256.0d;
		}
		
		/// <summary>
		/// Convert color value from int to double
		/// </summary>
		/// <returns>
		/// double
		/// </returns>
		/// <param name='bytev'>
		/// Byteの値
		/// </param>
		public static double ColorByteToDouble (uint bytev)
		{
			return bytev == 255 ? 1.0 : (double)bytev / 256.0d;
		}
		
		/// <summary>
		/// Convert color value from int to double
		/// </summary>
		/// <returns>
		/// double
		/// </returns>
		/// <param name='bytev'>
		/// Byteの値
		/// </param>
		public static double ColorByteToDouble (byte bytev)
		{
			return bytev == 255 ? 1.0d : (double)bytev / 256.0d;
		}
		
		/// <summary>
		/// floatの値をUint型に変換する(色の内部値を想定)
		/// 1.0fは255(0xff)に
		/// </summary>
		/// <returns>変換された値</returns>
		/// <param name="floatv">Floatv.</param>
		public static uint ColorFloatToUint (float floatv)
		{
			// Inverse of ColorByteToFloat: floor(v × 256), with exactly 1.0 mapped to 255 instead
			// of 256. Every byte 0–255 survives the round trip because b/256 is exact in float;
			// e.g. 0.5 gives 128. Input must be in 0–1, since nothing clamps it.
			return (uint)((floatv == 1.0f) ? 255 : (uint)Math.Floor (floatv * 256.0f));
		}
		
		/// <summary>
		/// doubleの値をint型に変換する(色の内部値を想定)
		/// 1.0fは255(0xff)に
		/// </summary>
		/// <returns>変換された値</returns>
		/// <param name="doublev">Doublev.</param>
		public static uint ColorDoubleToUint (double doublev)
		{
			// The double is narrowed to float before scaling, so results match the float version
			// rather than full double precision.
			return (uint)((doublev == 1.0d) ? 255 : (uint)Math.Floor ((float)doublev * 256.0f));
		}
		
		/// <summary>
		/// floatの値をint型に変換する(色の内部値を想定)
		/// 1.0fは255(0xff)に
		/// </summary>
		/// <returns>変換された値</returns>
		/// <param name="floatv">Floatv.</param>
		public static byte ColorFloatToByte (float floatv)
		{
			// Same mapping as ColorFloatToUint but returned as a byte; keep input in 0–1 because
			// the cast does not clamp.
			return (byte)((floatv == 1.0f) ? 255 : Math.Floor (floatv * 256.0f));
		}
		
		public static AYUVColor UIntARGBToAYUV (UIntARGBColor color)
		{
			// U and V are shifted by 128 so negative chroma fits unsigned; their weights each span
			// ±0.5, so components in 0–255 put U and V in 1–255. The int casts truncate toward
			// zero: pure red (255, 0, 0) gives Y 76, U 85, V 255. Alpha is copied unchanged.
			AYUVColor retColor = new AYUVColor (){
				Y = (uint)(int)(0.299f * color.R + 0.587f * color.G + 0.114f * color.B),
				U = (uint)((int)(-0.169f * color.R - 0.331f * color.G + 0.5f * color.B) + 128),
				V = (uint)((int)(0.5f * color.R - 0.419f * color.G - 0.081f * color.B) + 128),
				A = color.A
			};
			return retColor;
		}
		
		/// <summary>
		/// Convert Float4Color array to Unity Color array by reference argument.
		/// float4 : [0-1] float value
		/// </summary>
		/// <returns>
		/// Unity Color array
		/// </returns>
		/// <param name='c'>
		/// Float4Color array
		/// </param>
		public static UnityEngine.Color[] Float4ColorArrayToColorArray (ref Float4Color[] c)
		{
			// The ref overloads pass each element by reference instead of copying it; neither
			// writes back, so results equal the value overloads and the input array is untouched.
			UnityEngine.Color[] cInt = new UnityEngine.Color[c.Length];
			for (int i = 0; i < c.Length; i++) {
				cInt [i] = Float4ColorToColor (ref c [i]);
			}
			return cInt;
		}
		
		/// <summary>
		/// Convert Float4Color array to Unity Color array.
		/// float4 : [0-1] float value
		/// </summary>
		/// <returns>
		/// Unity Color array
		/// </returns>
		/// <param name='c'>
		/// Float4Color array
		/// </param>
		public static UnityEngine.Color[] Float4ColorArrayToColorArray (Float4Color[] c)
		{
			UnityEngine.Color[] cInt = new UnityEngine.Color[c.Length];
			for (int i = 0; i < c.Length; i++) {
				cInt [i] = Float4ColorToColor (c [i]);
			}
			return cInt;
		}
		
		/// <summary>
		/// Convert Float4Color to Unity color.
		/// </summary>
		/// <returns>
		/// Unity Color
		/// </returns>
		/// <param name='c'>
		/// Float4Color
		/// </param>
		public static UnityEngine.Color Float4ColorToColor (Float4Color c)
		{
			// Components are copied as they are, with no scaling or clamping.
			UnityEngine.Color cRet = new UnityEngine.Color (c.R, c.G, c.B, c.A);
			return cRet;
		}
		
		/// <summary>
		/// Convert Float4Color to Unity color. by reference argument
		/// </summary>
		/// <returns>
		/// Unity Color
		/// </returns>
		/// <param name='c'>
		/// Float4Color
		/// </param>
		public static UnityEngine.Color Float4ColorToColor (ref Float4Color c)
		{
			UnityEngine.Color cRet = new UnityEngine.Color (c.R, c.G, c.B, c.A);
			return cRet;
		}
		
		/// <summary>
		/// Convert Unity Color array to Float4Color array by reference argument.
		/// </summary>
		/// <returns>
		/// Float4Color array
		/// </returns>
		/// <param name='c'>
		/// Unity Color array
		/// </param>
		public static Float4Color[] ColorArrayToFloat4ColorArray (ref UnityEngine.Color[] c)
		{
			Float4Color[] cInt = new Float4Color[c.Length];
			for (int i = 0; i < c.Length; i++) {
				cInt [i] = ColorToFloat4Color (ref c [i]);
			}
			return cInt;
		}
		
		/// <summary>
		/// Convert Unity Color array to Float4Color array.
		/// </summary>
		/// <returns>
		/// Float4Color array
		/// </returns>
		/// <param name='c'>
		/// Unity Color array
		/// </param>
		public static Float4Color[] ColorArrayToFloat4ColorArray (UnityEngine.Color[] c)
		{
			Float4Color[] cInt = new Float4Color[c.Length];
			for (int i = 0; i < c.Length; i++) {
				cInt [i] = ColorToFloat4Color (c [i]);
			}
			return cInt;
		}
		
		/// <summary>
		/// Convert Unity Color to Float4Color
		/// </summary>
		/// <returns>
		/// Float4Color
		/// </returns>
		/// <param name='c'>
		/// Unity Color
		/// </param>
		public static Float4Color ColorToFloat4Color (UnityEngine.Color c)
		{
			Float4Color cRet = new Float4Color (c.r, c.g, c.b, c.a);
			return cRet;
		}
		
		/// <summary>
		/// Convert Unity Color to Float4Color by reference argument.
		/// </summary>
		/// <returns>
		/// Float4Color
		/// </returns>
		/// <param name='c'>
		/// Unity Color
		/// </param>
		public static Float4Color ColorToFloat4Color (ref UnityEngine.Color c)
		{
			Float4Color cRet = new Float4Color (c.r, c.g, c.b, c.a);
			return cRet;
		}
		
		/// <summary>
		/// Convert Unity Color to array of byte 
		/// </summary>
		/// <returns>
		/// byte array
		/// </returns>
		/// <param name='c'>
		/// Unity Color
		/// </param>
		public static byte[] ColorToBytes (ref UnityEngine.Color c)
		{
			byte[] buffer = new byte[4];
			// Byte order is R, G, B, A, unlike the packed ARGB layout; BytesToColor reads the same
			// order back.
			buffer [0] = ColorFloatToByte (c.r);
			buffer [1] = ColorFloatToByte (c.g);
			buffer [2] = ColorFloatToByte (c.b);
			buffer [3] = ColorFloatToByte (c.a);
			return buffer;
		}
		
		/// <summary>
		/// Covert Unity Color to Array of byte
		/// </summary>
		/// <returns>
		/// byte array
		/// </returns>
		/// <param name='c'>
		/// Unity Color
		/// </param>
		public static byte[] ColorToBytes (UnityEngine.Color c)
		{
			byte[] buffer = new byte[4];
			buffer [0] = ColorFloatToByte (c.r);
			buffer [1] = ColorFloatToByte (c.g);
			buffer [2] = ColorFloatToByte (c.b);
			buffer [3] = ColorFloatToByte (c.a);
			return buffer;
		}
		
		/// <summary>
		/// Convert array of byte to Unity Color
		/// </summary>
		/// <returns>
		/// Unity Color
		/// </returns>
		/// <param name='buffer'>
		/// Buffer/byte array
		/// </param>
		/// <param name='offset'>
		/// Offset.
		/// </param>
		public static UnityEngine.Color BytesToColor (byte[] buffer, int offset)
		{
			// Reads buffer[offset] to buffer[offset + 3]; a buffer shorter than offset + 4 throws
			// IndexOutOfRangeException.
			UnityEngine.Color c = new UnityEngine.Color (
				ColorByteToFloat (buffer [offset]),
				ColorByteToFloat (buffer [offset + 1]),
				ColorByteToFloat (buffer [offset + 2]),
				ColorByteToFloat (buffer [offset + 3]));
			return c;
		}
	}
}
