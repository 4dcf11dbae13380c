// Stand-in for the handheld SDK's imaging (Sce.PlayStation.Core.Imaging): images open their file as the
// device does and take their pixel size from the PNG header; pixels are not decoded. Fonts measure text
// from their size alone (no glyph shapes).
using System;
using System.IO;

namespace Sce.PlayStation.Core.Imaging
{
	public enum FontStyle { Regular = 0 }

	public struct ImageRect
	{
		public int X, Y, Width, Height;

		public ImageRect(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
	}

	public class Image : IDisposable
	{
		internal readonly string Path;
		internal readonly int Width, Height;

		public Image(string filename)
		{
			Device.Require(filename);
			byte[] head = new byte[24];
			using (FileStream f = File.OpenRead(filename))
				f.ReadExactly(head, 0, 24);
			Path = filename;
			// IHDR: width and height, big-endian, at bytes 16 and 20 of a PNG file.
			Width = head[16] << 24 | head[17] << 16 | head[18] << 8 | head[19];
			Height = head[20] << 24 | head[21] << 16 | head[22] << 8 | head[23];
		}

		public void Decode() { }

		/// <summary>Saves the picture into the device album: Pictures/album/filename beside the save folder.</summary>
		public void Export(string albumname, string filename)
		{
			string dir = System.IO.Path.Combine(Device.PicturesFolder, albumname);
			Directory.CreateDirectory(dir);
			File.Copy(Path, System.IO.Path.Combine(dir, filename), true);
		}

		public void Dispose() { }
	}

	public struct FontMetrics
	{
		public int Height { get; internal set; }
	}

	public class Font : IDisposable
	{
		readonly int size;

		internal Font(int size) { this.size = size; }

		/// <summary>Every character is taken as half the font size wide.</summary>
		public int GetTextWidth(string text) { return (text ?? "").Length * size / 2; }

		public FontMetrics Metrics { get { return new FontMetrics { Height = size * 5 / 4 }; } }

		public void Dispose() { }
	}
}
