/*
 * Turns every type marked with GripPointProviderAttribute into a per-request registration in the
 * project lifetime scope, so the container can create each grip point provider on demand. A marked
 * type that does not implement IGripPointProvider makes the scan throw.
 */
using Galmeria.Core.Container;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.Core.Container.Registration;
using System.Collections.Generic;
using System.Linq;
using Prisarix.Common.Guard;

namespace Galmeria.ModelsRepository.Graph.Adjusting
{
    [CustomRegistrator]
    internal sealed class GripPointProviderRegistrator : ICustomRegistrator<IProjectLifetimeTag>
    {
        public IReadOnlyList<IRegistration<IProjectLifetimeTag>> GetRegistrations(IGalmeriaTypesProvider typesProvider)
        {
            Guard.ThrowIf.Argument.IsNull(typesProvider, nameof(typesProvider));
            return typesProvider
                .TypesWithAttribute<GripPointProviderAttribute>()
                .ThrowIfNotAssignableTo<IGripPointProvider>()
                .Select(type => new PerRequestRegistration<IProjectLifetimeTag>(type))
                .ToList();            
        }
        
    }
}
