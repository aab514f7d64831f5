/*
 * Raises ContentChanged for clipboard changes; it is started and stopped asynchronously.
 */
namespace CapCap.Contracts.Services;

public interface IClipboardService
{
    event EventHandler? ContentChanged;

    Task StartupAsync();

    Task StopAsync();
}
