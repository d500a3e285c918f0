/*
 * Runs image filters and a colour worker over tiny textures and checks the exact output channels,
 * and round-trips values through a big-endian binary writer and reader. Every filter test goes
 * through the Run helper, which drives a worker through its Begin, Update and End sequence.
 */
using System.IO;
using BRIVIMEX.IO;
using BRIVIMEX.TextureTools;
using BRIVIMEX.TextureTools.Workers;
using UnityEngine;
using Xunit;

public class TextureWorkerTests
{
	/// <summary>
	/// Packs the pixels into one row, width equal to the pixel count, then calls Begin, polls
	/// Update until it returns true, and returns the texture from End.
	/// </summary>
	static Texture2D Run(TextureWorker worker, Color[] pixels, TextureInfo info)
	{
		var source = new Texture2D(pixels.Length, 1, TextureFormat.RGBA32, false);
		source.SetPixels(pixels);
		worker.Begin(source, info);
		// Fails the test after 1000 Update calls, so a worker that never reports completion cannot
		// hang the run.
		int guard = 0;
		while (!worker.Update())
			Assert.True(++guard < 1000);
		return worker.End();
	}

	[Fact]
	public void GrayscaleKeepsGreyAndAveragesColour()
	{
		// The grey pixel should come back unchanged, and the half-transparent red pixel should
		// keep its alpha while its colour is averaged.
		var result = Run(new GrayscaleTextureWorker(), new[] { new Color(0.5f, 0.5f, 0.5f, 1f), new Color(1f, 0f, 0f, 0.5f) }, new TextureInfo(2, 1, 127, 127, 127, 127)).GetPixels();
		Assert.Equal(0.5f, result[0].r, 2);
		Assert.Equal(result[0].r, result[0].b, 3);
		// (255 + 0 + 0) / 3 = 85 of 256
		Assert.Equal(85f / 256f, result[1].g, 3);
		Assert.Equal(0.5f, result[1].a, 2);
	}

	[Fact]
	public void SepiaOfWhiteIsOffsetPlusBrightness()
	{
		var result = Run(new SepiaPhotoFilter(), new[] { new Color(1f, 1f, 1f, 0.25f) }, new TextureInfo(1, 1)).GetPixels();
		Assert.Equal(1.191f, result[0].r, 3);
		Assert.Equal(0.946f, result[0].g, 3);
		Assert.Equal(0.779f, result[0].b, 3);
		Assert.Equal(0.25f, result[0].a, 3);
	}

	[Fact]
	public void HslTurnsRedToGreenWithHue120()
	{
		var info = new TextureInfo(1, 1);
		// 480 is one full turn past 120, and the test expects the same green as a hue of 120.
		info.TargetHue = 120 + 360;
		var result = Run(new HSLTextureWorker(), new[] { new Color(1f, 0f, 0f, 1f) }, info).GetPixels();
		Assert.Equal(0f, result[0].r, 2);
		Assert.Equal(1f, result[0].g, 2);
		Assert.Equal(0f, result[0].b, 2);
	}

	[Fact]
	public void InstaRetroTintsBlack()
	{
		var result = Run(new InstaRetroPhotoFilter(), new[] { new Color(0f, 0f, 0f, 0.5f) }, new TextureInfo(1, 1)).GetPixels();
		// 1 - fc2 * fc3 per channel
		Assert.Equal(0.18683f, result[0].r, 3);
		Assert.Equal(0.12367f, result[0].g, 3);
		Assert.Equal(0.27284f, result[0].b, 3);
		Assert.Equal(0.5f, result[0].a, 3);
	}

	[Fact]
	public void Warm70LiftsBlack()
	{
		var result = Run(new Warm70PhotoFilter(), new[] { new Color(0f, 0f, 0f, 1f) }, new TextureInfo(1, 1)).GetPixels();
		Assert.Equal(0.05685f, result[0].r, 3);
		Assert.Equal(0.15518f, result[0].g, 3);
		Assert.Equal(0.40232f, result[0].b, 3);
	}

	[Fact]
	public void NoiseOnAnEvenGreyDependsOnlyOnTheGrey()
	{
		var grey = new Color(0.5f, 0.5f, 0.5f, 1f);
		// Four identical pixels all have to give one expected red, so a result that varied by
		// position would fail here.
		var result = Run(new NoisePhotoFilter(), new[] { grey, grey, grey, grey }, new TextureInfo(4, 1)).GetPixels();
		// (0.333 c + c * c) * c * c for c = 0.5
		foreach (var pixel in result)
			Assert.Equal(0.104125f, pixel.r, 3);
	}

	[Fact]
	public void BigEndianWriterAndReaderRoundTrip()
	{
		var stream = new MemoryStream();
		var writer = new BinaryWriterBigEndian(stream);
		writer.Write(0x01020304);
		writer.Write(1.5d);
		writer.Write((short)-2);
		writer.Write(-12.345m);
		writer.Flush();
		// Big-endian order puts the most significant byte first, so 0x01020304 is written as 1, 2,
		// 3, 4.
		Assert.Equal(new byte[] { 1, 2, 3, 4 }, stream.ToArray()[..4]);
		// Rewinds the stream for the reader, which has to read the values in the same order they
		// were written because nothing in the stream marks where each one ends.
		stream.Position = 0;
		var reader = new BinaryReaderBigEndian(stream);
		Assert.Equal(0x01020304, reader.ReadInt32());
		Assert.Equal(1.5d, reader.ReadDouble());
		Assert.Equal((short)-2, reader.ReadInt16());
		Assert.Equal(-12.345m, reader.ReadDecimal());
	}
}
