using System.Text.Json;
using Windrop.Domain;

namespace Windrop.Data;

public sealed class JsonSettingsRepository : ISettingsRepository
{
    private static readonly JsonSerializerOptions Options = new() { WriteIndented = true };
    private readonly string _filePath;

    public JsonSettingsRepository(string appDataDirectory)
    {
        _filePath = Path.Combine(appDataDirectory, "settings.json");
    }

    public async Task<BridgeSettings> LoadAsync(CancellationToken cancellationToken = default)
    {
        // A missing file means a fresh install. The marker is set to 1 here, so neither fix
        // below runs on new settings.
        if (!File.Exists(_filePath))
        {
            return new BridgeSettings
            {
                // Brand-new installs run the high-quality PDF render.
                RenderQualityVersion = 1
            };
        }

        BridgeSettings result;
        // FileShare.Delete lets a concurrent SaveAsync replace the file while it is read.
        await using (var stream = new FileStream(_filePath, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete))
        {
            result = await JsonSerializer.DeserializeAsync<BridgeSettings>(stream, Options, cancellationToken) ?? new BridgeSettings();
        }

        // One-time fix for a persisted save location: when the configured folder is
        // exactly Documents\Windrop in a file from before the version marker, it is reset to
        // BridgeSettings.DefaultSaveFolder. Any other folder, or one the user chooses later, is
        // left untouched.
        bool migrated = false;
        string autoSaveRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Windrop");
        // Both paths are made absolute and compared case-insensitively, so relative or differently
        // cased forms of the same folder still match.
        if (result.RenderQualityVersion < 1 && string.Equals(
            Path.GetFullPath(result.SaveFolder),
            Path.GetFullPath(autoSaveRoot),
            StringComparison.OrdinalIgnoreCase))
        {
            result.SaveFolder = BridgeSettings.DefaultSaveFolder;
            migrated = true;
        }

        // One-time quality upgrade: settings files from older builds get the current
        // default DPI. The version marker makes this run exactly once; afterwards a
        // user who chooses to lower the DPI keeps their choice.
        if (result.RenderQualityVersion < 1)
        {
            result.PdfRenderDpi = 600;
            result.RenderQualityVersion = 1;
            migrated = true;
        }

        if (migrated)
        {
            // Corrected values are written back so neither fix repeats on the next load. Nothing
            // is written when no change was made.
            await SaveAsync(result, cancellationToken);
        }

        return result;
    }

    /// <summary>
    /// Serializing into a temporary file and then replacing the target means a failed or cancelled
    /// write leaves the previous settings.json intact.
    /// </summary>
    public async Task SaveAsync(BridgeSettings settings, CancellationToken cancellationToken = default)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);
        var temp = _filePath + ".tmp";
        await using (var stream = File.Create(temp))
        {
            await JsonSerializer.SerializeAsync(stream, settings, Options, cancellationToken);
        }

        // Overwrite is true, so an existing settings file is replaced.
        File.Move(temp, _filePath, true);
    }
}
