// Stand-in for WPF's PNG decoder and encoder (System.Windows.Media.Imaging in PresentationCore),
// which Mono doesn't have. System.Drawing does the decoding and encoding.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace System.Windows.Media
{
    public struct PixelFormat
    {
        public int BitsPerPixel { get; internal set; }
    }
}

namespace System.Windows.Media.Imaging
{
    public enum BitmapCreateOptions { PreservePixelFormat = 1 }
    public enum BitmapCacheOption { Default }

    /// <summary>
    /// One decoded image. Images with alpha are 32 bits per pixel in B,G,R,A byte order
    /// (non-premultiplied); all others are 24 bits per pixel in B,G,R order.
    /// </summary>
    public class BitmapFrame
    {
        byte[] m_pixels;
        public int PixelWidth { get; private set; }
        public int PixelHeight { get; private set; }
        public PixelFormat Format { get; private set; }

        internal BitmapFrame(Bitmap bitmap)
        {
            PixelWidth = bitmap.Width;
            PixelHeight = bitmap.Height;
            bool alpha = Image.IsAlphaPixelFormat(bitmap.PixelFormat) || (bitmap.Flags & (int)ImageFlags.HasAlpha) != 0;
            Format = new PixelFormat { BitsPerPixel = alpha ? 32 : 24 };
            m_pixels = new byte[RowBytes * PixelHeight];
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, PixelWidth, PixelHeight), ImageLockMode.ReadOnly, DrawingFormat);
            for (int y = 0; y < PixelHeight; ++y)
            {
                Marshal.Copy(data.Scan0 + y * data.Stride, m_pixels, y * RowBytes, RowBytes);
            }
            bitmap.UnlockBits(data);
        }

        int RowBytes { get { return PixelWidth * Format.BitsPerPixel / 8; } }
        System.Drawing.Imaging.PixelFormat DrawingFormat
        {
            get { return Format.BitsPerPixel == 32 ? System.Drawing.Imaging.PixelFormat.Format32bppArgb : System.Drawing.Imaging.PixelFormat.Format24bppRgb; }
        }

        /// <summary>Copies the rows into pixels, stride bytes apart, starting at byte offset.</summary>
        public void CopyPixels(Array pixels, int stride, int offset)
        {
            for (int y = 0; y < PixelHeight; ++y)
            {
                Buffer.BlockCopy(m_pixels, y * RowBytes, pixels, offset + y * stride, RowBytes);
            }
        }

        internal void Save(Stream stream)
        {
            using (Bitmap bitmap = new Bitmap(PixelWidth, PixelHeight, DrawingFormat))
            {
                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, PixelWidth, PixelHeight), ImageLockMode.WriteOnly, DrawingFormat);
                for (int y = 0; y < PixelHeight; ++y)
                {
                    Marshal.Copy(m_pixels, y * RowBytes, data.Scan0 + y * data.Stride, RowBytes);
                }
                bitmap.UnlockBits(data);
                bitmap.Save(stream, ImageFormat.Png);
            }
        }
    }

    public class PngBitmapDecoder
    {
        public ReadOnlyCollection<BitmapFrame> Frames { get; private set; }

        public PngBitmapDecoder(Stream bitmap_stream, BitmapCreateOptions create_options, BitmapCacheOption cache_option)
        {
            using (Bitmap bitmap = new Bitmap(bitmap_stream))
            {
                Frames = new ReadOnlyCollection<BitmapFrame>(new BitmapFrame[] { new BitmapFrame(bitmap) });
            }
        }
    }

    /// <summary>Save writes the first frame as a PNG.</summary>
    public class PngBitmapEncoder
    {
        public readonly IList<BitmapFrame> Frames = new List<BitmapFrame>();

        public void Save(Stream stream) { Frames[0].Save(stream); }
    }
}
