/*
 * Adds a bindable Gesture attached property to WPF input bindings; a value set or bound in XAML is
 * copied onto the binding's own Gesture through the change callback.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace CapCap.Helpers;

public static class InputBinding
{
    /// <summary>
    /// Defaults to null, and the callback runs only on changes, so the binding's own gesture stays
    /// untouched until a value is assigned.
    /// </summary>
    public static readonly DependencyProperty GestureProperty = DependencyProperty.RegisterAttached(
        name: "Gesture",
        propertyType: typeof(InputGesture),
        ownerType: typeof(InputBinding),
        defaultMetadata: new PropertyMetadata(
            defaultValue: null,
            propertyChangedCallback: OnGestureChanged
            )
        );
    public static InputGesture GetGesture(System.Windows.Input.InputBinding inputBinding)
    {
        return (InputGesture)inputBinding.GetValue(GestureProperty);
    }

    public static void SetGesture(System.Windows.Input.InputBinding inputBinding, InputGesture value)
    {
        inputBinding.SetValue(GestureProperty, value);
    }

    public static void OnGestureChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Attaching the property to anything other than an input binding throws.
        if (d is not System.Windows.Input.InputBinding inputBinding)
            throw new NotImplementedException();

        inputBinding.Gesture = (InputGesture)e.NewValue;
    }
}
