namespace Galmeria.Collaboration.VCS;

/// <summary>
/// Ветка: постоянный идентификатор и имя, которое можно сменить.
/// </summary>
public sealed record VcsBranch(BranchId Id, string Name);

/// <summary>
/// Коммит: родители, сообщение, ветка, снимок объектов репозитория и признак того, что он уже на сервере.
/// </summary>
public sealed record VcsCommit(
    CommitId Id,
    IReadOnlyList<CommitId> Parents,
    string Message,
    BranchId Branch,
    IReadOnlyDictionary<string, string> Objects,
    bool Pushed);

/// <summary>
/// История репозитория, как её показывает панель контроля версий. Коммиты идут от старых к новым.
/// </summary>
public sealed record VcsHistory(
    IReadOnlyList<VcsBranch> Branches,
    IReadOnlyList<VcsCommit> Commits,
    BranchId? CurrentBranch,
    CommitId? CurrentCommit,
    bool HasUncommittedChanges);
