/*
 * Checks how ImageFilter turns an ImageFilterParameter into its processing steps. A parameter with
 * every option set gives one step per option, in a fixed order. A default parameter, or one whose
 * numeric values are all zero, gives no steps.
 */
using CapCap.Enums;
using CapCap.Models;

namespace CapCap.Tests;

/// <summary>
/// The rule that turns a preset's image parameters into the processing steps of a caption's capture.
/// </summary>
public class ImageFilterTests
{
    /// <summary>
    /// Reduces each processing to its operation and its arguments as an array, the same shape the
    /// expected values are written in.
    /// </summary>
    private static IEnumerable<(ImageProcessingOperation, double[])> Steps(ImageFilterParameter parameter)
        => new ImageFilter(parameter).Processings.Select(p => (p.Operation, p.Args.ToArray()));

    [Fact]
    public void EnabledParametersGiveTheStepsInProcessingOrder()
    {
        var parameter = new ImageFilterParameter
        {
            IsEnabledGrayScale = true,
            Contrust = 5,
            Gamma = 0.5,
            IsEnabledColorInversion = true,
            DilateIterations = 1,
            IsEnabledOtsu = true,
            ScaleFactor = 2,
        };

        // Each enabled flag gives a step with no arguments, and each numeric value becomes the
        // single argument of its step; for example, Contrust 5 gives ContrastEnhacement with [5].
        Assert.Equal(new (ImageProcessingOperation, double[])[]
        {
            (ImageProcessingOperation.GrayScaleConversion, []),
            (ImageProcessingOperation.ContrastEnhacement, [5]),
            (ImageProcessingOperation.GammaCorrection, [0.5]),
            (ImageProcessingOperation.ColorInversion, []),
            (ImageProcessingOperation.Dilation, [1]),
            (ImageProcessingOperation.BinarizationOtsu, []),
            (ImageProcessingOperation.ResizingBicubic, [2]),
        }, Steps(parameter));
    }

    [Fact]
    public void ThresholdsLeaveOutTheOtherSteps()
    {
        Assert.Empty(Steps(new ImageFilterParameter()));
        // Zero for each numeric value counts as off, the same as the defaults, so none of these
        // values adds a step.
        Assert.Empty(Steps(new ImageFilterParameter { Contrust = 0, Gamma = 0, DilateIterations = 0, ScaleFactor = 0 }));
    }
}
