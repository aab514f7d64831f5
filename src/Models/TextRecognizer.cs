/*
 * Turns a bitmap into text with the Windows OCR engine and joins the recognized lines according to
 * a layout mode. A factory returns an instance only when the engine exists for the language.
 * RecognizeAsync passes the engine result to ParseResult, which either joins lines plainly or
 * measures each gap between neighbouring line boxes. A fixed sequence of passes then marks each
 * gap as break, continuation or undecided. The finished string is published through
 * RecognizedText.
 */
using CapCap.Enums;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using Windows.Globalization;
using Windows.Graphics.Imaging;
using Windows.Media.Ocr;

namespace CapCap.Models;

public partial class TextRecognizer : ObservableObject
{
    public bool HasValidOcrEngine => _ocrEngine is not null;

    public Language RecognizerLanguage => _ocrEngine.RecognizerLanguage;

    [ObservableProperty]
    private string recognizedText = string.Empty;

    private readonly OcrEngine _ocrEngine;

    private TextRecognizer(Language language)
    {
        _ocrEngine = OcrEngine.TryCreateFromLanguage(language);
    }

    /// <summary>
    /// Callers that get a non-null result can rely on the engine existing.
    /// </summary>
    public static TextRecognizer? TryCreateFromLanguage(Language language)
    {
        var textRecognizer = new TextRecognizer(language);
        
        return textRecognizer.HasValidOcrEngine ? textRecognizer : null;
    }

    public async Task RecognizeAsync(SoftwareBitmap softwareBitmap, LayoutMode layoutMode, LayoutOption layoutOption)
    {
        // A COMException from the engine is swallowed, so RecognizedText keeps its previous value.
        try
        {
            var result = await _ocrEngine.RecognizeAsync(softwareBitmap);

            ParseResult(result, layoutMode, layoutOption);                
        }
        catch (COMException) { }
    }

    /// <summary>
    /// Median takes the lower middle element: with four values the index is (4 - 1) / 2 = 1, the
    /// second smallest. On a mode tie the group met first wins, because OrderByDescending keeps
    /// input order.
    /// </summary>
    private RepresentativeValue CalcRepresentativeVale<T>(IEnumerable<T> list, Func<T, double> get)
    {
        var Mean = list.Count() > 0 ? list.Average(get) : 0;
        var Median = get(list.OrderBy(get).ElementAtOrDefault((list.Count() - 1) / 2));
        var Mode = list.GroupBy(get).OrderByDescending(g => g.Count()).Select(g => g.Key).FirstOrDefault();

        return new RepresentativeValue(Mean, Median, Mode);
    }

    private record RepresentativeValue(double Mean, double Median, double Mode);

    private List<Rect> CalcLineRects(OcrResult result)
    {
        var lineRects = new List<Rect>();
        
        foreach (OcrLine line in result.Lines)
        {
            double left = double.MaxValue, right = double.MinValue, top = double.MaxValue, bottom = double.MinValue;

            foreach (OcrWord word in line.Words)
            {
                left = Math.Min(left, word.BoundingRect.Left);
                right = Math.Max(right, word.BoundingRect.Right);
                top = Math.Min(top, word.BoundingRect.Top);
                bottom = Math.Max(bottom, word.BoundingRect.Bottom);
            }

            lineRects.Add(new Rect(left, top, right - left, bottom - top));
        }

        return lineRects;
    }

    private double CalcLineSpacing(Rect current, Rect next, bool IsTopToTop = true)
    {
        return IsTopToTop ? next.Top - current.Top : next.Bottom - current.Bottom;
    }

    private double CalcLeading(Rect current, Rect next)
    {
        return next.Top - current.Bottom;
    }

    /// <summary>
    /// A gap under 2 means the lines nearly touch, so they are treated as one paragraph.
    /// </summary>
    private bool IsSmallLeading(double leading)
    {
        const int thresholdValue = 2;

        return leading < thresholdValue;
    }

    /// <summary>
    /// Describes the gap after line i: Height of line i, with Leading and LineSpacing measured to
    /// line i + 1.
    /// </summary>
    private struct LineValue
    {
        public double Height { get; set; }
        public double Leading { get; set; }
        public double LineSpacing { get; set; }
        public double LSdivHeight
        {
            get
            {
                return LineSpacing / Height;
            }
        }
    }

    /// <summary>
    /// Seeds flags, where flags[i] true means a break after line i, false a continuation and null
    /// undecided. An entry becomes a continuation when its height and its spacing are both within
    /// 5% of the previous entry's, e.g. heights 20 and 21: Math.Round(20 * 1.05) = 21 and 21 &lt;=
    /// 21.
    /// </summary>
    private void FirstPass(List<LineValue> lineValues, List<bool?> flags)
    {
        var threshold = 1.05;

        if (IsSmallLeading(lineValues.First().Leading))
        {
            flags[0] = false;
        }

        for (var index = 1; index < lineValues.Count; index++)
        {
            if (flags[index] is not null) continue;

            if (IsSmallLeading(lineValues[index].Leading))
            {
                flags[index] = false;

                continue;
            }

            var lst = lineValues.GetRange(index - 1, 2);

            var max = lst.Max(x => x.Height);
            var min = lst.Min(x => x.Height);

            if (max <= Math.Round(min * threshold))
            {
                max = lst.Max(x => x.LineSpacing);
                min = lst.Min(x => x.LineSpacing);

                if (max <= Math.Round(min * threshold))
                {
                    flags[index] = false;
                }
            }
        }
    }

    /// <summary>
    /// Keeps a run of spacings from consecutive continuations and re-judges each later entry
    /// against the run average: with run 24, 24 and spacing 30, 30 / 24 = 1.25 &gt; 1.2 gives a
    /// break and clears the run. A break or undecided entry also ends the run.
    /// </summary>
    private void ForwardPass(List<LineValue> lineValues, List<bool?> flags, double alpha)
    {
        var lst = new List<double>();

        if (flags.First() == false)
        {
            lst.Add(lineValues.First().LineSpacing);
        }

        for (var index = 1; index < lineValues.Count; index++)
        {
            if (flags[index] == true)
            {
                lst.Clear();
            }

            if (lst.Count > 0)
            {
                var scaleFactor = lineValues[index].LineSpacing / lst.Average();

                flags[index] = scaleFactor > alpha;
            }

            if (flags[index] == false)
            {
                lst.Add(lineValues[index].LineSpacing);
            }
            else
            {
                lst.Clear();
            }
        }
    }

    /// <summary>
    /// Mirrors ForwardPass from the end, so entries before the first continuation run are also
    /// compared with a run.
    /// </summary>
    private void BackwardPass(List<LineValue> lineValues, List<bool?> flags, double alpha)
    {
        var lst = new List<double>();

        if (flags.Last() == false)
        {
            lst.Add(lineValues.Last().LineSpacing);
        }

        for (var index = lineValues.Count - 2; index >= 0; index--)
        {
            if (flags[index] == true)
            {
                lst.Clear();
            }

            if (lst.Count > 0)
            {
                var scaleFactor = lineValues[index].LineSpacing / lst.Average();

                flags[index] = scaleFactor > alpha;
            }

            if (flags[index] == false)
            {
                lst.Add(lineValues[index].LineSpacing);
            }
            else
            {
                lst.Clear();
            }
        }
    }

    /// <summary>
    /// Only undecided entries are judged, against the smaller of median and mode: median 24, mode
    /// 22, spacing 28 gives 28 / 22 ≈ 1.27 &gt; 1.2, a break.
    /// </summary>
    private void StatisticPass(
        List<LineValue> lineValues, List<bool?> flags, double alpha)
    {
        var lineSpacingValue = CalcRepresentativeVale(lineValues, x => x.LineSpacing);

        for (var index = 0; index < lineValues.Count; index++)
        {
            if (flags[index] is null)
            {
                var scaleFactor = lineValues[index].LineSpacing / Math.Min(lineSpacingValue.Median, lineSpacingValue.Mode);

                flags[index] = scaleFactor > alpha;
            }
        }
    }

    /// <summary>
    /// Runs last so nearly touching lines stay joined whatever the earlier passes decided.
    /// </summary>
    private void LastPass(List<LineValue> lineValues, List<bool?> flags)
    {
        for (var index = 0; index < lineValues.Count; index++)
        {
            if (IsSmallLeading(lineValues[index].Leading))
            {
                flags[index] = false;
            }
        }
    }

    private void ParseResult(OcrResult result, LayoutMode layoutMode, LayoutOption layoutOption)
    {
        var recognizedText = string.Empty;

        if (layoutMode == LayoutMode.Item)
        {
            recognizedText = string.Join("\n", result.Lines.Select(line => line.Text));
        }
        else if (layoutMode == LayoutMode.Manual && !layoutOption.HasFlag(LayoutOption.ParagraphDistance))
        {
            // Manual mode without ParagraphDistance keeps the engine's own text, trimmed.
            recognizedText = result.Text.Trim();                
        }
        else if (result.Lines.Count < 2)
        {
            recognizedText = result.Text.Trim();
        }
        else
        {
            var builder = new System.Text.StringBuilder(result.Lines[0].Text);
            // Breaks become a blank line with InsertBlank and a single newline otherwise;
            // continuations are joined with a space.
            var paragraphDistance = layoutOption.HasFlag(LayoutOption.InsertBlank) ? "\n\n" : "\n";

            var layoutRects = CalcLineRects(result);

            var lineValues = new List<LineValue>();

            // One entry per neighbouring pair, so lineValues has one element fewer than the lines.
            for (var index = 0; index < layoutRects.Count - 1; index++)
            {
                lineValues.Add(new LineValue
                {
                    Height = layoutRects[index].Height,
                    Leading = CalcLeading(layoutRects[index], layoutRects[index + 1]),
                    LineSpacing = CalcLineSpacing(layoutRects[index], layoutRects[index + 1])
                });
            }

            var flags = new bool?[lineValues.Count].ToList();

            // Order matters: FirstPass seeds, the directional passes spread from continuation
            // runs, StatisticPass fills the rest and LastPass overrides.
            FirstPass(lineValues, flags);
            ForwardPass(lineValues, flags, 1.2);
            BackwardPass(lineValues, flags, 1.2);
            StatisticPass(lineValues, flags, 1.2);

            LastPass(lineValues, flags);

            for (var index = 0; index < lineValues.Count; index++)
            {
                // Entry index lies between lines index and index + 1, so its separator goes before
                // line index + 1.
                builder.Append(flags[index] == true ? paragraphDistance : " ")
                    .Append(result.Lines[index + 1].Text);
            }

            recognizedText = builder.ToString();
        }

        // Assigned once through the generated property, so observers see only the finished string.
        RecognizedText = recognizedText;
    }
}
