/*
 * How a request body row gets its value: a literal, a language, the caption text, or an array or
 * object.
 */
namespace CapCap.Enums;

public enum HttpQueryValueKind
{
    String,
    Number,
    Boolean,
    SourceLanguage,
    TargetLanguage,
    Text,
    Array,
    Object,
}
