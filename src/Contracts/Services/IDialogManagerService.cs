/*
 * Opens the dialog for a key, which may be null, and returns its nullable result.
 */
namespace CapCap.Contracts.Services;

public interface IDialogManagerService
{
    bool? OpenInDialog(string? key, object? parameter = null);
}
