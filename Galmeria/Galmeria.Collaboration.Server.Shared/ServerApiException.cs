namespace Galmeria.Collaboration.Server.Shared;

/// <summary>
/// Ошибка, которую вернул сервер совместной работы; <see cref="ErrorDescription"/> показывается пользователю.
/// </summary>
public sealed class ServerApiException(string errorDescription) : Exception(errorDescription)
{
    public string ErrorDescription { get; } = errorDescription;
}
