namespace Galmeria.RepositoryCommands.Base;

/// <summary>
/// Команда репозитория с результатом <typeparamref name="TOutput"/>.
/// </summary>
public interface IRepositoryCommand<TOutput>;
