/*
 * Outcomes of TryStrip; only Success means commits were removed.
 */
namespace Galmeria.ModelsRepository.DataProviderAccess;

public enum StripResult
{
    Success,
    NotFoundCommit,
    NonlocalCommit,
    UnsavedChanges
}
