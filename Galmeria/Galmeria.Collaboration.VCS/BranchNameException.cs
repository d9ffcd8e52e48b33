namespace Galmeria.Collaboration.VCS;

/// <summary>
/// Имена отправляемых веток уже заняты на сервере другими ветками.
/// </summary>
public sealed class BranchNameException(IReadOnlyList<string> branchesNames)
    : Exception("Branch names are taken on the server: " + string.Join(", ", branchesNames))
{
    public IReadOnlyList<string> BranchesNames { get; } = branchesNames;
}
