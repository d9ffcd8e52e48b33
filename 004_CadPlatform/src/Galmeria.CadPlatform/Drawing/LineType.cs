namespace Galmeria.CadPlatform.Drawing
{
    /// <summary>
    /// Тип линий.
    /// </summary>
    public enum LineType
    {
        /// <summary>
        /// Сплошная.
        /// </summary>
        [LineTypeSource(LineTypeSource.Cad, "GetLineTypeContinuousId")]
        Continuous = 0,

        /// <summary>
        /// Штриховая.
        /// </summary>
        [LineTypeSource(LineTypeSource.File, "CW_Dashed")]
        DashedLine = 1,
        
        /// <summary>
        /// Штрихпунктирная.
        /// </summary>
        [LineTypeSource(LineTypeSource.File, "CW_ChainThin")]
        ChainThinLine = 2,
        
        /// <summary>
        /// Штрихпунктирная утолщенная.
        /// </summary>
        [LineTypeSource(LineTypeSource.File, "CW_ChainThick")]
        ChainThickLine = 3,
    }
}
