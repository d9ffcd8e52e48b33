namespace Galmeria.CadPlatform
{
    /// <summary>
    /// The cad environment action.
    /// </summary>
    /// <param name="value">Cad environment.</param>
    public delegate void CadEnvironmentAction(CadEnvironment value);
}
