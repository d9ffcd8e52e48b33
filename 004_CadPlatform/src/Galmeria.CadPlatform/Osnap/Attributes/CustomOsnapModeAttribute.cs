using Galmeria.CadInterop.Objects;

namespace Galmeria.CadPlatform.Osnap.Attributes
{
    /// <summary>
    /// Атрибут, являющийся дескриптором опции привязки
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class CustomOsnapModeAttribute : Attribute
    {
        /// <summary>
        /// Entity type the osnap mode belongs to. Inherited = false, so subclasses of the marked
        /// class do not carry this attribute.
        /// </summary>
        public Type CadDbEntityType { get; }

        /// <summary>
        /// Конструктор атрибута - дескриптора опции привязки
        /// </summary>
        /// <param name="cadDbEntityType">CadDbEntity, которому принадлежит опция привязки</param>
        public CustomOsnapModeAttribute(Type cadDbEntityType)
        {
            Guard.ThrowIf.Argument.IsNull(cadDbEntityType);

            CadDbEntityType = cadDbEntityType;
        }
    }
}
