/*
 * Read-only list backed by an array copied from a Builder's list. A default instance has no array,
 * so IsValid is false and Count, the indexer and enumeration all throw InvalidOperationException.
 */
using System.Collections;

namespace Prisarix.Collections.WriteProtected.Constant.List;

/// <summary>
/// Неизменяемый список. <c>default</c> не инициализирован (<see cref="IsValid"/> ложно).
/// </summary>
public readonly struct ConstantList<T> : IReadOnlyList<T>
{
    private readonly T[]? _items;

    private ConstantList(T[] items)
    {
        _items = items;
    }

    public bool IsValid => _items is not null;

    public int Count => Items.Length;

    public T this[int index] => Items[index];

    /// <summary>
    /// All members except IsValid go through this property, which is where an uninitialized list
    /// fails.
    /// </summary>
    private T[] Items => _items ?? throw new InvalidOperationException("The list is not initialized");

    public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)Items).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>
    /// Собирает список; после <see cref="MoveToConstant"/> строитель пуст.
    /// </summary>
    public sealed class Builder
    {
        private List<T> _items;

        internal Builder(int capacity)
        {
            _items = new List<T>(capacity);
        }

        public void Add(T item) => _items.Add(item);

        /// <summary>
        /// Sorting is possible only before the move; order after MoveToConstant is fixed.
        /// </summary>
        public void Sort(IComparer<T> comparer) => _items.Sort(comparer);

        public ConstantList<T> MoveToConstant()
        {
            // ToArray copies the items, so the built list never shares storage with the builder.
            var list = new ConstantList<T>(_items.ToArray());
            // The builder then starts over with an empty list and can build another independent
            // list.
            _items = [];
            return list;
        }
    }
}

public static class ConstantList
{
    public static ConstantList<T>.Builder CreateBuilder<T>(int capacity) => new(capacity);
}
