namespace Galmeria.CadPlatform.Drawing
{
    /// <summary>
    /// Атрибут для определения типа линии, который предоставляет библиотека CadPlatform
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class LineTypeSourceAttribute : Attribute
    {
        /// <summary>
        /// Конструктор атрибута, предоставляющий информацию о типе линии
        /// </summary>
        /// <param name="lineTypeSource">Источник типа линии</param>
        /// <param name="name">Название типа линии</param>
        internal LineTypeSourceAttribute(LineTypeSource lineTypeSource, string name)
        {
            // The constructor is internal, so only this assembly can apply the attribute. A null
            // name is rejected; an empty one is not.
            Guard.ThrowIf.Argument.IsNull(name);

            LineTypeSource = lineTypeSource;
            Name = name;
        }

        /// <summary>
        /// Источник типа линии
        /// </summary>
        public LineTypeSource LineTypeSource { get; }
        /// <summary>
        /// Название типа линии
        /// </summary>
        public string Name { get; }
    }
}
