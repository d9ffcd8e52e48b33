/*
 * Gives a write action a mutable view over an immutable object map. Each SetObject swaps in a new
 * dictionary, and ConcurrentRepository reads Objects back after the action to build the saved
 * state.
 */
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;

namespace Galmeria.ModelsRepository.Connection;

/// <summary>
/// Доступ на запись к объектам репозитория внутри транзакции.
/// </summary>
public sealed class RepositoryWriteAccess
{
    internal RepositoryWriteAccess(ImmutableDictionary<string, string> objects)
    {
        Objects = objects;
    }

    internal ImmutableDictionary<string, string> Objects { get; private set; }

    public bool TryGetObject(string id, [MaybeNullWhen(false)] out string value) => Objects.TryGetValue(id, out value);

    public void SetObject(string id, string value)
    {
        Guard.ThrowIf.Argument.IsNull(id).IsNull(value);
        Objects = Objects.SetItem(id, value);
    }
}
