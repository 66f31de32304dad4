/*
 * Contract for reading and persisting BridgeSettings, with every call cancellable.
 */
namespace Windrop.Domain;

public interface ISettingsRepository
{
    Task<BridgeSettings> LoadAsync(CancellationToken cancellationToken = default);

    Task SaveAsync(BridgeSettings settings, CancellationToken cancellationToken = default);
}
