/*
 * A 3x2 ARGB PNG with one half-transparent pixel is written under a temporary Images folder,
 * backdated, and handed to FixAlpha's Main, run by reflection with that folder as the working
 * directory. The file must then be newer, the same size, still in an alpha format, and decode to
 * the same pixels as the bytes read before Main ran.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using Xunit;

public class FixAlphaTests
{
    [Fact]
    public void MainReencodesImagesKeepingSizeAndPixels()
    {
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        string path = Path.Combine(folder, "Images", "a.png");
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (Bitmap bitmap = new Bitmap(3, 2, PixelFormat.Format32bppArgb))
        {
            bitmap.SetPixel(0, 0, Color.FromArgb(128, 200, 100, 50));
            bitmap.SetPixel(2, 1, Color.FromArgb(255, 10, 20, 30));
            bitmap.Save(path, ImageFormat.Png);
        }
        byte[] before = File.ReadAllBytes(path);
        // Backdating to the year 2000 lets the later Year check prove that Main wrote the file
        // again.
        File.SetLastWriteTimeUtc(path, new DateTime(2000, 1, 1));
        // The working directory is process-wide, so it is put back in the finally block even when
        // Main throws.
        string saved = Directory.GetCurrentDirectory();
        try
        {
            Directory.SetCurrentDirectory(folder);
            // Type.GetType gives null when the FixAlpha assembly cannot be found, and the next
            // line then throws.
            Type program = Type.GetType("FixAlpha.Program, FixAlpha");
            program.GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new string[0] });
        }
        finally
        {
            Directory.SetCurrentDirectory(saved);
        }
        Assert.True(File.GetLastWriteTimeUtc(path).Year > 2000);
        using (Bitmap old_bitmap = new Bitmap(new MemoryStream(before)))
        using (Bitmap new_bitmap = new Bitmap(path))
        {
            Assert.Equal(old_bitmap.Size, new_bitmap.Size);
            // A rewrite that dropped alpha would fail here, even if every opaque pixel still
            // matched.
            Assert.True(Image.IsAlphaPixelFormat(new_bitmap.PixelFormat));
            for (int y = 0; y < 2; ++y)
                for (int x = 0; x < 3; ++x)
                    Assert.Equal(old_bitmap.GetPixel(x, y), new_bitmap.GetPixel(x, y));
        }
        Directory.Delete(folder, true);
    }
}
