/*
 * xUnit tests for JsonSettingsRepository, each run in a fresh temporary folder. They cover a fresh
 * install, the one-time upgrade of a version-0 file that is written back, and a version-1 file
 * that is left unchanged.
 */
using System.Text.Json;
using Windrop.Data;
using Windrop.Domain;
using Xunit;

namespace Windrop.Tests;

public sealed class JsonSettingsRepositoryTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    [Fact]
    public async Task AFreshInstallLoadsAtVersionOneAndWritesNoFile()
    {
        var settings = await new JsonSettingsRepository(_folder).LoadAsync();

        // Without a file, loading yields version one, not zero, so a new install is never treated
        // as needing the upgrade.
        Assert.Equal(1, settings.RenderQualityVersion);
        Assert.Equal(600, settings.PdfRenderDpi);
        Assert.Equal(BridgeSettings.DefaultSaveFolder, settings.SaveFolder);
        Assert.False(File.Exists(Path.Combine(_folder, "settings.json")));
    }

    [Fact]
    public async Task AFileFromAnOlderBuildLoadsFixedAndIsWrittenBackFixed()
    {
        var store = new JsonSettingsRepository(_folder);
        // The old root spelled in other casing is still expected to be reset, so the match must
        // ignore case.
        var oldRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "WINDROP");
        // Version 0 marks a file from before the upgrade, so loading it should reset the folder
        // and raise DPI 300 to 600.
        await store.SaveAsync(new BridgeSettings { SaveFolder = oldRoot, PdfRenderDpi = 300, RenderQualityVersion = 0 });

        var loaded = await store.LoadAsync();
        // Reading the raw file shows that LoadAsync wrote the upgrade back instead of only
        // returning it.
        var written = JsonSerializer.Deserialize<BridgeSettings>(File.ReadAllText(Path.Combine(_folder, "settings.json")))!;

        foreach (var settings in new[] { loaded, written })
        {
            Assert.Equal(BridgeSettings.DefaultSaveFolder, settings.SaveFolder);
            Assert.Equal(600, settings.PdfRenderDpi);
            Assert.Equal(1, settings.RenderQualityVersion);
        }
    }

    [Fact]
    public async Task AFileAtVersionOneKeepsAChosenDocumentsWindropFolderAndALoweredDpi()
    {
        var store = new JsonSettingsRepository(_folder);
        var chosen = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Windrop");
        // At version one the upgrade has already run, so a user's Documents\Windrop choice and a
        // lower DPI must survive loading.
        await store.SaveAsync(new BridgeSettings { SaveFolder = chosen, PdfRenderDpi = 300, RenderQualityVersion = 1 });

        var settings = await store.LoadAsync();

        Assert.Equal(chosen, settings.SaveFolder);
        Assert.Equal(300, settings.PdfRenderDpi);
    }
}
