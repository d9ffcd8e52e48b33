/*
 * Dispatches a grip move request to the grip point provider registered for the family's facade
 * type. TryMoveGripPoint looks up the family in the write access and picks the provider by the
 * family type. Families with no context, or created from a template, are moved within the family
 * itself. For other families, the space graphic model of the top-level product instance is
 * resolved first and the move happens within that composition. It returns false when the family, a
 * provider or the owner model is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.SpaceModel;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ModelsRepository.Graph.Adjusting
{
    [InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
    internal sealed class ConcurrentGripPointAdapter : IConcurrentGripPointAdapter
    {
        private readonly IReadOnlyDictionary<Type, IGripPointProvider> _providers;

        public ConcurrentGripPointAdapter(IReadOnlyList<IGripPointProvider> providers)
        {
            Guard.ThrowIf.Argument.IsNull(providers, nameof(providers));

            // Providers are keyed by the facade type each handles; two providers for the same type
            // make ToDictionary throw.
            _providers = providers.ToDictionary(provider => provider.FamilyFacadeType);
        }

        public bool TryMoveGripPoint(RepositoryWriteAccess access, FamilyId groupId, int gripNumber, SpaceVector shift)
        {
            if (!access.TryGetPredefinedFamily(groupId, out var predefinedFamily))
                return false;

            // The lookup uses the exact family type, so a provider keyed by a base type or
            // interface of that type does not match.
            if (!_providers.TryGetValue(predefinedFamily.FamilyDescription.FamilyType, out var provider))
                return false;

            // A family without context, or one built from a template, has no owning instance
            // composition to move within.
            if (groupId.ContextId.IsEmpty() ||
                FamilyByTemplateIdProvider.IsFamilyByTemplate(groupId))
            {
                provider.MoveGripAtIndexInFamily(access.ReadAccess, predefinedFamily, gripNumber, shift);
                return true;
            }

            // Returns false without moving anything when the owner instance or its graphic model
            // cannot be found.
            if (!TryGetOwnerSpaceGraphicModel(access, groupId, out var ownerSpaceGraphicModel))
                return false;

            provider.MoveGripAtIndexInFamilyComposition(access.ReadAccess, predefinedFamily, ownerSpaceGraphicModel,
                                                        gripNumber, shift);
            return true;
        }

        private static bool TryGetOwnerSpaceGraphicModel(RepositoryWriteAccess access, FamilyId familyId,
                                                         out ProductInstancePredefinedFamily<ISpaceGraphicModel>
                                                             ownerSpaceGraphicModel)
        {
            ownerSpaceGraphicModel = default;

            // The owner is taken from the outermost context: its top context id is used as the
            // product instance id, and that instance must hold a space graphic model family.
            var productInstanceId = new ProductInstanceId(familyId.ContextId.GetTopContextId());

            return access.TryGetProductInstance(productInstanceId, out var productInstance) &&
                   productInstance.TryGetPredefinedFamily(out ownerSpaceGraphicModel);
        }
    }
}
