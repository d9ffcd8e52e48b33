namespace Galmeria.CadPlatform.AutoRun
{
    /// <summary>
    /// Выполняет запланированную работу автоматически при запуске в без интерактивном режиме.
    /// </summary>
    public interface ICadAutoRunner
    {
        /// <summary>
        /// Запускает работу.
        /// </summary>
        /// <param name="environment">Текущее окружение кад системы.</param>
        /// <param name="cadAutoRunSettings">Настройки автозапуска.</param>
        void Run(CadEnvironment environment, CadAutoRunSettings cadAutoRunSettings);
    }
}
