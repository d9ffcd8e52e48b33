/*
 * Reports which document databases have an executing command, and whether any command is running.
 */
namespace Galmeria.CadPlatform.Reactors.DocumentReactors;

public interface IConcurrentExecutingProjectRelatedLockingCommandsProvider
{
    IEnumerable<CadDatabaseId> GetDocumentsDatabasesIdsWithExecutingCommand();
    bool IsAnyCommandRunning();
}
