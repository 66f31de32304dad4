namespace Windrop.Domain;

public sealed class BridgeSettings
{
    // Kept apart from Documents\Windrop, the old root that JsonSettingsRepository resets to this.
    public static string DefaultSaveFolder { get; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Windrop", "Received");

    public string SaveFolder { get; set; } = DefaultSaveFolder;

    public int PdfRenderDpi { get; set; } = 600;

    // 0 marks a settings file from a build older than the one-time DPI upgrade.
    public int RenderQualityVersion { get; set; }
}
