namespace Galmeria.CadPlatform.Drawing
{
    /// <summary>
    /// Источник типа линии.
    /// </summary>
    public enum LineTypeSource
    {
        /// <summary>
        /// КАД.
        /// </summary>
        Cad,
        
        /// <summary>
        /// Файл.
        /// </summary>
        File
    }
}
