using CapCap.Enums;
using CapCap.Helpers;
using CommunityToolkit.Mvvm.ComponentModel;
using OpenCvSharp;
using OpenCvSharp.WpfExtensions;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using Mat = OpenCvSharp.Mat;
using Rect = System.Windows.Rect;

namespace CapCap.Models
{
    /// <summary>
    /// Image processing class
    /// </summary>
    public partial class ImageProcessor : ObservableObject
    {
        /// <summary>
        /// Pixel value maximum
        /// </summary>
        private const double MaxPixelValue = 255.0;

        /// <summary>
        /// Number of gray levels in a lookup table
        /// </summary>
        private const int NumOfColorSteps = 256;

        /// <summary>
        /// Lock object for the filter
        /// </summary>
        private object _filterLock = new();

        /// <summary>
        /// Original image before processing
        /// </summary>
        [ObservableProperty]
        private BitmapSource beforeImage;

        /// <summary>
        /// Output image after processing
        /// </summary>
        [ObservableProperty]
        private BitmapSource afterImage;

        public ImageFilter Filter { get; private set; }

        /// <summary>
        /// Set the image processing filters to be applied
        /// </summary>
        public void SetFilter(ImageFilter filter)
        {
            lock (_filterLock)
            {
                Filter = filter;
            }
        }

        public void SetupFilter(ImageFilterParameter parameter)
        {
            SetFilter(new ImageFilter(parameter));
        }

        /// <summary>
        /// Freeze original image
        /// </summary>
        public void FreezeBeforeImage()
        {
            if (BeforeImage?.CanFreeze == true)
            {
                BeforeImage.Freeze();
            }
        }

        /// <summary>
        /// Freeze image after image
        /// </summary>
        public void FreezeAfterImage()
        {
            if (AfterImage?.CanFreeze == true)
            {
                AfterImage.Freeze();
            }
        }

        /// <summary>
        /// Capture screenshot and set it as the original image
        /// </summary>
        public void CaptureAndSet(Rect captureArea)
        {
            if (captureArea.Width * captureArea.Height <= 0)
            {
                return;
            }
            using System.Drawing.Bitmap bmp = new System.Drawing.Bitmap((int)captureArea.Width, (int)captureArea.Height);
            using (System.Drawing.Graphics gp = System.Drawing.Graphics.FromImage(bmp))
            {
                // Take a picture
                gp.CopyFromScreen(new System.Drawing.Point((int)captureArea.Left, (int)captureArea.Top), new System.Drawing.Point(0, 0), bmp.Size);
                BeforeImage = bmp.ToBitmapSourceAsync().Result;
            }
        }

        /// <summary>
        /// Execute image processing for assigned image
        /// </summary>
        public void Process()
        {
            lock (_filterLock)
            {
                Process(Filter);
            }
        }

        /// <summary>
        /// Execute image processing for assigned image
        /// </summary>
        /// <param name="filter">Applying image processing methods</param>
        public void Process(ImageFilter filter)
        {
            Process(filter?.Processings);
        }

        /// <summary>
        /// Execute image processing for assigned image
        /// </summary>
        /// <param name="processings">Applying image processing methods</param>
        public void Process(IList<ImageProcessing> processings)
        {
            if (processings == null || processings.Count == 0)
            {
                return;
            }
            Mat beforeMat = BeforeImage.ToMat();

            foreach (var process in processings)
            {
                var processedMat = Process(beforeMat, process);
                beforeMat.Dispose();
                beforeMat = processedMat;
            }
            // Convert to WriteableBitmap for display
            using var afterMat = beforeMat;
            AfterImage = afterMat.ToBitmapSource();
        }

        /// <summary>
        /// Execute image processing for assigned image
        /// </summary>
        /// <param name="srcMat">Original image</param>
        /// <param name="processing">Image process</param>
        public Mat Process(Mat srcMat, ImageProcessing processing)
        {
            switch (processing.Operation)
            {
                case ImageProcessingOperation.GrayScaleConversion:
                    return srcMat.CvtColor(ColorConversionCodes.RGB2GRAY);
                case ImageProcessingOperation.ColorInversion:
                    return ~srcMat;
                case ImageProcessingOperation.ContrastEnhacement:
                case ImageProcessingOperation.GammaCorrection:
                    return srcMat.LUT(CalcLookupTable(processing.Operation, processing.Args[0]));
                case ImageProcessingOperation.BinarizationOtsu:
                    if (IsGrayMat(srcMat))
                    {
                        return srcMat.Threshold(0, MaxPixelValue, ThresholdTypes.Otsu);
                    }
                    break;
                case ImageProcessingOperation.Dilation:
                    using (var kernel = new Mat())
                    {
                        return srcMat.Dilate(kernel, iterations: (int)processing.Args[0]);
                    }
                case ImageProcessingOperation.ResizingBicubic:
                    return srcMat.Resize(new OpenCvSharp.Size(), processing.Args[0], processing.Args[0], InterpolationFlags.Cubic);
            }
            return srcMat.Clone();
        }

        /// <summary>
        /// Judge the image is gray scale
        /// </summary>
        private bool IsGrayMat(Mat srcMat)
        {
            return srcMat.Type() == MatType.CV_8UC1 || srcMat.Type() == MatType.CV_16UC1;
        }

        /// <summary>
        /// Find the output of the sigmoid function
        /// </summary>
        /// <param name="x">Input value in the range 0 to 1</param>
        /// <param name="a">The sigmoid function parameter</param>
        /// <param name="x0">Spread position(0 -> Biased to dark, 1-> Biased to light)</param>
        /// <returns>[0-1]</returns>
        private double Sigmoid(double x, double a, double x0 = 0.5)
        {
            return 1.0 / (1.0 + Math.Exp(-(x - x0) * a));
        }

        /// <summary>
        /// Seek the output of a sigmoid function limited to a certain range
        /// </summary>
        /// <param name="x">Input value in the range 0 to 1</param>
        /// <param name="a">The sigmoid function parameter</param>
        /// <param name="x0">Spread position(0 -> Biased to dark, 1-> Biased to light)</param>
        /// <returns>0 ~ 1</returns>
        private double ScaledSigmoid(double x, double a, double x0 = 0.5)
        {
            double min = Sigmoid(0, a, x0);
            double max = Sigmoid(1, a, x0);
            return (Sigmoid(x, a, x0) - min) / (max - min);
        }

        /// <summary>
        /// Create a table of what to convert a specific image processing method
        /// </summary>
        private byte[] CalcLookupTable(ImageProcessingOperation type, params double[] args)
        {
            byte[] lookupTable = new byte[NumOfColorSteps];
            switch (type)
            {
                // Contrast enhacement
                case ImageProcessingOperation.ContrastEnhacement:
                    for (int i = 0; i < lookupTable.Length; i++)
                    {
                        lookupTable[i] = (byte)(MaxPixelValue * ScaledSigmoid(i / MaxPixelValue, args[0]));
                    }
                    return lookupTable;
                // Gamma correction
                case ImageProcessingOperation.GammaCorrection:
                    for (int i = 0; i < lookupTable.Length; i++)
                    {
                        lookupTable[i] = (byte)(MaxPixelValue * Math.Pow(i / MaxPixelValue, 1.0 / args[0]));
                    }
                    return lookupTable;
                default:
                    return null;
            }
        }
    }
}
