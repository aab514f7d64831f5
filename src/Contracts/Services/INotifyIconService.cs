/*
 * Holds the action the tray icon runs to exit; App sets it to Shutdown.
 */
namespace CapCap.Contracts.Services;

public interface INotifyIconService
{
    Action? Exit { get; set; }
}
