/*
 * Builds the container registrations for context menu handlers. Each type carrying
 * CadContextMenuHandlerAttribute is checked against IEditorUIContextMenu and registered per
 * request under the application lifetime tag.
 */
using Galmeria.Core.Container;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.Core.Container.Registration;

namespace Galmeria.CadPlatform.MenuCommands
{
    [CustomRegistrator]
    internal sealed class CadContextMenuHandlerRegistrator : ICustomRegistrator<IApplicationLifetimeTag>
    {
        public IReadOnlyList<IRegistration<IApplicationLifetimeTag>> GetRegistrations(IGalmeriaTypesProvider typesProvider)
        {
            Guard.ThrowIf.Argument.IsNull(typesProvider);

            static PerRequestRegistration<IApplicationLifetimeTag> Selector(Type type) => new(type);

            // Types that are not assignable to IEditorUIContextMenu go through
            // ThrowIfNotAssignableTo rather than being filtered out. ToList materializes the
            // result, so the returned list is not re-evaluated when it is read.
            var registrations = typesProvider
                .TypesWithAttribute<Galmeria.CadPlatform.MenuCommands.Attributes.CadContextMenuHandlerAttribute>()
                .ThrowIfNotAssignableTo<IEditorUIContextMenu>()
                .Select(Selector)
                .ToList();

            return registrations;
        }
    }
}
