namespace Galmeria.CadPlatform.Information
{
    /// <summary>
    /// Атрибут, дополняющий перечисление процессов CAD
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class CadProcessNameAttribute : Attribute
    {
        /// <summary>
        /// Process name for the marked field. The constructor rejects null but accepts an empty
        /// string.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Constructor of the attribute with Cad process name
        /// </summary>
        /// <param name="name">Name of Cad process</param>
        public CadProcessNameAttribute(string name)
        {
            Guard.ThrowIf.Argument.IsNull(name);

            Name = name;
        }
    }
}
