using System.Diagnostics.CodeAnalysis;

namespace Galmeria.ParametricModeling;

/// <summary>
/// Cache of parametric graphic records of the project, kept in the project folder.
/// </summary>
internal interface IConcurrentParametricGraphicRecordsCache
{
    /// <summary>
    /// value may be null when this returns false; use it only on true.
    /// </summary>
    bool TryGetValue(ParametricGraphicKey key, [MaybeNullWhen(false)] out ParametricGraphicValue value);

    void Add(ParametricGraphicKey key, ParametricGraphicValue value);
}
