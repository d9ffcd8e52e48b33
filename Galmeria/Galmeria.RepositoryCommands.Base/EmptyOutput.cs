namespace Galmeria.RepositoryCommands.Base;

/// <summary>
/// Результат команды, которая ничего не возвращает.
/// </summary>
public readonly struct EmptyOutput;
