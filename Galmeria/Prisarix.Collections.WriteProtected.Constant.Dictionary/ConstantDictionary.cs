/*
 * Read-only dictionary built through a Builder. The Builder hands over its internal Dictionary
 * without copying and then starts a fresh empty one, so later Adds cannot reach the built
 * instance.
 */
namespace Prisarix.Collections.WriteProtected.Constant.Dictionary;

/// <summary>
/// Неизменяемый словарь.
/// </summary>
public sealed class ConstantDictionary<TKey, TValue> where TKey : notnull
{
    private readonly Dictionary<TKey, TValue> _items;

    private ConstantDictionary(Dictionary<TKey, TValue> items)
    {
        _items = items;
    }

    /// <summary>
    /// A missing key throws KeyNotFoundException, as with Dictionary.
    /// </summary>
    public TValue this[TKey key] => _items[key];

    /// <summary>
    /// Собирает словарь; после <see cref="MoveToConstant"/> строитель пуст.
    /// </summary>
    public sealed class Builder
    {
        private Dictionary<TKey, TValue> _items;

        internal Builder(int capacity)
        {
            _items = new Dictionary<TKey, TValue>(capacity);
        }

        /// <summary>
        /// A duplicate key throws ArgumentException, as with Dictionary.Add.
        /// </summary>
        public void Add(TKey key, TValue value) => _items.Add(key, value);

        public ConstantDictionary<TKey, TValue> MoveToConstant()
        {
            var dictionary = new ConstantDictionary<TKey, TValue>(_items);
            // The builder stays usable after the move, but the requested capacity is not kept.
            _items = [];
            return dictionary;
        }
    }
}

public static class ConstantDictionary
{
    public static ConstantDictionary<TKey, TValue>.Builder CreateBuilder<TKey, TValue>(int capacity)
        where TKey : notnull => new(capacity);
}
