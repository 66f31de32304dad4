/*
 * Command-line demo that takes an app data folder and optional file paths. It loads the settings
 * from that folder, prints them and saves them back. It then records each file as received now and
 * prints the stored history.
 */
using Windrop.Data;
using Windrop.Domain;

if (args.Length == 0)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- <app data folder> [received file]...");
    return 1;
}

var settingsRepository = new JsonSettingsRepository(args[0]);
var settings = await settingsRepository.LoadAsync();
Console.WriteLine($"save folder: {settings.SaveFolder}, PDF DPI: {settings.PdfRenderDpi}");
await settingsRepository.SaveAsync(settings);

var historyRepository = new JsonHistoryRepository(args[0]);
// Arguments after the folder are file paths; with none given, the history is only read.
foreach (var file in args.Skip(1))
{
    await historyRepository.AddAsync(new ReceivedItem(file, DateTimeOffset.Now));
}

foreach (var item in await historyRepository.LoadAsync())
{
    Console.WriteLine($"{item.FilePath}  {item.ReceivedAt}");
}

return 0;
