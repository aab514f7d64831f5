// Stands in for the OpenCvSharp4.WpfExtensions package, which the registry here does not serve; it
// holds only what the program calls. Copies the pixels between a BitmapSource and an 8-bit Mat:
// Gray8 and 1 channel, Bgr24 and 3, Bgra32 / Bgr32 and 4.
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace OpenCvSharp.WpfExtensions;

public static class BitmapSourceConverter
{
    public static Mat ToMat(this BitmapSource source)
    {
        if (source.Format != PixelFormats.Gray8 && source.Format != PixelFormats.Bgr24
            && source.Format != PixelFormats.Bgra32 && source.Format != PixelFormats.Bgr32)
        {
            source = new FormatConvertedBitmap(source, PixelFormats.Bgra32, null, 0);
        }
        var mat = new Mat(source.PixelHeight, source.PixelWidth, MatType.CV_8UC(source.Format.BitsPerPixel / 8));
        source.CopyPixels(Int32Rect.Empty, mat.Data, (int)(mat.Step() * mat.Rows), (int)mat.Step());
        return mat;
    }

    public static BitmapSource ToBitmapSource(this Mat mat)
    {
        var format = mat.Channels() switch
        {
            1 => PixelFormats.Gray8,
            3 => PixelFormats.Bgr24,
            4 => PixelFormats.Bgr32,
            _ => throw new ArgumentException($"{mat.Channels()} channels are not supported."),
        };
        // Step is the distance between rows, so a Mat that is part of a larger one is read row by row as well.
        return BitmapSource.Create(mat.Width, mat.Height, 96, 96, format, null,
            mat.Data, (int)(mat.Step() * mat.Rows), (int)mat.Step());
    }
}
