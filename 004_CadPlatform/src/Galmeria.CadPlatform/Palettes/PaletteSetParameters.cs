namespace Galmeria.CadPlatform.Palettes
{
    /// <summary>
    /// Represents the parameters set of the palette set
    /// </summary>
    public sealed class PaletteSetParameters
    {
        /// <summary>
        /// Creates the parameters set of the palette set
        /// </summary>
        public PaletteSetParameters() : this(PaletteSetDockingMode.Left, new[]
        {
            PaletteSetDockingMode.Right,
            PaletteSetDockingMode.Top,
            PaletteSetDockingMode.Bottom
        })
        { }

        /// <summary>
        /// Creates the parameters set of the palette set
        /// </summary>
        /// <param name="defaultPosition">Default position for palette set</param>
        /// <param name="additionalDockingModes">Additional dock-able positions</param>
        public PaletteSetParameters(PaletteSetDockingMode defaultPosition, PaletteSetDockingMode[] additionalDockingModes)
        {
            // Null throws. An empty array is accepted. Duplicates and the default position itself
            // are not filtered out of the extra modes.
            Guard.ThrowIf.Argument.IsNull(additionalDockingModes);

            // The array is kept by reference, not copied, so the caller's later changes show
            // through AdditionalDockingModes. The parameterless constructor builds a new array
            // each time.
            AdditionalDockingModes = additionalDockingModes;
            // Width 300, Height 600 and the three button flags set to true apply unless an object
            // initializer overrides them, since those properties are init-only.
            DefaultPosition = defaultPosition;
        }

        /// <summary>
        /// Whether the hide button is available
        /// </summary>
        public bool EnableHideButton { get; init; } = true;
        /// <summary>
        /// Whether the roll up/down button is available
        /// </summary>
        public bool EnableRolling { get; init; } = true;
        /// <summary>
        /// Whether the properties button is available
        /// </summary>
        public bool EnablePropertiesButton { get; init; } = true;

        /// <summary>
        /// Default width of the palette set
        /// </summary>
        public int Width { get; init; } = 300;
        /// <summary>
        /// The height of the palette set parameters set
        /// </summary>
        public int Height { get; init; } = 600;

        /// <summary>
        /// Additional dock-able positions
        /// </summary>
        public PaletteSetDockingMode[] AdditionalDockingModes { get; }
        /// <summary>
        /// Default position for palette set
        /// </summary>
        public PaletteSetDockingMode DefaultPosition { get; }
    }
}
