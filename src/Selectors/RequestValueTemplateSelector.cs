/*
 * Picks the editor template for an HTTP request body row from its value kind. Number, Array and
 * Object all use the number template, while String and Boolean get their own. Any other kind falls
 * back to the other template.
 */
using CapCap.Enums;
using CapCap.Models;
using System.Windows;
using System.Windows.Controls;

namespace CapCap.Selectors;
internal class RequestValueTemplateSelector : DataTemplateSelector
{
    public DataTemplate? IsNumberTemplate { get; set; }
    public DataTemplate? IsStringTemplate { get; set; }
    public DataTemplate? IsBooleanTemplate { get; set; }
    public DataTemplate? IsOtherTemplate { get; set; }

    public override DataTemplate? SelectTemplate(object item, DependencyObject container)
    {
        // An item that is not an HttpRequestBody yields null here and drops to the fallback
        // template.
        if ((item as HttpRequestBody)?.ValueKind is HttpQueryValueKind solution)
        {
            return solution switch
            {
                HttpQueryValueKind.Number => IsNumberTemplate,
                HttpQueryValueKind.String => IsStringTemplate,
                HttpQueryValueKind.Boolean => IsBooleanTemplate,
                HttpQueryValueKind.Array => IsNumberTemplate,
                HttpQueryValueKind.Object => IsNumberTemplate,
                _ => IsOtherTemplate,
            };
        }
        return IsOtherTemplate;
    }
}
