namespace Galmeria.CadPlatform.Drawing
{
    /// <summary>
    /// Атрибут для определения параметров текстового стиля
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextStyleNameAttribute : Attribute
    {
        /// <summary>
        /// Конструктор атрибута с текстовыми параметрами
        /// </summary>
        /// <param name="textStyleName">Имя текстового стиля</param>
        /// <param name="textStyleFileName">Имя файла с описанием текстового стиля</param>
        public TextStyleNameAttribute(string textStyleName, string textStyleFileName)
        {
            // Both names are required and null throws. Empty strings are accepted and stored
            // unchanged.
            Guard.ThrowIf.Argument.IsNull(textStyleName);
            Guard.ThrowIf.Argument.IsNull(textStyleFileName);

            TextStyleName = textStyleName;
            TextStyleFileName = textStyleFileName;
        }

        /// <summary>
        /// Имя текстового стиля
        /// </summary>
        public string TextStyleName { get; }
        /// <summary>
        /// Имя файла с текстовым стилем
        /// </summary>
        public string TextStyleFileName { get; }
    }
}
