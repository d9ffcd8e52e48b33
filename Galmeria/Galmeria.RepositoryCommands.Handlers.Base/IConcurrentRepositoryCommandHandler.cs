/*
 * The non-generic interface is a common base for all handlers. The generic one ties each command
 * to its output type, and TryHandle sets output only when it returns true.
 */
using System.Diagnostics.CodeAnalysis;
using Galmeria.RepositoryCommands.Base;

namespace Galmeria.RepositoryCommands.Handlers.Base;

/// <summary>
/// Обработчик команды репозитория.
/// </summary>
public interface IConcurrentRepositoryCommandHandler;

public interface IConcurrentRepositoryCommandHandler<TOutput, in TCommand> : IConcurrentRepositoryCommandHandler
    where TCommand : IRepositoryCommand<TOutput>
{
    bool TryHandle(TCommand input, [MaybeNullWhen(false)] out TOutput output);
}
