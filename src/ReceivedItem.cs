namespace Windrop.Domain;

/// <summary>
/// One entry of the history: where the received file was saved, and when it arrived.
/// </summary>
public sealed record ReceivedItem(string FilePath, DateTimeOffset ReceivedAt);
