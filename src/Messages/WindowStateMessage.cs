/*
 * Carries a new WindowState value between messenger recipients as a typed message.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using System.Windows;

namespace CapCap.Messages;
public class WindowStateMessage : ValueChangedMessage<WindowState>
{
    public WindowStateMessage(WindowState value) : base(value) { }
}
