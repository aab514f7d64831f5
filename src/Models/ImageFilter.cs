/*
 * Builds an ordered list of image-processing steps from an ImageFilterParameter, where only the
 * settings that are switched on or hold a usable value become steps. The order of the Add calls
 * fixes the order in which ImageProcessor applies them: grayscale, contrast, gamma, inversion,
 * dilation, Otsu binarization, then bicubic resize.
 */
using CapCap.Enums;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace CapCap.Models
{
    /// <summary>
    /// An image processing filter consisting of multiple image processing steps.
    /// </summary>
    public partial class ImageFilter : ObservableObject
    {
        /// <summary>
        /// Image processings
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ImageProcessing> processings;

        /// <summary>
        /// Starts with no steps, so ImageProcessor returns from Process without touching any image.
        /// </summary>
        public ImageFilter()
        {
            Processings = new ObservableCollection<ImageProcessing>();
        }

        public ImageFilter(ImageFilterParameter parameter)
        {
            Processings = new ObservableCollection<ImageProcessing>();
            if (parameter.IsEnabledGrayScale)
            {
                Processings.Add(new ImageProcessing(ImageProcessingOperation.GrayScaleConversion));
            }
            // A numeric setting switches its step on only when above zero, so the default of -1
            // leaves it out; for example, Contrust 10 adds a contrast step with argument 10.
            if (parameter.Contrust > 0)
            {
                Processings.Add(new ImageProcessing(ImageProcessingOperation.ContrastEnhacement, parameter.Contrust));
            }
            if (parameter.Gamma > 0)
            {
                Processings.Add(new ImageProcessing(ImageProcessingOperation.GammaCorrection, parameter.Gamma));
            }
            if (parameter.IsEnabledColorInversion)
            {
                Processings.Add(new ImageProcessing(ImageProcessingOperation.ColorInversion));
            }
            // Dilation needs at least one iteration, and the count is stored as a double argument,
            // so 3 becomes 3.0.
            if (parameter.DilateIterations >= 1)
            {
                Processings.Add(new ImageProcessing(ImageProcessingOperation.Dilation, parameter.DilateIterations));
            }
            if (parameter.IsEnabledOtsu)
            {
                Processings.Add(new ImageProcessing(ImageProcessingOperation.BinarizationOtsu));
            }
            // The factor becomes both the horizontal and the vertical scale of the resize.
            if (parameter.ScaleFactor > 0)
            {
                Processings.Add(new ImageProcessing(ImageProcessingOperation.ResizingBicubic, parameter.ScaleFactor));
            }
        }
    }
}
