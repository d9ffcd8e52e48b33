namespace Galmeria.CadPlatform.AutoRun
{
    /// <summary>
    /// Настройки автозапуска в КАД.
    /// </summary>
    public sealed class CadAutoRunSettings
    {
        /// <summary>
        /// Флаг автоматически запускать генератор кэша для графических примитивов.
        /// </summary>
        public bool RunGraphicSymbolCacheGenerator { get; set; } = false;
        
        /// <summary>
        /// Флаг автоматически закрывать КАД после выполнения запланированных действий.
        /// </summary>
        public bool AutoCloseCad { get; set; }
    }
}
