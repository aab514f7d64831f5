/*
 * Holds one caption preset as observable settings split into capture, translator and caption
 * display parts, with JSON converters for the WPF font and color types. Each settings class has a
 * default constructor with starting values and a copy constructor. CaptionPreset's copy
 * constructor uses these to build a copy whose nested settings objects are new instances, so
 * editing the copy leaves the source preset untouched. Passing null to that constructor gives the
 * same result as the default one.
 */
using CapCap.Enums;
using CapCap.Converters;

using CommunityToolkit.Mvvm.ComponentModel;

using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Media;

namespace CapCap.Models {
    public partial class CaptionPreset : ObservableObject {

        [ObservableProperty]
        private long id;

        [ObservableProperty]
        private string name;

        #region CaptureSettings

        [ObservableProperty]
        private CaptureSettings captureSettings;

        #endregion

        #region TranslatorSettings

        [ObservableProperty]
        private TranslatorSettings translatorSettings;

        #endregion

        #region CaptionSettings

        [ObservableProperty]
        private CaptionSettings captionSettings;
        #endregion

        #region Constructors

        public CaptionPreset() {
            // The current UTC tick count serves as the ID, so presets created within the same tick
            // would share one.
            Id = DateTime.UtcNow.Ticks;
            Name = string.Empty;
            CaptureSettings = new CaptureSettings();
            TranslatorSettings = new TranslatorSettings();
            CaptionSettings = new CaptionSettings();
        }

        public CaptionPreset(CaptionPreset? preset) {
            if (preset is not null) {
                // The ID is kept rather than regenerated, so the copy has the same identity as its
                // source.
                Id = preset.Id;
                Name = preset.Name;
                CaptureSettings = new CaptureSettings(preset.CaptureSettings);
                TranslatorSettings = new TranslatorSettings(preset.TranslatorSettings);
                CaptionSettings = new CaptionSettings(preset.CaptionSettings);
            } else {
                Id = DateTime.UtcNow.Ticks;
                Name = string.Empty;
                CaptureSettings = new CaptureSettings();
                TranslatorSettings = new TranslatorSettings();
                CaptionSettings = new CaptionSettings();
            }
        }

        #endregion
    }

    public partial class CaptionSettings : ObservableObject {
        #region LayoutMode
        [ObservableProperty]
        private LayoutMode mode;

        [ObservableProperty]
        private LayoutOption option;

        /// <summary>
        /// Font and colors are serialized through the named converters rather than by default
        /// member-wise handling.
        /// </summary>
        [JsonConverter(typeof(FontFamilyJsonConverter))]
        public FontFamily FontFamily {
            get => _fontFamily;
            set => SetProperty(ref _fontFamily, value);
        }
        private FontFamily _fontFamily;

        [ObservableProperty]
        private double fontSize;

        [ObservableProperty]
        private double outlineThickness;

        [JsonConverter(typeof(ColorJsonConverter))]
        public Color Background {
            get => _background;
            set => SetProperty(ref _background, value);
        }
        private Color _background;

        [JsonConverter(typeof(ColorJsonConverter))]
        public Color Foreground {
            get => _foreground;
            set => SetProperty(ref _foreground, value);
        }
        private Color _foreground;

        [JsonConverter(typeof(ColorJsonConverter))]
        public Color Outline {
            get => _outline;
            set => SetProperty(ref _outline, value);
        }
        private Color _outline;
        #endregion

        #region Constructors

        public CaptionSettings() {
            Mode = LayoutMode.Text;
            // Option is a flag set; both flags start on.
            Option = LayoutOption.ParagraphDistance | LayoutOption.InsertBlank;
            FontFamily = SystemFonts.MessageFontFamily;
            FontSize = SystemFonts.MessageFontSize;
            // Outline thickness grows slowly with font size: a font size of 12 gives about 1.08.
            OutlineThickness = Math.Log10(FontSize);
            // ARGB hex: black with alpha 0x1F out of 0xFF, about 12% opaque, so text sits on a
            // faint shade.
            Background = (Color) ColorConverter.ConvertFromString("#1F000000");
            Foreground = Colors.White;
            Outline = Colors.Black;
        }

        public CaptionSettings(CaptionSettings settings) {
            Mode = settings.Mode;
            Option = settings.Option;
            // A new FontFamily is built from the source name instead of sharing the instance.
            FontFamily = new FontFamily(settings.FontFamily.Source);
            FontSize = settings.FontSize;
            OutlineThickness = settings.OutlineThickness;
            Background = settings.Background;
            Foreground = settings.Foreground;
            Outline = settings.Outline;
        }
        #endregion
    }

    public partial class CaptureSettings : ObservableObject {
        #region ScreenshotMode
        [ObservableProperty]
        private ScreenshotMode mode;
        #endregion


        #region Constructors

        public CaptureSettings() {
            // Defaults to ScreenshotMode.OneShot with no image filter.
            Mode = ScreenshotMode.OneShot;
            FilterType = ImageFilterType.None;
        }

        public CaptureSettings(CaptureSettings settings) {
            Mode = settings.Mode;
            FilterType = settings.FilterType;
        }

        #endregion

        #region ImageFilterType

        [ObservableProperty]
        private ImageFilterType filterType;

        #endregion
    }
}
