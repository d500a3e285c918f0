/*
 * Value types for per-pixel color math and the settings record handed to texture workers.
 * Float2Color, Float3Color and Float4Color hold float components. They offer component-wise +, -,
 * * and / operators, scalar Add, Sub and Mul helpers, and dot products. Float3Color and
 * Float4Color add swizzle properties that build new two-, three- or four-component values from
 * repeated or grouped channels, so shader-like expressions can be written in C#. Double4Color is a
 * double-precision holder with no arithmetic of its own. TextureInfo bundles target size, AYUV
 * thresholds, HSL targets and filter options, which the workers store and read in Begin.
 */
using System;
using UnityEngine;

namespace BRIVIMEX.TextureTools {

    /// <summary>
    /// Struct Float2Color
    /// </summary>
	public struct Float2Color
	{
        /// <summary>
        /// To store the component value for RGBA.
        /// </summary>
		public float R;
        /// <summary>
        /// To store the component value for RGBA.
        /// </summary>
		public float G;

        /// <summary>
        /// Initializes a new instance of the <see cref="BRIVIMEX.TextureTools.Float2Color" /> struct.
        /// </summary>
        /// <param name="r">The red component.</param>
        /// <param name="g">The green component.</param>
        public Float2Color (float r, float g)
		{
			// Components are stored exactly as given, with no clamping, so values outside 0..1 are
			// kept and carried through every operator.
			this.R = r;
			this.G = g;
		}

        /// <summary>
        /// Sums the component products, so (1, 2) and (3, 4) give 1*3 + 2*4 = 11. Both inputs are
        /// passed by ref but only read.
        /// </summary>
        public static void Dot(ref Float2Color color1, ref Float2Color color2, out float result)
        {
            result =
                (color1.R * color2.R) +
                (color1.G * color2.G);
        }

        /// <summary>
        /// Adds the same scalar to every component: (0.2, 0.4) with c2 = 0.1 gives (0.3, 0.5). c2
        /// is passed by ref but never written.
        /// </summary>
        public static Float2Color Add(ref Float2Color c1, ref float c2)
        {
            Float2Color result = new Float2Color(c1.R + c2, c1.G + c2);

            return result;
        }

        /// <summary>
        /// Subtracts the scalar from each component, the counterpart of Add.
        /// </summary>
        public static Float2Color Sub(ref Float2Color c1, ref float c2)
        {
            Float2Color result = new Float2Color(c1.R - c2, c1.G - c2);

            return result;
        }

        /// <summary>
        /// Scales both components by the scalar; c2 = 0 yields (0, 0).
        /// </summary>
        public static Float2Color Mul(ref Float2Color c1, ref float c2)
        {
            Float2Color result = new Float2Color(c1.R * c2, c1.G * c2);

            return result;
        }

        /// <summary>
        /// Produces text such as [Float2Color: R0.5, G1], with the numbers formatted by the current
        /// culture.
        /// </summary>
        public override string ToString()
        {
            return String.Format("[Float2Color: R{0}, G{1}]", R, G);
        }

        /// <summary>
        /// Operators work component by component and return a new value. Here * is a per-channel
        /// product, not a dot product: (2, 3) * (4, 5) = (8, 15).
        /// </summary>
        public static Float2Color operator +(Float2Color c1, Float2Color c2)
        {
            return new Float2Color(c1.R + c2.R, c1.G + c2.G);
        }

        public static Float2Color operator -(Float2Color c1, Float2Color c2)
        {
            return new Float2Color(c1.R - c2.R, c1.G - c2.G);
        }

        public static Float2Color operator *(Float2Color c1, Float2Color c2)
        {
            return new Float2Color(c1.R * c2.R, c1.G * c2.G);
        }

        /// <summary>
        /// Division follows float rules. A zero divisor component gives infinity, or NaN for 0/0,
        /// rather than throwing an exception.
        /// </summary>
        public static Float2Color operator /(Float2Color c1, Float2Color c2)
        {
            return new Float2Color(c1.R / c2.R, c1.G / c2.G);
        }
    }

	/// <summary>
	/// Struct Float3Color
	/// </summary>
	public struct Float3Color
	{
		/// <summary>
		/// To store the component value for RGBA.
		/// </summary>
		public float R;
		/// <summary>
		/// To store the component value for RGBA.
		/// </summary>
		public float G;
		/// <summary>
		/// To store the component value for RGBA.
		/// </summary>
		public float B;
		/// <summary>
		/// Initializes a new instance of the <see cref="BRIVIMEX.TextureTools.Float3Color" /> struct.
		/// </summary>
		/// <param name="r">The red component.</param>
		/// <param name="g">The green component.</param>
		/// <param name="b">The blue component.</param>
		public Float3Color (float r, float g, float b)
		{
			// Fields take whatever is passed, including values outside 0..1, just as in
			// Float2Color.
			this.R = r;
			this.G = g;
			this.B = b;
		}

		/// <summary>
		/// X, Y and Z are aliases for R, G and B, so vector-style code and color-style code read
		/// and write the same fields.
		/// </summary>
		public float X
		{
			get
			{
				return R;
			}
			set
			{
				R = value;
			}
		}
		/// <summary>
		/// XX, XXX and XXXX, and their Y and Z siblings, copy one channel into every component of a
		/// new struct. They are read-only, and changing the returned value leaves this color
		/// untouched.
		/// </summary>
		public Float2Color XX
		{
			get
			{
				return new Float2Color(R, R);
			}
		}
		public Float3Color XXX
        {
            get
			{
				return new Float3Color(R, R, R);
			}
        }
		public Float4Color XXXX
        {
            get
			{
				return new Float4Color(R, R, R, R);
			}
        }
		public float Y
		{
			get
			{
				return G;
			}
			set
			{
				G = value;
			}
		}
		public Float2Color YY
		{
			get
			{
				return new Float2Color(G, G);
			}
		}
		public Float3Color YYY
        {
            get
			{
				return new Float3Color(G, G, G);
			}
        }
		public Float4Color YYYY
        {
            get
			{
				return new Float4Color(G, G, G, G);
			}
        }
		public float Z
		{
			get
			{
				return B;
			}
			set
			{
				B = value;
			}
		}
		public Float2Color ZZ
		{
			get
			{
				return new Float2Color(B, B);
			}
		}
		public Float3Color ZZZ
        {
            get
			{
				return new Float3Color(B, B, B);
			}
        }
		public Float4Color ZZZZ
        {
            get
			{
				return new Float4Color(B, B, B, B);
			}
        }

		/// <summary>
		/// All-zero color. Length measures distance from it, and the filter workers use it as the
		/// start value for their scratch fields.
		/// </summary>
		public static Float3Color Clear
		{
			get
			{
				return new Float3Color(0.0f, 0.0f, 0.0f);
			}
		}

		/// <summary>
		/// Both Dot overloads give the same sum of three products: the ref/out form writes into
		/// result and the by-value form returns it. Example: (1, 2, 3) and (4, 5, 6) give 4 + 10 +
		/// 18 = 32.
		/// </summary>
		public static void Dot(ref Float3Color color1, ref Float3Color color2, out float result)
		{
			result =
				(color1.R * color2.R) +
				(color1.G * color2.G) +
				(color1.B * color2.B);
		}

		public static float Dot(Float3Color color1, Float3Color color2)
		{
			return
				(color1.R * color2.R) +
				(color1.G * color2.G) +
				(color1.B * color2.B);
		}

		/// <summary>
		/// The scalar helpers apply c2 to each of R, G and B in turn. Mul exists in a ref form and
		/// a by-value form with identical results.
		/// </summary>
		public static Float3Color Add(ref Float3Color c1, ref float c2)
		{
			Float3Color result = new Float3Color(c1.R + c2, c1.G + c2, c1.B + c2);

			return result;
		}

		public static Float3Color Sub(ref Float3Color c1, ref float c2)
		{
			Float3Color result = new Float3Color(c1.R - c2, c1.G - c2, c1.B - c2);

			return result;
		}

		public static Float3Color Mul(ref Float3Color c1, ref float c2)
		{
			Float3Color result = new Float3Color(c1.R * c2, c1.G * c2, c1.B * c2);

			return result;
		}

		public static Float3Color Mul(Float3Color c1, float c2)
		{
			Float3Color result = new Float3Color(c1.R * c2, c1.G * c2, c1.B * c2);

			return result;
		}

		/// <summary>
		/// Euclidean length, taken as the square root of the squared distance to Clear, so (3, 4,
		/// 0) gives sqrt(9 + 16 + 0) = 5. The local copy of Clear is needed because a ref argument
		/// must be a variable, not a property value.
		/// </summary>
		public float Length()
		{
			float result;
			Float3Color zero = Float3Color.Clear;
			DistanceSquared(ref this, ref zero, out result);
			return (float)System.Math.Sqrt(result);
		}

		/// <summary>
		/// By-value wrapper that forwards copies of both arguments to the ref overload.
		/// </summary>
		public static float DistanceSquared(Float3Color value1, Float3Color value2)
		{
			float result;
			DistanceSquared(ref value1, ref value2, out result);
			return result;
		}

		/// <summary>
		/// Sums the squared per-channel differences through the X, Y and Z aliases, without a
		/// square root. From (0, 0, 0) to (1, 2, 2) this gives 9, not 3.
		/// </summary>
		public static void DistanceSquared(ref Float3Color value1, ref Float3Color value2, out float result)
		{
			result = (value1.X - value2.X) * (value1.X - value2.X) +
				(value1.Y - value2.Y) * (value1.Y - value2.Y) +
				(value1.Z - value2.Z) * (value1.Z - value2.Z);
		}

		public override string ToString()
		{
			return String.Format("[Float3Color: R{0}, G{1}, B{2}]", R, G, B);
		}

		/// <summary>
		/// Picks each channel independently, so Min of (1, 0, 5) and (0, 2, 3) is (0, 0, 3), a
		/// color that matches neither input; Max works the same way.
		/// </summary>
		public static Float3Color Min(Float3Color c1, Float3Color c2)
		{
			return new Float3Color(System.Math.Min(c1.R, c2.R), System.Math.Min(c1.G, c2.G), System.Math.Min(c1.B, c2.B));
		}

		public static Float3Color Max(Float3Color c1, Float3Color c2)
		{
			return new Float3Color(System.Math.Max(c1.R, c2.R), System.Math.Max(c1.G, c2.G), System.Math.Max(c1.B, c2.B));
		}

		public static Float3Color operator +(Float3Color c1, Float3Color c2)
		{
			return new Float3Color(c1.R + c2.R, c1.G + c2.G, c1.B + c2.B);
		}

		public static Float3Color operator -(Float3Color c1, Float3Color c2)
		{
			return new Float3Color(c1.R - c2.R, c1.G - c2.G, c1.B - c2.B);
		}

		/// <summary>
		/// Multiply and divide work per channel: (0.5, 1, 2) * (2, 2, 2) = (1, 2, 4). The retro
		/// filter uses * to scale each channel by its own factor. A zero divisor channel yields
		/// infinity or NaN.
		/// </summary>
		public static Float3Color operator *(Float3Color c1, Float3Color c2)
		{
			return new Float3Color(c1.R * c2.R, c1.G * c2.G, c1.B * c2.B);
		}

		public static Float3Color operator /(Float3Color c1, Float3Color c2)
		{
			return new Float3Color(c1.R / c2.R, c1.G / c2.G, c1.B / c2.B);
		}

	}

    /// <summary>
    /// Struct Float4Color
    /// </summary>
	public struct Float4Color
	{
        /// <summary>
        /// To store the component value for RGBA.
        /// </summary>
		public float R;
        /// <summary>
        /// To store the component value for RGBA.
        /// </summary>
		public float G;
        /// <summary>
        /// To store the component value for RGBA.
        /// </summary>
		public float B;
        /// <summary>
        /// To store the component value for RGBA.
        /// </summary>
		public float A;

        /// <summary>
        /// Initializes a new instance of the <see cref="BRIVIMEX.TextureTools.Float4Color" /> struct.
        /// </summary>
        /// <param name="r">The red component.</param>
        /// <param name="g">The green component.</param>
        /// <param name="b">The blue component.</param>
		/// <param name="a">The alpha component.</param>
		public Float4Color (float r, float g, float b, float a)
		{
			// Components are stored as given. A is the fourth channel and takes part in every
			// operator and helper like the others.
			this.R = r;
			this.G = g;
			this.B = b;
			this.A = a;
		}

		/// <summary>
		/// X, Y, Z and W alias R, G, B and A. Each splat property below copies one channel into a
		/// new two-, three- or four-component value.
		/// </summary>
		public float X
		{
			get
			{
				return R;
			}
			set
			{
				R = value;
			}
		}
		public Float2Color XX
		{
			get
			{
				return new Float2Color(R, R);
			}
		}
		public Float3Color XXX
        {
            get
			{
				return new Float3Color(R, R, R);
			}
        }
		public Float4Color XXXX
        {
            get
			{
				return new Float4Color(R, R, R, R);
			}
        }
		public float Y
		{
			get
			{
				return G;
			}
			set
			{
				G = value;
			}
		}
		public Float2Color YY
		{
			get
			{
				return new Float2Color(G, G);
			}
		}
		public Float3Color YYY
        {
            get
			{
				return new Float3Color(G, G, G);
			}
        }
		public Float4Color YYYY
        {
            get
			{
				return new Float4Color(G, G, G, G);
			}
        }
		public float Z
		{
			get
			{
				return B;
			}
			set
			{
				B = value;
			}
		}
		public Float2Color ZZ
		{
			get
			{
				return new Float2Color(B, B);
			}
		}
		public Float3Color ZZZ
        {
            get
			{
				return new Float3Color(B, B, B);
			}
        }
		public Float4Color ZZZZ
        {
            get
			{
				return new Float4Color(B, B, B, B);
			}
        }
		public float W
		{
			get
			{
				return A;
			}
			set
			{
				A = value;
			}
		}
		public Float2Color WW
		{
			get
			{
				return new Float2Color(A, A);
			}
		}
		public Float3Color WWW
        {
            get
			{
				return new Float3Color(A, A, A);
			}
        }
		public Float4Color WWWW
        {
            get
			{
				return new Float4Color(A, A, A, A);
			}
        }

		/// <summary>
		/// XYZ and RGB are the same view of the first three channels. Reading returns a copy, and
		/// setting writes R, G and B back while leaving A as it was. On a struct held in a variable
		/// or field, this allows code such as c.XYZ = c.XYZ * k.
		/// </summary>
		public Float3Color XYZ
        {
            get
			{
				return new Float3Color(R, G, B);
			}
			set
			{
				R = value.R;
				G = value.G;
				B = value.B;
			}
        }
		public Float3Color RGB
        {
            get
			{
				return new Float3Color(R, G, B);
			}
			set
			{
				R = value.R;
				G = value.G;
				B = value.B;
			}
        }
		/// <summary>
		/// XY reads and writes R and G only.
		/// </summary>
		public Float2Color XY
        {
            get
			{
				return new Float2Color(R, G);
			}
			set
			{
				R = value.R;
				G = value.G;
			}
        }
		/// <summary>
		/// ZW maps the pair's R into B and its G into A, so setting (0.2, 0.9) gives B = 0.2 and A
		/// = 0.9.
		/// </summary>
		public Float2Color ZW
        {
            get
			{
				return new Float2Color(B, A);
			}
			set
			{
				B = value.R;
				A = value.G;
			}
        }

		/// <summary>
		/// All four channels are zero, including alpha.
		/// </summary>
		public static Float4Color Clear
		{
			get
			{
				return new Float4Color(0, 0, 0, 0);
			}
		}

		/// <summary>
		/// Four-channel dot product in which alpha counts like the color channels: (1, 1, 1, 1)
		/// with (0.5, 0.5, 0.5, 0.5) gives 2.
		/// </summary>
		public static void Dot(ref Float4Color color1, ref Float4Color color2, out float result)
		{
			result =
				(color1.R * color2.R) +
				(color1.G * color2.G) +
				(color1.B * color2.B) +
				(color1.A * color2.A);
		}

		/// <summary>
		/// The scalar helpers change all four channels, alpha included: Add with c2 = 0.1 on (0, 0,
		/// 0, 1) gives (0.1, 0.1, 0.1, 1.1).
		/// </summary>
		public static Float4Color Add(ref Float4Color c1, ref float c2)
		{
			Float4Color result = new Float4Color(c1.R + c2, c1.G + c2, c1.B + c2, c1.A + c2);

			return result;
		}

		public static Float4Color Sub(ref Float4Color c1, ref float c2)
		{
			Float4Color result = new Float4Color(c1.R - c2, c1.G - c2, c1.B - c2, c1.A - c2);

			return result;
		}

		public static Float4Color Mul(ref Float4Color c1, ref float c2)
		{
			Float4Color result = new Float4Color(c1.R * c2, c1.G * c2, c1.B * c2, c1.A * c2);

			return result;
		}

		/// <summary>
		/// The text lists alpha first, then red, green and blue, e.g. [Float4Color: A1. R0, G0.5,
		/// B1].
		/// </summary>
		public override string ToString()
		{
			return String.Format("[Float4Color: A{0}. R{1}, G{2}, B{3}]", A, R, G, B);
		}

		/// <summary>
		/// Operators act on all four channels, alpha included, and return a new value. Dividing by
		/// a zero channel yields infinity or NaN.
		/// </summary>
		public static Float4Color operator +(Float4Color c1, Float4Color c2)
		{
			return new Float4Color(c1.R + c2.R, c1.G + c2.G, c1.B + c2.B, c1.A + c2.A);
		}

		public static Float4Color operator -(Float4Color c1, Float4Color c2)
		{
			return new Float4Color(c1.R - c2.R, c1.G - c2.G, c1.B - c2.B, c1.A - c2.A);
		}

		public static Float4Color operator *(Float4Color c1, Float4Color c2)
		{
			return new Float4Color(c1.R * c2.R, c1.G * c2.G, c1.B * c2.B, c1.A * c2.A);
		}

		public static Float4Color operator /(Float4Color c1, Float4Color c2)
		{
			return new Float4Color(c1.R / c2.R, c1.G / c2.G, c1.B / c2.B, c1.A / c2.A);
		}

	}

    /// <summary>
    /// Struct Double4Color
    /// </summary>
    public struct Double4Color
    {
        /// <summary>
        /// To store the component value for RGBA.
        /// </summary>
        public double R;
        /// <summary>
        /// To store the component value for RGBA.
        /// </summary>
        public double G;
        /// <summary>
        /// To store the component value for RGBA.
        /// </summary>
        public double B;
        /// <summary>
        /// To store the component value for RGBA.
        /// </summary>
        public double A;

        /// <summary>
        /// Initializes a new instance of the <see cref="BRIVIMEX.TextureTools.Double4Color" /> struct.
        /// </summary>
        /// <param name="r">The red component.</param>
        /// <param name="g">The green component.</param>
        /// <param name="b">The blue component.</param>
        /// <param name="a">The alpha component.</param>
        public Double4Color(double r, double g, double b, double a)
        {
            // Double-precision holder with only construction, a zero value and text output. Any
            // arithmetic is done on its fields directly, as the HSL worker does.
            this.R = r;
            this.G = g;
            this.B = b;
            this.A = a;
        }

        public static Double4Color Clear
        {
            get
            {
                return new Double4Color(0, 0, 0, 0);
            }
        }
        public override string ToString()
        {
            // Same layout as the Float4Color text, with alpha first.
            return String.Format("[Double4Color: A{0}. R{1}, G{2}, B{3}]", A, R, G, B);
        }
    }

    /// <summary>
    /// Struct TextureInfo
    /// </summary>
    public struct TextureInfo {

		/// <summary>
		/// Requested output size; Empty sets both width and height to -1.
		/// </summary>
		public int TargetWidth;

		public int TargetHeight;

		/// <summary>
		/// Four thresholds indexed 0 to 3 in A, Y, U, V order. The grayscale worker reads them as
		/// weights for A, R, G and B.
		/// </summary>
		public uint[] ThresholdAYUV;
        
        /// <summary>
        /// Read by the HSL worker, which treats hue as a shift in degrees and clamps saturation and
        /// lightness to -100..100.
        /// </summary>
        public int TargetHue;
        public int TargetSaturation;
        public int TargetLightness;

        public int CachePrecision;
        public int FilterSize;

        public ThresholdPrecision TargetThresholdPrecision;
        public Func<int, float, float> KernelFunction;

        /// <summary>
        /// When true, workers create their output as ARGB32 instead of copying the source texture's
        /// format.
        /// </summary>
        public bool ForceARGB;

        /// <summary>
        /// Full constructor. The array is stored by reference, so later changes to the caller's
        /// array show through this struct and every copy of it.
        /// </summary>
        public TextureInfo(int targetWidth, int targetHeight, 
            uint[] thresholdAYUV,
            int hue, int saturation, int lightness,
            int cachePrecision, int filterSize,
            ThresholdPrecision targetThresholdPrecision,
            Func<int, float, float> kernelFunction,
            bool forceARGB) {

			TargetWidth = targetWidth;
			TargetHeight = targetHeight;
			ThresholdAYUV = thresholdAYUV;
            TargetHue = hue;
            TargetSaturation = saturation;
            TargetLightness = lightness;
            CachePrecision = cachePrecision;
            FilterSize = filterSize;
			TargetThresholdPrecision = targetThresholdPrecision;
            KernelFunction = kernelFunction;
            ForceARGB = forceARGB;
		}

		/// <summary>
		/// Builds a fresh four-element threshold array from the separate values in A, Y, U, V
		/// order. The other settings get defaults: cache precision 100, filter size 3, BLEND
		/// precision, no kernel function, and the source format kept.
		/// </summary>
		public TextureInfo(int targetWidth, int targetHeight, 
			uint thresholdA, uint thresholdY, uint thresholdU, uint thresholdV) {

			TargetWidth = targetWidth;
			TargetHeight = targetHeight;
			ThresholdAYUV = new uint[4];
            TargetHue = 0;
            TargetSaturation = 0;
            TargetLightness = 0;
            ThresholdAYUV[0] = thresholdA;
			ThresholdAYUV[1] = thresholdY;
			ThresholdAYUV[2] = thresholdU;
			ThresholdAYUV[3] = thresholdV;
            CachePrecision = 100;
            FilterSize = 3;
			TargetThresholdPrecision = ThresholdPrecision.BLEND;
            KernelFunction = null;
            ForceARGB = false;
        }

		/// <summary>
		/// Thresholds become a new array of four zeros and the HSL targets are 0. The remaining
		/// defaults match the constructor above.
		/// </summary>
		public TextureInfo(int targetWidth, int targetHeight) {

			TargetWidth = targetWidth;
			TargetHeight = targetHeight;
			ThresholdAYUV = new uint[4];
            TargetHue = 0;
            TargetSaturation = 0;
            TargetLightness = 0;
            CachePrecision = 100;
            FilterSize = 3;
			TargetThresholdPrecision = ThresholdPrecision.BLEND;
            KernelFunction = null;
            ForceARGB = false;
        }

		/// <summary>
		/// Returns width and height -1, with every other setting at the two-argument defaults.
		/// </summary>
		public static TextureInfo Empty(){
			return new TextureInfo(-1, -1);
		}
    }
}
