/*
 * Maps a page key to its page type and to a page instance, which may be null.
 */
using System.Windows.Controls;

namespace CapCap.Contracts.Services;

public interface IPageService
{
    Type GetPageType(string key);

    Page? GetPage(string key);
}
