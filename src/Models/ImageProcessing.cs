/*
 * Pairs one ImageProcessingOperation with its numeric arguments; ImageProcessor reads Args[0] for
 * the contrast, gamma, dilation and resize operations.
 */
using CapCap.Enums;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Generic;

namespace CapCap.Models
{
    /// <summary>
    /// Image processing operation
    /// </summary>
    public partial class ImageProcessing : ObservableObject
    {
        [ObservableProperty]
        private ImageProcessingOperation operation;

        [ObservableProperty]
        private IList<double> args;

        /// <summary>
        /// Passes no arguments, so Args becomes an empty array.
        /// </summary>
        public ImageProcessing() : this(ImageProcessingOperation.None) { }

        public ImageProcessing(ImageProcessingOperation method, params double[] args) : this(method, (IList<double>)args) { }

        public ImageProcessing(ImageProcessingOperation method, IList<double> args)
        {
            Args = args;
            Operation = method;
        }
    }
}
