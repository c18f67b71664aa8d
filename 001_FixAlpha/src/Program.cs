using System.Windows;
using System.Windows.Media.Imaging;
using System.IO;

namespace FixAlpha
{
    class Program
    {
        static void Main(string[] args)
        {
            // Process png files in "Images/" sub-folder.
            string[] imageFilePaths = Directory.GetFiles("Images", "*.png");
            foreach (string path in imageFilePaths)
            {
                // Load png into memory stream. Decode and re-encode it back to the same place.
                byte[] imageData = System.IO.File.ReadAllBytes(path);
                // Read fully into memory first, since File.Create below truncates this same path
                // before the encoder writes.
                MemoryStream memoryStream = new MemoryStream(imageData);
                // PreservePixelFormat keeps the source pixel format, so alpha channels are not
                // converted on decode.
                PngBitmapDecoder decoder = new PngBitmapDecoder(memoryStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                // Only the first frame is re-encoded.
                BitmapFrame frame = decoder.Frames[0];
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(frame);
                FileStream fileStream = File.Create(path);
                encoder.Save(fileStream);
                fileStream.Close();
            }
        }
    }
}
