namespace Galmeria.Collaboration.Server.Shared;

/// <summary>
/// Адрес сервера совместной работы.
/// </summary>
public sealed record ServerConfiguration(string Address);
