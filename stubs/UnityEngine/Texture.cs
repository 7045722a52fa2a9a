// Stand-in for the Unity 4 engine (UnityEngine): textures with real pixels (row 0 at the bottom, as in Unity),
// read and written as PNG or JPEG through the served packages StbImageSharp and StbImageWriteSharp.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }
	}

	public class Texture2D : Texture
	{
		int w, h;
		Color32[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

		/// <summary>
		/// This stub ignores format and mipmap and always keeps Color32 pixels with no mipmaps,
		/// unlike Unity, which uses both arguments.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			w = width;
			h = height;
			pixels = new Color32[w * h];
		}

		public override int width { get { return w; } }
		public override int height { get { return h; } }

		public Color GetPixel(int x, int y) { return pixels[Math.Clamp(y, 0, h - 1) * w + Math.Clamp(x, 0, w - 1)]; }
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && x < w && y >= 0 && y < h) pixels[y * w + x] = color; }
		public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
		/// <summary>
		/// This does nothing in this stub, while Unity's Apply uploads changed pixels to the GPU.
		/// </summary>
		public void Apply() { }

		public byte[] EncodeToPNG()
		{
			byte[] data = new byte[w * h * 4];
			for (int i = 0; i < pixels.Length; i++)
			{
				Color32 c = pixels[(h - 1 - i / w) * w + i % w];
				data[i * 4] = c.r; data[i * 4 + 1] = c.g; data[i * 4 + 2] = c.b; data[i * 4 + 3] = c.a;
			}
			using (MemoryStream stream = new MemoryStream())
			{
				new ImageWriter().WritePng(data, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
				return stream.ToArray();
			}
		}

		// takes the image's size, as Unity does
		public bool LoadImage(byte[] data)
		{
			ImageResult image;
			try { image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
			catch (Exception) { return false; }
			w = image.Width;
			h = image.Height;
			pixels = new Color32[w * h];
			for (int i = 0; i < pixels.Length; i++)
				pixels[(h - 1 - i / w) * w + i % w] = new Color32(image.Data[i * 4], image.Data[i * 4 + 1], image.Data[i * 4 + 2], image.Data[i * 4 + 3]);
			return true;
		}
	}
}
