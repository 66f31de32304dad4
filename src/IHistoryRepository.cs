/*
 * Contract for the received-file history: load the stored entries, or add one.
 */
namespace Windrop.Domain;

public interface IHistoryRepository
{
    Task<IReadOnlyList<ReceivedItem>> LoadAsync(CancellationToken cancellationToken = default);

    Task AddAsync(ReceivedItem item, CancellationToken cancellationToken = default);
}
