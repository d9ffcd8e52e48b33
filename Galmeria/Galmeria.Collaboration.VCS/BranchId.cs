/*
 * Typed wrapper for a branch identifier string, compared by value and printed raw.
 */
namespace Galmeria.Collaboration.VCS;

public readonly record struct BranchId(string Value)
{
    public override string ToString() => Value;
}
