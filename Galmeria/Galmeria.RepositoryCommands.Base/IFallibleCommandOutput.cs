namespace Galmeria.RepositoryCommands.Base;

/// <summary>
/// Результат команды, которая может не выполниться по причине, показываемой пользователю.
/// </summary>
public interface IFallibleCommandOutput<out T>
{
    bool IsSuccess { get; }

    string ErrorMessage { get; }
}
