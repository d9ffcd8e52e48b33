using Galmeria.CadInterop;

namespace Galmeria.CadPlatform
{
    /// <summary>
    /// Creates concurrent session command cad environment.
    /// </summary>
    public interface IConcurrentSessionCommandCadEnvironmentFactory
    {
        /// <summary>
        /// Creates cad environment.
        /// </summary>
        public SessionCommandCadEnvironment Create(Galmeria.CadInterop.CadEnvironment cadEnvironment);
    }
}
