using Prisarix.Collections.WriteProtected.Constant.List;

namespace Galmeria.ParametricModeling;

/// <summary>
/// Represents a complex key used for caching parametric graphics in a hash table.
///
/// FASTER log compaction compares reference types by hash, not by value :((
/// - it means that two keys with the same values may not be the same FASTER key
/// - custom key comparers should be implemented for such keys
/// - dictionaries and lists may have efficient custom comparers, like sorted dictionaries or sorted lists
/// - but usually they are not efficient enough
/// - especially we have to write custom hash code calculator for byte array
/// </summary>
internal sealed class ParametricGraphicKey
    : FasterHeapSizeTracking.ISizeTrackable
{
    /// <param name="bytes"> Key core bytes </param>
    /// <param name="variables"> Key core variables </param>
    public ParametricGraphicKey(
        byte[] bytes,
        IReadOnlyDictionary<string, string> variables)
    {
        Guard.ThrowIf.Argument.IsNull(bytes);
        Guard.ThrowIf.Argument.IsNull(variables);

        // The array is kept, not copied; it must not change afterwards, since SizeBytes and the
        // hash are derived from it.
        Bytes = bytes;
        Variables = ConvertVariablesToSortedList(variables);
        // Must run after Bytes and Variables are set, because the size is computed from both.
        SizeBytes = CalculateSize();
    }

    /// <summary>
    /// Object size in bytes.
    /// </summary>
    public long SizeBytes { get; }

    /// <summary>
    /// Key core bytes
    /// </summary>
    public byte[] Bytes { get; }

    /// <summary>
    /// Key core variables
    /// </summary>
    public ConstantList<ParametricGraphicKeyVariable> Variables { get; }

    /// <summary>
    /// Sorting by name makes keys built from dictionaries with different enumeration orders equal
    /// and equally hashed, since the comparer walks variables by index.
    /// </summary>
    private static ConstantList<ParametricGraphicKeyVariable> ConvertVariablesToSortedList(
        IReadOnlyDictionary<string, string> variables)
    {
        var listWriter = ConstantList.CreateBuilder<ParametricGraphicKeyVariable>(variables.Count);

        foreach (var (name, value) in variables)
        {
            listWriter.Add(new ParametricGraphicKeyVariable(name, value));
        }

        listWriter.Sort(VariableByNameComparer);

        return listWriter.MoveToConstant();
    }

    private long CalculateSize()
    {
        var variablesListSizeBuilder = GetVariablesListSizeBuilder();

        var bytesListSizeBuilder =
            FasterHeapSizeTracking.HeapSizeUpperBoundBuilderHelper.ByteArraySizeBuilder(Bytes);

        return FasterHeapSizeTracking.HeapSizeUpperBoundBuilder
            .ForReferenceType<ParametricGraphicKey>(
                variablesListSizeBuilder,
                bytesListSizeBuilder)
            .Build();
    }

    private FasterHeapSizeTracking.HeapSizeUpperBoundBuilder
        GetVariablesListSizeBuilder()
    {
        // Each variable counts as a value type holding two strings; for name "d" and value "10"
        // that is 2 plus 4 bytes of character data.
        var variableBuilders = new FasterHeapSizeTracking.HeapSizeUpperBoundBuilder[Variables.Count];
        for (var i = 0; i < Variables.Count; ++i)
        {
            var variable = Variables[i];

            var nameBuilder =
                FasterHeapSizeTracking.HeapSizeUpperBoundBuilderHelper.StringSizeBuilder(
                    variable.Name);

            var valueBuilder =
                FasterHeapSizeTracking.HeapSizeUpperBoundBuilderHelper.StringSizeBuilder(
                    variable.Value);

            variableBuilders[i] =
                FasterHeapSizeTracking.HeapSizeUpperBoundBuilder
                    .ForValueType<ParametricGraphicKeyVariable>(
                        nameBuilder,
                        valueBuilder);
        }

        // The items are counted as one heap object held by the ConstantList value.
        return FasterHeapSizeTracking.HeapSizeUpperBoundBuilder
            .ForValueType<ConstantList<ParametricGraphicKeyVariable>>(
                FasterHeapSizeTracking.HeapSizeUpperBoundBuilder
                    .ForReferenceType<IReadOnlyList<ParametricGraphicKeyVariable>>(
                        variableBuilders));
    }

    private static readonly ParametricGraphicKeyVariableByNameComparer
        VariableByNameComparer = new ();

}
