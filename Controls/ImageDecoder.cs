namespace Controls
{
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.IO;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Turns an image into a square texture page: size x size pixels, top row first, either 32-bit
	/// (bytes B, G, R, A) or 16-bit 1-5-5-5 (alpha in the top bit, then red, green and blue).
	/// </summary>
	public interface DecodedImage
	{
		bool DecodeFile(string path, out byte[] pixels, int size, int depth);
		bool Decode(byte[] data, string name, out byte[] pixels, int size, int depth);
	}

	/// <summary>
	/// The decoder the viewer uses: System.Drawing reads the image and scales it to the page. An
	/// image that cannot be read gives false and no pixels.
	/// </summary>
	public class ImageDecoder : DecodedImage
	{
		public bool DecodeFile(string path, out byte[] pixels, int size, int depth)
		{
			pixels = null;
			if(!File.Exists(path))
				return false;
			return Decode(File.ReadAllBytes(path), path, out pixels, size, depth);
		}

		public bool Decode(byte[] data, string name, out byte[] pixels, int size, int depth)
		{
			pixels = null;
			if(data == null)
				return false;
			Bitmap page = new Bitmap(size, size, PixelFormat.Format32bppArgb);
			try
			{
				using(Image image = Image.FromStream(new MemoryStream(data)))
				using(Graphics graphics = Graphics.FromImage(page))
				{
					graphics.DrawImage(image, 0, 0, size, size);
				}
			}
			catch(ArgumentException)
			{
				page.Dispose();
				return false;
			}

			byte[] argb = new byte[size * size * 4];
			BitmapData bits = page.LockBits(new Rectangle(0, 0, size, size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			for(int row = 0; row < size; row++)
				Marshal.Copy(new IntPtr(bits.Scan0.ToInt64() + (long)row * bits.Stride), argb, row * size * 4, size * 4);
			page.UnlockBits(bits);
			page.Dispose();

			if(depth == 32)
			{
				pixels = argb;
				return true;
			}
			pixels = new byte[size * size * 2];
			for(int i = 0; i < size * size; i++)
			{
				int b = argb[i * 4], g = argb[i * 4 + 1], r = argb[i * 4 + 2], a = argb[i * 4 + 3];
				int packed = (a >= 128 ? 0x8000 : 0) | ((r >> 3) << 10) | ((g >> 3) << 5) | (b >> 3);
				pixels[i * 2] = (byte)packed;
				pixels[i * 2 + 1] = (byte)(packed >> 8);
			}
			return true;
		}
	}
}
