/*
 * Lists the commands that are executing, together with their related documents.
 */
namespace Galmeria.CadPlatform.Reactors.DocumentReactors;

public interface IConcurrentExecutingDocumentLockingCommandsProvider
{
    IEnumerable<ExecutingCommand> GetExecutingCommandsWithRelatedDocument();
}
