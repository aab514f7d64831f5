/*
 * Holds the observable settings from which ImageFilter builds its steps: switches for grayscale,
 * inversion and Otsu, and numeric values for contrast, gamma, dilation iterations and scale
 * factor.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace CapCap.Models
{
    public partial class ImageFilterParameter : ObservableObject
    {
        [ObservableProperty]
        private bool isEnabledGrayScale;

        [ObservableProperty]
        private double contrust;

        [ObservableProperty]
        private double gamma;

        [ObservableProperty]
        private bool isEnabledColorInversion;

        [ObservableProperty]
        private int dilateIterations;

        [ObservableProperty]
        private bool isEnabledOtsu;

        [ObservableProperty]
        private double scaleFactor;

        /// <summary>
        /// Every numeric setting starts at -1 and every switch at false, so a default instance
        /// yields an ImageFilter with no steps.
        /// </summary>
        public ImageFilterParameter()
        {
            IsEnabledGrayScale = false;
            Contrust = -1;
            Gamma = -1;
            IsEnabledColorInversion = false;
            DilateIterations = -1;
            IsEnabledOtsu = false;
            ScaleFactor = -1;
        }

        /// <summary>
        /// Copies all seven values through the generated properties, so each copied property raises
        /// its change notification.
        /// </summary>
        public ImageFilterParameter(ImageFilterParameter parameter)
        {
            IsEnabledGrayScale = parameter.IsEnabledGrayScale;
            Contrust = parameter.Contrust;
            Gamma = parameter.Gamma;
            IsEnabledColorInversion = parameter.IsEnabledColorInversion;
            DilateIterations = parameter.DilateIterations;
            IsEnabledOtsu = parameter.IsEnabledOtsu;
            ScaleFactor = parameter.ScaleFactor;
        }
    }
}
