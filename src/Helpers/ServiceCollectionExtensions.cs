/*
 * Registers an options type bound to a configuration section, plus a singleton writable wrapper
 * that can save changes back to a settings file.
 */
using CapCap.Contracts.Services;
using CapCap.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using System;
using System.Linq;

namespace CapCap.Helpers;

public static class ServiceCollectionExtensions
{
    public static void ConfigureWritable<T>(
        this IServiceCollection services,
        IConfigurationSection section,
        string fileName = "appsettings.json") where T : class, new()
    {
        services.Configure<T>(section);
        services.AddSingleton<IWritableOptions<T>>(provider =>
        {
            // The factory runs on first resolution, and the registered IConfiguration must be a
            // configuration root or this cast throws.
            var configuration = (IConfigurationRoot)provider.GetRequiredService<IConfiguration>();
            var options = provider.GetRequiredService<IOptionsMonitor<T>>();
            // Only the top-level section name is passed on, so a path such as "App:Ui" becomes
            // "App"; the file defaults to appsettings.json.
            return new WritableOptions<T>(options, configuration, section.Path.Split(':').First(), fileName);
        });
    }
}
