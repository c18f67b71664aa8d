// Stand-in for WPF's PNG decoder, encoder and format converter (System.Windows.Media.Imaging in
// PresentationCore), which Mono doesn't have. System.Drawing does the work.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace System.Windows.Media
{
    /// <summary>Formats here differ only by their bits per pixel.</summary>
    public struct PixelFormat
    {
        public int BitsPerPixel { get; internal set; }

        /// <summary>
        /// Unlike WPF, where Bgr32 and Bgra32 are both 32 bits yet unequal, any two formats with
        /// the same bits per pixel are equal here.
        /// </summary>
        public static bool operator ==(PixelFormat a, PixelFormat b) { return a.BitsPerPixel == b.BitsPerPixel; }
        public static bool operator !=(PixelFormat a, PixelFormat b) { return a.BitsPerPixel != b.BitsPerPixel; }
        public override bool Equals(object o) { return o is PixelFormat && (PixelFormat)o == this; }
        public override int GetHashCode() { return BitsPerPixel; }
    }

    public static class PixelFormats
    {
        public static readonly PixelFormat Bgra32 = new PixelFormat { BitsPerPixel = 32 };
        public static readonly PixelFormat Bgr24 = new PixelFormat { BitsPerPixel = 24 };
    }
}

namespace System.Windows.Media.Imaging
{
    public enum BitmapCreateOptions { PreservePixelFormat = 1 }
    public enum BitmapCacheOption { Default }

    /// <summary>
    /// An image, 32 bits per pixel in B,G,R,A byte order (non-premultiplied) or 24 bits per pixel
    /// in B,G,R order.
    /// </summary>
    public class BitmapSource
    {
        byte[] m_pixels;
        public int PixelWidth { get; private set; }
        public int PixelHeight { get; private set; }
        public PixelFormat Format { get; private set; }

        internal BitmapSource(Bitmap bitmap, bool alpha)
        {
            PixelWidth = bitmap.Width;
            PixelHeight = bitmap.Height;
            Format = alpha ? PixelFormats.Bgra32 : PixelFormats.Bgr24;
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
                // Stride is not checked against RowBytes as WPF does, so a stride smaller than a
                // row makes rows overlap instead of throwing.
                Buffer.BlockCopy(m_pixels, y * RowBytes, pixels, offset + y * stride, RowBytes);
            }
        }

        internal Bitmap ToBitmap()
        {
            Bitmap bitmap = new Bitmap(PixelWidth, PixelHeight, DrawingFormat);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, PixelWidth, PixelHeight), ImageLockMode.WriteOnly, DrawingFormat);
            for (int y = 0; y < PixelHeight; ++y)
            {
                Marshal.Copy(m_pixels, y * RowBytes, data.Scan0 + y * data.Stride, RowBytes);
            }
            bitmap.UnlockBits(data);
            return bitmap;
        }

        internal void Save(Stream stream)
        {
            using (Bitmap bitmap = ToBitmap())
            {
                bitmap.Save(stream, ImageFormat.Png);
            }
        }
    }

    /// <summary>One decoded image: 32 bits per pixel when it has alpha, else 24.</summary>
    public class BitmapFrame : BitmapSource
    {
        internal BitmapFrame(Bitmap bitmap)
            : base(bitmap, Image.IsAlphaPixelFormat(bitmap.PixelFormat) || (bitmap.Flags & (int)ImageFlags.HasAlpha) != 0)
        {
        }
    }

    public class BitmapPalette
    {
    }

    /// <summary>Converts to 32-bit B,G,R,A or 24-bit B,G,R; the palette and threshold are unused.</summary>
    public class FormatConvertedBitmap : BitmapSource
    {
        public FormatConvertedBitmap(BitmapSource source, PixelFormat destination_format, BitmapPalette destination_palette, double alpha_threshold)
            : base(source.ToBitmap(), destination_format == PixelFormats.Bgra32)
        {
        }
    }

    public class PngBitmapDecoder
    {
        public ReadOnlyCollection<BitmapFrame> Frames { get; private set; }

        public PngBitmapDecoder(Stream bitmap_stream, BitmapCreateOptions create_options, BitmapCacheOption cache_option)
        {
            // Both options are ignored and any image System.Drawing can read is accepted, whereas
            // WPF's decoder takes only PNG, and PreservePixelFormat there keeps the file's own
            // format rather than Bgra32 or Bgr24.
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
