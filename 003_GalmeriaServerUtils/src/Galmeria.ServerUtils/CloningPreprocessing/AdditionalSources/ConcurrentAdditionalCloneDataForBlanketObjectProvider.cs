/*
 * Supplies extra clone data when a blanket-object family is cloned. Provide checks, in order, that
 * the family's hidden object resolves to a product instance, that the views context holds equal
 * non-null views, and that the family's template kind is WithStaticStage. Failing any of these
 * checks yields AdditionalCloneData.Empty. Otherwise the family itself, with the caller's
 * transformation, becomes a clone source that depends on the hidden instance, alongside any
 * instance values built from the template family.
 */
using Galmeria.Core.Container;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Products;
using Galmeria.ServerUtils.Cloning;
using Prisarix.Common.Guard;
using Prisarix.Common.ValueObjects.Common;
using System;
using System.Collections.Generic;

namespace Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources
{
    [InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
    internal sealed class ConcurrentAdditionalCloneDataForBlanketObjectProvider : IConcurrentAdditionalCloneDataForPredefinedFamilyProvider
    {
        public Type FamilyBaseType => typeof(IBlanketObject);
        public AdditionalCloneData Provide
        (
            IReadOnlyPredefinedFamily family,
            TransformationMatrix transformBy,
            ViewsCloningContext viewsCloningContext,
            IRepositoryReadAccess connection
        )
        {
            ThrowIf.Argument.IsNull(viewsCloningContext);
            ThrowIf.Argument.IsNull(family);
            ThrowIf.Argument.IsNull(connection);

            var hiddenObjectDataObjectId = family.As<IBlanketObject>().HiddenObjectId;
            // The lookup uses the top instance id of the hidden object's data object id. A missing
            // instance ends with no extra data rather than an error.
            if (!connection.TryGetProductInstance(hiddenObjectDataObjectId.GetTopInstanceId(), out var hiddenInstance))
                return AdditionalCloneData.Empty();

            if (!viewsCloningContext.AreViewsSameAndNotNull)
                return AdditionalCloneData.Empty();

            var blanketObjectId = family.Id;
            return FamilyByTemplateIdProvider.GetTemplateKind(blanketObjectId) == FamilyByTemplateKind.WithStaticStage
                ? new AdditionalCloneData
                (
                    CloneSources: new[] { new AdditionalCloneSource(new(family, transformBy), CloneDependency: hiddenInstance) },
                    InstanceValues: GetAdditionalInstanceValues(viewsCloningContext, hiddenInstance, blanketObjectId)
                ) 
                : AdditionalCloneData.Empty();
        }

        /// <summary>
        /// As an iterator this yields zero or one item, and the template-family lookup runs only
        /// when the sequence is enumerated, again on each enumeration.
        /// </summary>
        private static IEnumerable<AdditionalInstanceValues> GetAdditionalInstanceValues(ViewsCloningContext viewsCloningContext, IReadOnlyProductInstance hiddenInstance, FamilyId blanketObjectId)
        {
            if (InstanceValuesToCloneFromTemplateFamilyCreator.TryCreateInstanceValuesToCloneFromTemplateFamily(viewsCloningContext, blanketObjectId, out var instanceValuesToClone))
                yield return new(instanceValuesToClone, hiddenInstance);
        }
    }
}
