/*
 * Keeps a newest-first list of received items in history.json under the given folder, capped at a
 * maximum count. AddAsync reads the whole list through LoadAsync, prepends and trims it, then
 * rewrites it through a temporary file. A one-slot semaphore serialises the AddAsync calls, while
 * LoadAsync takes no lock.
 */
using System.Text.Json;
using Windrop.Domain;

namespace Windrop.Data;

public sealed class JsonHistoryRepository : IHistoryRepository
{
    private static readonly JsonSerializerOptions Options = new() { WriteIndented = true };
    private readonly string _filePath;
    /// <summary>
    /// With one permit, only one read-modify-write in AddAsync runs at a time on this instance.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);
    private readonly int _maximumItems;

    public JsonHistoryRepository(string appDataDirectory, int maximumItems = 100)
    {
        _maximumItems = maximumItems;
        _filePath = Path.Combine(appDataDirectory, "history.json");
    }

    public async Task<IReadOnlyList<ReceivedItem>> LoadAsync(CancellationToken cancellationToken = default)
    {
        if (!File.Exists(_filePath))
        {
            return Array.Empty<ReceivedItem>();
        }

        // FileShare.Delete lets a concurrent AddAsync replace the file while it is read.
        await using var stream = new FileStream(_filePath, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete);
        // A JSON null yields an empty list rather than null.
        return await JsonSerializer.DeserializeAsync<List<ReceivedItem>>(stream, Options, cancellationToken) ?? [];
    }

    public async Task AddAsync(ReceivedItem item, CancellationToken cancellationToken = default)
    {
        await _gate.WaitAsync(cancellationToken);
        try
        {
            var items = (await LoadAsync(cancellationToken)).ToList();
            items.Insert(0, item);
            if (items.Count > _maximumItems)
            {
                // Drops the oldest entries from the end: 101 items with the default cap of 100
                // removes the one at index 100.
                items.RemoveRange(_maximumItems, items.Count - _maximumItems);
            }

            Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);
            var temp = _filePath + ".tmp";
            await using (var stream = File.Create(temp))
            {
                await JsonSerializer.SerializeAsync(stream, items, Options, cancellationToken);
            }

            // The JSON is fully written to the temp file before it replaces history.json.
            File.Move(temp, _filePath, true);
        }
        finally
        {
            _gate.Release();
        }
    }
}
