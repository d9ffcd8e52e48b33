/*
 * Chooses how dependencies of a moved predefined family are collected by looking at its family
 * type. At construction, the injected type-specific providers are indexed by the FamilyType each
 * one reports. Each request then goes to the provider registered for the family's type. A family
 * whose type has no provider is reported as moving alone, with no dependencies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Prisarix.Collections.WriteProtected.Constant.List;
using Prisarix.Common;

namespace Galmeria.ServerUtils.Moving.DependencyProviders
{
	[InstancePerRequest(typeof(IProjectLifetimeTag))]
    internal sealed class MovedFamilyDependencyProvider : IMovedFamilyDependencyProvider
    {
        private readonly Dictionary<Type, ISpecificMovedFamilyDependencyProvider> _specificMovedFamilyDependencyProviders;

        public MovedFamilyDependencyProvider(IReadOnlyList<ISpecificMovedFamilyDependencyProvider> specificMovedFamilyDependencyProviders)
        {
            Guard.ThrowIf.Argument.IsNull(specificMovedFamilyDependencyProviders, nameof(specificMovedFamilyDependencyProviders));

            // ToDictionary throws ArgumentException if two providers report the same FamilyType,
            // so each type may have only one provider.
            _specificMovedFamilyDependencyProviders = specificMovedFamilyDependencyProviders.ToDictionary(p => p.FamilyType);
        }

        public MovedObjectWithDependencies GetMovedFamilyDependencies(IReadOnlyPredefinedFamily family, ConstantList<ProductInstanceOrFamilyId> movedObjects,
            IRepositoryReadAccess connection)
        {
            Guard.ThrowIf.Argument.IsNull(connection, nameof(connection));
            // Rejects a default, uninitialized ConstantList, for which IsValid is false.
            Guard.ThrowIf.Argument.IsStructNotInitialized(movedObjects.IsValid, nameof(movedObjects));
            Guard.ThrowIf.Argument.IsNull(family, nameof(family));

            // The lookup key is the type from the family's predefined description, the same key
            // the providers were indexed by.
            if (_specificMovedFamilyDependencyProviders.TryGetValue(family.PredefinedFamilyDescription.FamilyType, out var specificProvider))
                return specificProvider.GetMovedFamilyDependencies(family, movedObjects, connection);

            // Fallback: the result holds only the family's own id, and movedObjects and connection
            // are not consulted.
            return new MovedObjectWithDependencies(new ProductInstanceOrFamilyId(family.Id));
        }
    }
}
