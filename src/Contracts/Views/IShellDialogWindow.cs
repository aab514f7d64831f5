/*
 * A modal window whose frame hosts the pages of a dialog.
 */
using System.Windows.Controls;

namespace CapCap.Contracts.Views;

public interface IShellDialogWindow
{
    Frame GetDialogFrame();

    bool? ShowDialog();
}
