/*
 * Sources of translation: the default, an HTTP POST API, or the clipboard.
 */
namespace CapCap.Enums;

public enum TranslatorType
{
    Default,
    HttpPost,
    Clipboard,
}
