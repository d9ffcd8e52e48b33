/*
 * Moves families seen through ITraceGraphicSymbol, whose Transformation is treated as local to an
 * owner. The local matrix is lifted to global space with the owner's matrix from before the move,
 * and the move is applied there. The result is then expressed relative to the product instance's
 * global transformation, which an injected provider reads from the repository.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Cloning;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.SpaceModel;
using Galmeria.ServerUtils.Moving.DependencyProviders;
using Prisarix.Common.Guard;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ServerUtils.FamilyTransformationAccessors
{
    [InstancePerRequest(typeof(IApplicationLifetimeTag))]
    internal sealed class TraceGraphicSymbolTransformer : FamilyTransformationSetter<ITraceGraphicSymbol>
    {
        private readonly IConcurrentProductInstanceTransformationProvider _instanceTransformationProvider;

        public TraceGraphicSymbolTransformer(IConcurrentProductInstanceTransformationProvider instanceTransformationProvider)
        {
            Guard.ThrowIf.Argument.IsNull(instanceTransformationProvider, nameof(instanceTransformationProvider));
            _instanceTransformationProvider = instanceTransformationProvider;
        }

        protected override void TransformClonedFamily(IRepositoryReadAccess readAccess, ReadOnlyPredefinedFamily<ITraceGraphicSymbol> sourceFamily,
            PredefinedFamily<ITraceGraphicSymbol> clonedFamily, TransformationMatrix transformBy, ICloneMap cloneMap)
        {
        }

        protected override void TransformBy(PredefinedFamily<ITraceGraphicSymbol> family, MovedObjectAdditionalParameters additionalParameters,
            IRepositoryReadAccess readAccess, TransformationMatrix transformationMatrix)
        {
            // family is not checked again, because the public TransformBy in
            // FamilyTransformationSetter already rejects null.
            Guard.ThrowIf.Argument.IsNull(transformationMatrix, nameof(transformationMatrix))
                .IsNull(readAccess, nameof(readAccess))
                .IsNull(additionalParameters, nameof(additionalParameters));
            // The caller supplies the owner's matrix from before the move; it lifts the local
            // transformation into global space.
            var ownerMatrix = additionalParameters.InitialOwnerMatrix;
            var localMatrix = family.Facade().Transformation;
            var globMatrix = ownerMatrix * localMatrix;
            // The move is applied in global space, as the left operand.
            var newGlobMatrix = transformationMatrix * globMatrix;
            // The product instance is looked up by the facade's HiddenObjectId through readAccess,
            // so its matrix is whatever the repository holds at this point.
            var globalInstanceMatrix = _instanceTransformationProvider.GetProductInstanceTransformation(readAccess, family.Facade().HiddenObjectId);
            // Re-expresses the moved global matrix relative to the instance. Example: if the
            // instance now equals transformationMatrix * ownerMatrix, the result is the original
            // localMatrix. If the owner and the instance are both identity, the result is
            // transformationMatrix * localMatrix.
            var result = globalInstanceMatrix.Inverse() * newGlobMatrix;
            family.EditableFacade().SetProperty(g => g.Transformation, result);
        }
    }
}
