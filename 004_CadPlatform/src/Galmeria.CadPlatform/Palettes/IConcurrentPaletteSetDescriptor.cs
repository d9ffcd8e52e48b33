using System;
using JetBrains.Annotations;

namespace Galmeria.CadPlatform.Palettes
{
    /// <summary>
    /// Описывает отображение <see cref="IPalette"/> в рамках одного <see cref="PaletteSet"/>.
    /// </summary>
    public interface IConcurrentPaletteSetDescriptor
    {
        /// <summary>
        /// Gets a palette set name.
        /// </summary>
        [NotNull]
        string Name { get; }
        
        /// <summary>
        /// Gets a palette set parameters <see cref="PaletteSetParameters"/>.
        /// </summary>
        PaletteSetParameters Parameters { get; }

        /// <summary>
        /// Gets a palette set persistent Id.
        /// </summary>
        Guid PersistentId { get; }
    }
}
