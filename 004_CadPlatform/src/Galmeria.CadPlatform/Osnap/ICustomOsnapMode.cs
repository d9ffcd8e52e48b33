using System.ComponentModel;

namespace Galmeria.CadPlatform.Osnap
{
    /// <summary>
    /// Позволит выбрать режим привязки для раздела Режимы привязки в диалоговом окне Режимы объектной привязки.
    /// </summary>
    public interface ICustomOsnapMode
    {
        /// <summary>
        /// Получает имя <see cref="ICustomOsnapMode"/>.
        /// </summary>
        [Localizable(false)]
        string Name { get; }

        /// <summary>
        /// Получает подсказку <see cref="ICustomOsnapMode"/>.
        /// </summary>
        string Tooltip{ get; }

        /// <summary>
        /// Получает реализацию <see cref="ICustomOsnapInfo"/>.
        /// </summary>
        ICustomOsnapInfo CustomOsnapInfo { get; }
        
        /// <summary>
        /// Получает glyph для <see cref="ICustomOsnapMode"/>.
        /// </summary>
        IGlyph? Glyph { get; }
    }
}
