/*
 * Lets XAML obtain every value of an enum type by returning Enum.GetValues for the type given in
 * markup.
 */
using System;
using System.Windows.Markup;

namespace CapCap.Helpers
{
    public class EnumListExtension : MarkupExtension
    {
        private readonly Type _enumType;

        public EnumListExtension(Type type)
        {
            _enumType = type;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Enum.GetValues(_enumType);
        }
    }
}
