/*
 * Prepares a graphic product instance for parametric cutting by binding formulas on its
 * custom-family properties to fields of a linear volume family. TryConfigure looks up properties
 * by name prefix: one starting with "TL_" is required and receives the trimmed length, while
 * optional "NLE_" and "LE_" properties receive 0/1 flags from the volume's last-element field.
 * Each found property that is not editable is first unlocked in its product and then on product
 * instances reached from its family's bottom instance, all through the supplied write access. The
 * three field ids used by the formulas are resolved once in the constructor and reused on every
 * call.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.ObjectsProperties;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.Services;
using Prisarix.Collections.WriteProtected.Constant.List;
using Prisarix.Common.BIM.ValueObjects;
using Prisarix.Common.Guard;
using System.Diagnostics.CodeAnalysis;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.Families;
using System;

namespace Galmeria.Repeater.GraphicCutting
{
    /// <summary>
    /// One instance per project lifetime scope. Its only state is the three field ids fixed at
    /// construction.
    /// </summary>
    [InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
    internal sealed class ConcurrentParametricGraphicCuttingConfigurator :
        IConcurrentParametricGraphicCuttingConfigurator
    {
        private readonly DataValueFieldId _linearVolumeLengthFieldId;

        private readonly DataValueFieldId _linearVolumeTargetLengthFieldId;
        
        private readonly DataValueFieldId _linearVolumeIsLastElementFieldId;

        public ConcurrentParametricGraphicCuttingConfigurator(
            IConcurrentFamilyFacadeFieldIdProvider familyFacadeFieldIdProvider)
        {
            ThrowIf.Argument.IsNull(familyFacadeFieldIdProvider, nameof(familyFacadeFieldIdProvider));

            // These ids name fields of the ILinearVolume facade (Length, TargetLength,
            // IsLastElement). The setup methods map them onto a concrete family's fields through
            // volumeFamily.GetProperty.
            _linearVolumeLengthFieldId = familyFacadeFieldIdProvider
                .FromPredefinedFacade<ILinearVolume, Prisarix.Common.ValueObjects.Common.Length>(l => l.Length);

            _linearVolumeTargetLengthFieldId = familyFacadeFieldIdProvider
                .FromPredefinedFacade<ILinearVolume, Prisarix.Common.ValueObjects.Common.Distance>(
                    l => l.TargetLength);

            _linearVolumeIsLastElementFieldId = familyFacadeFieldIdProvider
                .FromPredefinedFacade<ILinearVolume, bool>(l => l.IsLastElement);
        }

        public bool TryConfigure(
            RepositoryWriteAccess access,
            IProductInstance graphicProductInstance, 
            ProductPredefinedFamily<ILinearVolume> volumeFamily, 
            [MaybeNullWhen(true)] out string error)
        {
            ThrowIf.Argument.IsNull(graphicProductInstance, nameof(graphicProductInstance));

            // The trim property is the only mandatory one. When it is missing, nothing has been
            // unlocked or changed, and the call fails with a message naming the prefix.
            if (!TryGetPropertyAndUnlock(access, graphicProductInstance, "TL_", out var trimPropertyInstance))
            {
                error = Resources.Strings.CantFindTrimPropertyWhichStartsWith("TL_");

                return false;
            }

            SetUpTrimLength(trimPropertyInstance, volumeFamily);

            // A missing NLE_ or LE_ property is skipped and does not affect the result.
            if (TryGetPropertyAndUnlock(access, graphicProductInstance, "NLE_", out var notLastElementPropertyInstance))
            {
                SetUpNotLastElementProperty(notLastElementPropertyInstance, volumeFamily);
            }

            if (TryGetPropertyAndUnlock(access, graphicProductInstance, "LE_", out var lastElementPropertyInstance))
            {
                SetUpLastElementProperty(lastElementPropertyInstance, volumeFamily);
            }

            error = null;

            return true;
        }

        /// <summary>
        /// Binds the trim property to the smaller of the volume's length and target length,
        /// converted to a float in millimetres. The placeholders {0} and {1} refer to the two field
        /// ids in list order. For example, a length of 1200 mm and a target length of 1000 mm give
        /// 1000.0.
        /// </summary>
        private void SetUpTrimLength(
            IPropertyInstance trimPropertyInstance, 
            ProductPredefinedFamily<ILinearVolume> volumeFamily)
        {
            var formulaParameters = ConstantList.Create(
                volumeFamily.GetProperty(_linearVolumeLengthFieldId).FieldId,
                volumeFamily.GetProperty(_linearVolumeTargetLengthFieldId).FieldId);

            trimPropertyInstance.SetValueFormula(formulaParameters, "ToFloat(Minimum({0}, {1}), 'mm')");
        }

        /// <summary>
        /// {0} is the volume's IsLastElement field. The property becomes 0.0 on the last element
        /// and 1.0 otherwise, the inverse of the LE_ formula, so where both properties exist
        /// exactly one of them is 1.0.
        /// </summary>
        private void SetUpNotLastElementProperty(
            IPropertyInstance notLastElementPropertyInstance, 
            ProductPredefinedFamily<ILinearVolume> volumeFamily)
        {
            var formulaParameters =
                ConstantList.Create(volumeFamily.GetProperty(_linearVolumeIsLastElementFieldId).FieldId);

            notLastElementPropertyInstance.SetValueFormula(formulaParameters,"{0} ? 0.0 : 1.0");
        }

        /// <summary>
        /// Same field as the NLE_ formula with the values swapped: 1.0 on the last element, 0.0
        /// otherwise.
        /// </summary>
        private void SetUpLastElementProperty(
            IPropertyInstance lastElementPropertyInstance, 
            ProductPredefinedFamily<ILinearVolume> volumeFamily)
        {
            var formulaParameters = ConstantList.Create(
                volumeFamily.GetProperty(_linearVolumeIsLastElementFieldId).FieldId);

            lastElementPropertyInstance.SetValueFormula(formulaParameters, "{0} ? 1.0 : 0.0");
        }

        /// <summary>
        /// Scans the instance's families in order, skipping non-custom ones, and returns the first
        /// property whose name starts with the prefix under an ordinal, case-sensitive comparison;
        /// later matches are ignored. The prefixes do not collide, since a name starting with
        /// "NLE_" does not start with "LE_". A non-editable match is unlocked before it is
        /// returned.
        /// </summary>
        private static bool TryGetPropertyAndUnlock(
            RepositoryWriteAccess access,
            IProductInstance productInstance, 
            string propertyPrefix,
            [MaybeNullWhen(false)] out IPropertyInstance property)
        {
            foreach (var family in productInstance.Families)
            {
                if (!family.IsCustomFamily())
                {
                    continue;
                }

                foreach (var prop in family.GetProperties())
                {
                    if (prop.PropertyDescription.Name.StartsWith(propertyPrefix, StringComparison.Ordinal))
                    {
                        property = prop;

                        if (!property.IsEditable)
                        {
                            UnlockProperty(access, property);
                        }

                        return true;
                    }
                }
            }

            property = null;

            return false;
        }

        /// <summary>
        /// Takes the data field id and family id from the property's field id, and the facade id
        /// from its family description. A property without a family description fails the
        /// invariant. The product id is the model id of the family's data object.
        /// </summary>
        private static void UnlockProperty(RepositoryWriteAccess access, IPropertyInstance property)
        {
            var fieldId = property.FieldId.DataFieldId;
            var familyId = property.FieldId.FamilyId;

            ThrowIf.Invariant.Failed(property.PropertyDescription.TryGetFamilyDescription(out var familyDescription),
                "Can't get family description for property");

            var facadeId = familyDescription.FacadeId;
            var productId = familyId.DataObjectId.ModelId;

            // The product is unlocked before any instance. A failure there throws, so no instance
            // is touched.
            UnlockPropertyInProduct(access, productId, facadeId, fieldId);
            UnlockPropertyAcrossPropertyInstances(access, familyId, facadeId, fieldId);
        }

        private static void UnlockPropertyAcrossPropertyInstances(
            RepositoryWriteAccess access,
            FamilyId familyId,
            FamilyFacadeId facadeId,
            DataValueFieldId fieldId)
        {
            // Begins with the family's bottom instance. If that instance or its facade family
            // cannot be found, nothing further is tried.
            var bottomInstanceId = familyId.GetBottomInstanceId();
            var bottomInstanceContextId = bottomInstanceId.ContextId;
            var productInstanceId = new ProductInstanceId(bottomInstanceId);

            if (!TryUnlockPropertyForProductInstance(access, productInstanceId, facadeId, fieldId))
            {
                return;
            }

            // Starting from an empty path, each id from the bottom context's root path, in the
            // order Backward yields them, is appended to the top. The same data object is then
            // addressed under each longer path. With ids a and b, instances under the path [a] and
            // then [a, b] are unlocked in turn. The walk stops at the first instance that is
            // missing or lacks the facade family.
            var contextPath = default(ContextPath);

            foreach (var id in bottomInstanceContextId.RootPathId.Backward())
            {
                contextPath = contextPath.AppendToTop(id);

                productInstanceId = new ProductInstanceId(productInstanceId.DataObjectId,
                    new InstanceContextId(contextPath));

                if (!TryUnlockPropertyForProductInstance(access, productInstanceId, facadeId, fieldId))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Unlike the instance steps, a gap here is an error: a missing product throws
        /// InvalidOperationException, and a missing facade family fails the null check.
        /// </summary>
        private static void UnlockPropertyInProduct(RepositoryWriteAccess access, ModelId productId, 
            FamilyFacadeId facadeId, DataValueFieldId fieldId)
        {
            if (!access.TryGetProduct(productId, out var product))
            {
                throw new InvalidOperationException($"Can't get product by id {productId}");
            }

            var family = product.FirstOrDefaultFamily(facadeId);

            ThrowIf.Variable.IsNull(family, nameof(family));

            family.Value.GetProperty(fieldId).SetUnlock(true);
        }

        /// <summary>
        /// Returns false when the instance or its family for the facade is absent, which ends the
        /// caller's walk. Returns true once the property is unlocked.
        /// </summary>
        private static bool TryUnlockPropertyForProductInstance(RepositoryWriteAccess access,
            ProductInstanceId productInstanceId, FamilyFacadeId facadeId, DataValueFieldId fieldId)
        {
            if (!access.TryGetProductInstance(productInstanceId, out var productInstance))
            {
                return false;
            }

            var family = productInstance.FirstOrDefaultFamily(facadeId);

            if (!family.HasValue)
            {
                return false;
            }

            family.Value.GetProperty(fieldId).SetUnlock(true);

            return true;
        }
    }
}
