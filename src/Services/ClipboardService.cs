/*
 * Relays Windows clipboard change notifications as its own ContentChanged event, with itself as
 * sender. StartupAsync starts the clipboard translator task before subscribing, and StopAsync
 * undoes both in reverse order; neither awaits real work.
 */
using CapCap.Contracts.Services;
using CapCap.Models;
using Windows.ApplicationModel.DataTransfer;

namespace CapCap.Services;

public class ClipboardService : IClipboardService
{
    public event EventHandler? ContentChanged;

    public async Task StartupAsync()
    {
        TexTraClipboardTranslator.ClipboardTaskStart(this);
        Clipboard.ContentChanged += OnContentChanged;
        await Task.CompletedTask;
    }

    public async Task StopAsync()
    {
        Clipboard.ContentChanged -= OnContentChanged;
        TexTraClipboardTranslator.ClipboardTaskStop();
        await Task.CompletedTask;
    }

    protected void OnContentChanged(object? sender, object? e) => ContentChanged?.Invoke(this, EventArgs.Empty);
}
