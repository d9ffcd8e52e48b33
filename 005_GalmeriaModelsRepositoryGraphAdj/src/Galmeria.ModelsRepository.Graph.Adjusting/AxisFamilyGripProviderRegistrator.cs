/*
 * Registers every type marked with the axis grip provider attribute as a per-request service in
 * the project lifetime scope, so the container can create them as implementations of
 * IAxisFamilyGripProvider.
 */
using System.Collections.Generic;
using System.Linq;
using Galmeria.Core.Container.Registration;
using Galmeria.Core.Container;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;

namespace Galmeria.ModelsRepository.Graph.Adjusting
{
    [CustomRegistrator]
    internal sealed class AxisFamilyGripProviderRegistrator : ICustomRegistrator<IProjectLifetimeTag>
    {
        public IReadOnlyList<IRegistration<IProjectLifetimeTag>> GetRegistrations(IGalmeriaTypesProvider typesProvider)
        {
            Guard.ThrowIf.Argument.IsNull(typesProvider, nameof(typesProvider));

            // ThrowIfNotAssignableTo checks each marked type against IAxisFamilyGripProvider
            // before a registration is built for it.
            return typesProvider.TypesWithAttribute<AxisFamilyGripProviderAttribute>()
                                .ThrowIfNotAssignableTo<IAxisFamilyGripProvider>()
                                .Select(type => new PerRequestRegistration<IProjectLifetimeTag>(type))
                                .ToList();
        }
    }
}
