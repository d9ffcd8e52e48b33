namespace Galmeria.CadPlatform.ApplicationLifetimeReactors
{
    /// <summary>
    /// Реагирует на события жизненного цикла КАД, от инициализации до освобождения ресурсов.
    /// </summary>
    public interface IConcurrentApplicationLifetimeReactor
    {
        /// <summary>
        /// Выполняется при инициализации.
        /// </summary>
        void OnInitialize(CadEnvironment environment, ExtendedCadEnvironment extendedCadEnvironment);

        /// <summary>
        /// Выполняется при деинициализации.
        /// </summary>
        void OnDeinitialize(ExtendedCadEnvironment extendedCadEnvironment);
    }
}
