namespace Galmeria.RepositoryCommands.VCS.Handlers.Content;

/// <summary>
/// Результат команды обмена с сервером совместной работы: успех или сообщение для пользователя.
/// </summary>
public sealed record VcsCommandResult(bool Success, string Message);
