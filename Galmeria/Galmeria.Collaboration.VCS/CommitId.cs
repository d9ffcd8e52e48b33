/*
 * Typed wrapper for a commit identifier string, compared by value and printed raw.
 */
namespace Galmeria.Collaboration.VCS;

public readonly record struct CommitId(string Value)
{
    public override string ToString() => Value;
}
