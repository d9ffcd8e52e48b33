/*
 * Notified when the selection set of a database changes.
 */
namespace Galmeria.CadPlatform.Reactors.SelectionSetReactors;

public interface ISelectionSetReactor
{
    void SelectionChanged (CadEnvironment cadEnvironment, SelectionSet selectionSet, CadDatabaseId databaseId);
}
