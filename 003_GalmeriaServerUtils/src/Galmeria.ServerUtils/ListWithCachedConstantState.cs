/*
 * A list that hands out a ConstantList snapshot of its items, building it once and reusing it
 * until the next Add or AddRange clears the cached copy.
 */
using JetBrains.Annotations;
using Prisarix.Collections.WriteProtected.Constant.List;

namespace Galmeria.ServerUtils;

internal sealed class ListWithCachedConstantState<T>
{
    private readonly List<T> _list = new ();
    private ConstantList<T>? _constantList;

    public void Add(T item)
    {
        _constantList = null;
        _list.Add(item);
    }

    public void AddRange(ConstantList<T> items)
    {
        // Rejects an uninitialized ConstantList struct.
        Guard.ThrowIf.Argument.IsStructNotInitialized(items.IsValid, nameof(items));

        _constantList = null;
        _list.AddRange(items);
    }

    public ConstantList<T> ToConstant()
    {
        var result = _constantList ?? _list.ToConstantList();
        _constantList = result;

        return result;
    }
}
