/*
 * Tests IWritableOptions as ConfigureWritable registers it over a JSON file in the application
 * directory. Each test writes or copies its own file, builds a configuration over it, registers
 * the options in a fresh service collection and resolves them. UpdateAsync then applies a change
 * to the section and saves it. The tests check that other sections survive a save, that the new
 * values are read back, that layered samples remain, and that an unknown section throws without
 * writing.
 */
using CapCap.Contracts.Services;
using CapCap.Helpers;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace CapCap.Tests;

/// <summary>
/// Saving the settings: WritableOptions as ConfigureWritable registers it over a JSON file in the
/// application directory.
/// </summary>
public class WritableOptionsTests : IDisposable
{
    /// <summary>
    /// Bound from the AppConfig section that Options writes; its two properties match the keys
    /// there.
    /// </summary>
    public class Section
    {
        public long DefaultPresetID { get; set; }
        public string Name { get; set; } = string.Empty;
    }

    /// <summary>
    /// Shape of the shipped AppConfig section used by the sample test, with caption configurations
    /// keyed by strings such as "11".
    /// </summary>
    public class Presets
    {
        public Dictionary<string, Config> CaptionConfigs { get; set; } = new();
    }

    public class Config
    {
        public Preset Preset { get; set; } = new();
    }

    public class Preset
    {
        public long Id { get; set; }
    }

    /// <summary>
    /// A new GUID per test-class instance gives each test its own file, and Dispose deletes that
    /// file afterwards.
    /// </summary>
    private readonly string _fileName = $"writable-{Guid.NewGuid():N}.json";
    private string FilePath => Path.Combine(AppContext.BaseDirectory, _fileName);

    public void Dispose() => File.Delete(FilePath);

    private IWritableOptions<Section> Options(string sectionName)
    {
        // The Other section exists only to show that a save leaves untouched the sections it does
        // not own.
        File.WriteAllText(FilePath, """{ "Other": { "Keep": "as read" }, "AppConfig": { "DefaultPresetID": 1, "Name": "old" } }""");
        return Writable<Section>(new ConfigurationBuilder().SetBasePath(AppContext.BaseDirectory).AddJsonFile(_fileName).Build(), sectionName);
    }

    private IWritableOptions<T> Writable<T>(IConfigurationRoot configuration, string sectionName) where T : class, new()
    {
        var services = new ServiceCollection();
        services.AddSingleton<IConfiguration>(configuration);
        services.ConfigureWritable<T>(configuration.GetSection(sectionName), _fileName);
        return services.BuildServiceProvider().GetRequiredService<IWritableOptions<T>>();
    }

    [Fact]
    public async Task UpdateRewritesOnlyItsSectionAndIsReadBack()
    {
        var options = Options("AppConfig");
        var read = options.Value;
        Assert.Equal(1, read.DefaultPresetID);

        await options.UpdateAsync(section => { section.DefaultPresetID = 42; section.Name = "新しい"; });

        var written = File.ReadAllText(FilePath);
        Assert.Contains("\"Keep\": \"as read\"", written);
        Assert.Contains("\"Name\": \"新しい\"", written);
        // Reading the file through a new configuration shows the value reached the disk, not just
        // the cached options.
        Assert.Equal(42, new ConfigurationBuilder().AddJsonFile(FilePath).Build().GetValue<long>("AppConfig:DefaultPresetID"));
        // The options monitor binds the rewritten file anew.
        Assert.NotSame(read, options.Value);
        Assert.Equal(42, options.Value.DefaultPresetID);
    }

    [Fact]
    public async Task TheShippedSamplesStayAfterASave()
    {
        // The shipped files, layered as the host reads them: the samples stand in samples.json,
        // which is never written, and a save writes only the presets above the sample IDs.
        File.Copy(Path.Combine(AppContext.BaseDirectory, "appsettings.json"), FilePath);
        var options = Writable<Presets>(new ConfigurationBuilder().SetBasePath(AppContext.BaseDirectory)
            .AddJsonFile(_fileName).AddJsonFile("samples.json").Build(), "AppConfig");
        Assert.Equal(["1", "2"], options.Value.CaptionConfigs.Keys.Order());

        await options.UpdateAsync(section => section.CaptionConfigs = new() { ["11"] = new() { Preset = new() { Id = 11 } } });

        Assert.DoesNotContain("Sample", File.ReadAllText(FilePath));
        // The saved "11" merges with "1" and "2" from the samples layer, so the keys in string
        // order are 1, 11, 2.
        Assert.Equal(["1", "11", "2"], options.Value.CaptionConfigs.Keys.Order());
        Assert.Equal(11, options.Value.CaptionConfigs["11"].Preset.Id);
    }

    [Fact]
    public async Task AMissingSectionThrowsAndLeavesTheFile()
    {
        var options = Options("Missing");
        var before = File.ReadAllText(FilePath);

        // The file has no Missing section, so the update throws ArgumentException, and the next
        // comparison shows the file is unchanged.
        await Assert.ThrowsAsync<ArgumentException>(() => options.UpdateAsync(section => section.Name = "changed"));

        Assert.Equal(before, File.ReadAllText(FilePath));
    }
}
