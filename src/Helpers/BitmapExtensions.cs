/*
 * Converts images between GDI+ bitmaps, WPF bitmap sources and WinRT software bitmaps by encoding
 * them as BMP into a memory stream and decoding that stream with the target framework's decoder.
 * Each stream is disposed when its conversion call finishes, so no result may depend on it
 * afterwards.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading.Tasks;
using Windows.Graphics.Imaging;

namespace CapCap.Helpers
{
    public static class BitmapExtensions
    {
        public static async Task<SoftwareBitmap> ToSoftwareBitmapAsync(this Bitmap bitmap)
        {
            using (var memoryStream = new MemoryStream())
            {
                // BMP is uncompressed, so the round trip adds no compression loss.
                bitmap.Save(memoryStream, ImageFormat.Bmp);
                var decoder = await BitmapDecoder.CreateAsync(memoryStream.AsRandomAccessStream());
                var softwareBitmap = await decoder.GetSoftwareBitmapAsync();
                return softwareBitmap;
            }
        }

        public static async Task<System.Windows.Media.Imaging.BitmapSource> ToBitmapSourceAsync(this Bitmap bitmap)
        {
            using (var memoryStream = new MemoryStream())
            {
                bitmap.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);
                // Rewind so the WPF decoder reads the encoded data from its start.
                memoryStream.Seek(0, SeekOrigin.Begin);

                // OnLoad decodes all pixels immediately, which lets the frame outlive the stream
                // disposed at the end of the using block.
                var frame = System.Windows.Media.Imaging.BitmapFrame.Create(memoryStream,
                    System.Windows.Media.Imaging.BitmapCreateOptions.None,
                    System.Windows.Media.Imaging.BitmapCacheOption.OnLoad);

                // Nothing is awaited here; this line only gives the async method an await.
                await Task.CompletedTask;

                return frame;
            }
        }

        public static async Task<SoftwareBitmap> ToSoftwareBitmapAsync(this System.Windows.Media.Imaging.BitmapSource bitmapSource)
        {
            using (var memoryStream = new MemoryStream())
            {
                var encoder = new System.Windows.Media.Imaging.BmpBitmapEncoder();
                // The source is wrapped as a single frame so the BMP encoder can write it.
                encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmapSource));
                encoder.Save(memoryStream);

                var decoder = await BitmapDecoder.CreateAsync(memoryStream.AsRandomAccessStream());
                var softwareBitmap = await decoder.GetSoftwareBitmapAsync();
                return softwareBitmap;
            }
        }
    }
}
