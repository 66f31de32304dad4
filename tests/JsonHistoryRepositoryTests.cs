/*
 * xUnit tests for JsonHistoryRepository, each run in a fresh temporary folder that is deleted on
 * dispose. They check that a missing file loads empty, that items load newest first with a cap,
 * and that concurrent adds lose nothing.
 */
using Windrop.Data;
using Windrop.Domain;
using Xunit;

namespace Windrop.Tests;

public sealed class JsonHistoryRepositoryTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    /// <summary>
    /// Item(n) is file{n}.pdf received n minutes after the Unix epoch; records compare by value, so
    /// equal numbers give equal items.
    /// </summary>
    private static ReceivedItem Item(int number) =>
        new($"file{number}.pdf", DateTimeOffset.UnixEpoch.AddMinutes(number));

    [Fact]
    public async Task AMissingFileLoadsAsEmpty()
    {
        Assert.Empty(await new JsonHistoryRepository(_folder).LoadAsync());
    }

    [Fact]
    public async Task AddsComeBackNewestFirstAndPastTheMaximumTheOldestAreDropped()
    {
        var store = new JsonHistoryRepository(_folder, maximumItems: 2);
        await store.AddAsync(Item(1));
        await store.AddAsync(Item(2));
        await store.AddAsync(Item(3));

        // With a cap of two, item 1 is dropped; loading through a new instance proves that the
        // order and the cap were kept in the file.
        Assert.Equal(new[] { Item(3), Item(2) }, await new JsonHistoryRepository(_folder).LoadAsync());
    }

    [Fact]
    public async Task ConcurrentAddsOnOneStoreKeepEveryItem()
    {
        var store = new JsonHistoryRepository(_folder);

        await Task.WhenAll(Enumerable.Range(0, 20).Select(number => Task.Run(() => store.AddAsync(Item(number)))));

        Assert.Equal(20, (await store.LoadAsync()).Count);
    }
}
