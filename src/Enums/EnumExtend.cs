/*
 * Maps the program's enums to display or wire text and to translator instances through switch
 * expressions. Each GetTypeName overload throws NotSupportedException for a value it does not
 * list, while GetMIME returns empty text instead. The binding converters use these strings both to
 * show values and, by scanning every enum value, to map text back, so the strings within one enum
 * must stay distinct.
 */
using CapCap.Contracts.Model;
using CapCap.Models;
using System;
using Windows.Globalization;

namespace CapCap.Enums;

public static class EnumExtend
{
    public static string GetMIME(this HttpContentType contentType)
    {
        // Content types without a listed MIME string map to empty text.
        return contentType switch
        {
            HttpContentType.APPLICATION_JSON => "application/json",
            HttpContentType.APPLICATION_FORM => "application/x-www-form-urlencoded",
            _ => string.Empty,
        };
    }

    public static string GetTypeName(this HttpQueryValueKind kind)
    {
        // SourceLanguage and TargetLanguage appear as "source" and "target";
        // HttpQueryValueKindToString matches these exact strings when converting back.
        return kind switch
        {
            HttpQueryValueKind.String => "string",
            HttpQueryValueKind.Number => "number",
            HttpQueryValueKind.Boolean => "boolean",
            HttpQueryValueKind.SourceLanguage => "source",
            HttpQueryValueKind.TargetLanguage => "target",
            HttpQueryValueKind.Text => "text",
            HttpQueryValueKind.Array => "array",
            HttpQueryValueKind.Object => "object",
            _ => throw new NotSupportedException(),
        };
    }

    public static string GetTypeName(this ImageFilterType type)
    {
        return type switch
        {
            ImageFilterType.None => "None",
            ImageFilterType.Basic => "Basic",
            _ => throw new NotSupportedException(),
        };
    }

    public static string GetTypeName(this LayoutMode mode)
    {
        return mode switch
        {
            LayoutMode.TextOnly => "Text",
            LayoutMode.Item => "Item",
            _ => throw new NotSupportedException(),
        };
    }

    public static string GetTypeName(this ScreenshotMode mode)
    {
        return mode switch
        {
            ScreenshotMode.OneShot => "One shot",
            ScreenshotMode.Repeat => "Repeat",
            ScreenshotMode.Overlap => "Overlap",
            _ => throw new NotSupportedException(),
        };
    }

    public static string GetTypeName(this TranslatorType type)
    {
        return type switch
        {
            TranslatorType.Default => "Default",
            TranslatorType.HttpPost => "HTTP POST",
            TranslatorType.Clipboard => "Clipboard",
            _ => throw new NotSupportedException(),
        };
    }

    /// <summary>
    /// Creates a new translator of the chosen kind for each call, giving it the same source and
    /// target language pair; nothing is cached.
    /// </summary>
    public static ICloudTranslator Construct(this TranslatorType type, Language source, Language target)
    {
        return type switch
        {
            TranslatorType.Default => new GoogleFreeAPITranslator(source, target),
            TranslatorType.HttpPost => new HttpPostTranslator(source, target),
            TranslatorType.Clipboard => new TexTraClipboardTranslator(source, target),
            _ => throw new NotSupportedException(),
        };
    }
}
