/*
 * Plain data shapes for application configuration: caption presets with optional HTTP posting and
 * image filter parameters, plus named hotkey settings, all keyed by string.
 */
namespace CapCap.Models {
    public class CaptionConfig {
        public CaptionPreset Preset { get; set; } = null!;
        public HttpPostConfiguration? HttpPost { get; set; }
        public ImageFilterParameter? ImgParam { get; set; }
    }

    public class AppConfig {
        public string PrivacyStatement { get; set; } = null!;
        public long DefaultPresetID { get; set; }
        public Dictionary<string, CaptionConfig> CaptionConfigs { get; set; } = null!;
        public Dictionary<string, HotkeyConfig> HotkeyConfigs { get; set; } = null!;
    }
}
