using Galmeria.CadInterop;

namespace Galmeria.CadPlatform
{
    /// <summary>
    /// Creates concurrent extended cad environment.
    /// </summary>
    public interface IConcurrentExtendedCadEnvironmentFactory
    {
        /// <summary>
        /// Creates cad environment.
        /// </summary>
        public ExtendedCadEnvironment Create(Galmeria.CadInterop.CadEnvironment cadEnvironment);
    }
}
