/*
 * Image processing steps that can be chosen, with None meaning no step.
 */
namespace CapCap.Enums;

public enum ImageProcessingOperation
{
    None,
    GrayScaleConversion,
    ContrastEnhacement,
    GammaCorrection,
    ColorInversion,
    Dilation,
    BinarizationOtsu,
    ResizingBicubic,
}
