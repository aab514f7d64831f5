/*
 * Chooses how a response body key is edited. Entries flagged as array indexes get the number
 * template; every other item, including objects that are not HttpResponseBody, gets the string
 * template.
 */
using CapCap.Models;
using System.Windows;
using System.Windows.Controls;

namespace CapCap.Selectors;
internal class ResponseKeyTemplateSelector : DataTemplateSelector
{
    public DataTemplate? IsNumberTemplate { get; set; }
    public DataTemplate? IsStringTemplate { get; set; }

    public override DataTemplate? SelectTemplate(object item, DependencyObject container)
    {
        if (item is HttpResponseBody { IsArrayIndex: true })
        {
            return IsNumberTemplate;
        }

        return IsStringTemplate;
    }
}
