namespace Galmeria.CadPlatform.Palettes
{
    /// <summary>
    /// Description of the attribute with the descriptor of the palette set
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class PaletteSetDescriptorAttribute : Attribute
    {
        /// <summary>
        /// The constructor of the attribute with a descriptor of a palette set
        /// </summary>
        /// <param name="restoreCommandName">
        /// A command for a Cad which is executed in order to restore a palette set
        /// </param>
        public PaletteSetDescriptorAttribute(string restoreCommandName)
        {
            // Not inherited, so each palette set class must declare its own restore command. Null
            // throws, and the name is stored as given.
            Guard.ThrowIf.Argument.IsNull(restoreCommandName);

            RestoreCommandName = restoreCommandName;
        }

        /// <summary>
        /// A command for a Cad which is executed in order to restore a palette set
        /// </summary>
        public string RestoreCommandName { get; }
    }
}
