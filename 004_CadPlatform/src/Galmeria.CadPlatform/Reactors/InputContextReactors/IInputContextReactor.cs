namespace Galmeria.CadPlatform.Reactors.InputContextReactors;

/// <summary>
/// Begin and End bracket one quiescent period. Neither call carries a document or database.
/// </summary>
public interface IInputContextReactor
{
    /// <summary>
    /// Notifies observers that GET function is about to go into quiescent state.
    /// </summary>
    void BeginQuiescentState (CadEnvironment cadEnvironment);
    
    /// <summary>
    /// Notifies observers that GET function has returned from the quiescent state.
    /// </summary>
    void EndQuiescentState (CadEnvironment cadEnvironment);
}
