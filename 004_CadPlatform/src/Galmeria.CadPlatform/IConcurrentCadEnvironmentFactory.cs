using Galmeria.CadInterop;

namespace Galmeria.CadPlatform
{
    /// <summary>
    /// Creates concurrent cad environment.
    /// </summary>
    public interface IConcurrentCadEnvironmentFactory
    {
        /// <summary>
        /// Creates cad environment.
        /// </summary>
        CadEnvironment Create(Galmeria.CadInterop.CadEnvironment cadEnvironment);
    }
}
