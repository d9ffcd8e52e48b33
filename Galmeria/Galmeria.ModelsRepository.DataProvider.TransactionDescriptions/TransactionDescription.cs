namespace Galmeria.ModelsRepository.DataProvider.TransactionDescriptions;

/// <summary>
/// Что делает транзакция репозитория.
/// </summary>
public enum TransactionDescription
{
    /// <summary>
    /// Members get values 0 to 5 in this order, so reordering renumbers them.
    /// </summary>
    Checkout,
    Commit,
    Merge,
    Pull,
    RenameBranch,
    Strip
}
