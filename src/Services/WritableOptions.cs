/*
 * Exposes an options section's current value and writes changes to that section back into a JSON
 * file in the application directory. UpdateAsync reads the whole file, lets the caller change the
 * current options object, and replaces just that section with the serialized object. It then
 * writes the file and reloads configuration so the monitor picks up the new values; other sections
 * are written back as read.
 */
using CapCap.Contracts.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Unicode;

namespace CapCap.Services;

public class WritableOptions<T> : IWritableOptions<T> where T : class, new()
{
    private readonly IOptionsMonitor<T> _monitor;
    private readonly IConfigurationRoot _configuration;
    private readonly string _sectionName;
    private readonly string _fileName;
    private static JsonSerializerOptions? _serializerOptions;
    /// <summary>
    /// Built lazily and shared by all instances: every Unicode range is written unescaped, comments
    /// are skipped on read, output is indented, null properties are omitted and reference cycles
    /// are ignored.
    /// </summary>
    private static JsonSerializerOptions SerializerOptions => _serializerOptions ??= new()
    {
        Encoder = JavaScriptEncoder.Create(UnicodeRanges.All),
        ReadCommentHandling = JsonCommentHandling.Skip,
        WriteIndented = true,
        ReferenceHandler = ReferenceHandler.IgnoreCycles,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
    };

    public T Value => _monitor.CurrentValue;

    public WritableOptions(IOptionsMonitor<T> monitor, IConfigurationRoot configuration, string sectionName, string fileName)
    {
        _monitor = monitor;
        _configuration = configuration;
        _sectionName = sectionName;
        _fileName = fileName;
    }

    public async Task UpdateAsync(Action<T> applyChanges)
    {
        var fileContents = await File.ReadAllTextAsync(Path.Combine(AppContext.BaseDirectory, _fileName));
        var jsonDictionary = JsonSerializer.Deserialize<Dictionary<string, object>>(fileContents, SerializerOptions) ?? throw new InvalidOperationException($"Can not deserialize: {_fileName}");
        // A section missing from the file throws before any change is applied, so UpdateAsync
        // never adds a new top-level section.
        if (!jsonDictionary.ContainsKey(_sectionName)) { throw new ArgumentException($"Section[{_sectionName}] doesn't exist"); }

        // applyChanges changes the monitor's current instance in place, so the change is visible
        // through Value even if writing the file then fails.
        applyChanges(Value);

        var sectionJson = JsonSerializer.Serialize(Value, SerializerOptions);
        // The object is turned into a JsonElement so the dictionary holds plain JSON. Because the
        // file is rewritten from the parsed dictionary, any comments in it are dropped.
        jsonDictionary[_sectionName] = JsonSerializer.Deserialize<JsonElement>(sectionJson, SerializerOptions)!;

        await File.WriteAllTextAsync(Path.Combine(AppContext.BaseDirectory, _fileName), JsonSerializer.Serialize(jsonDictionary, SerializerOptions));
        // Reload makes the configuration providers read the file again, which raises the change
        // notifications the options monitor uses to refresh CurrentValue.
        _configuration.Reload();
    }
}
