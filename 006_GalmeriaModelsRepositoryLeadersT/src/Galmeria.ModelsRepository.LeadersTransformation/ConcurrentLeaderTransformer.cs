/*
 * Converts leader positions between global coordinates and the local position properties stored on
 * a leader family. Local means relative to two transformations: that of the product instance the
 * leader is bound to, and the projection matrix of an isometric view that owns the leader. Reading
 * goes through GetGlobalPositions, which gets both transformations (identity when unbound or
 * without an isometric owner) and asks the transformation helper for global positions. Writing
 * goes through SetLocalLeaderPositionParameters: the helper turns global positions into position
 * properties for a binding kind, and the property access facade stores them. Binding, rebinding,
 * setting and whole-leader transformation each obtain global positions, from the leader or the
 * caller, and write them back as local properties against the current binding.
 */
using Galmeria.ModelRepository.CommonFamilyHelpers.Leaders;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.BasicData.Leaders;
using Galmeria.ModelsRepository.BasicData.Leaders.Enums;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Families;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.SpaceModel;
using Galmeria.ModelsRepository.Views;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Prisarix.Common.Guard;
using Prisarix.Common.InternationalSystemOfUnits;
using Prisarix.Common.ValueObjects.Common;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;

namespace Galmeria.ModelsRepository.LeadersTransformation
{
    [InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
    internal sealed partial class ConcurrentLeaderTransformer : IConcurrentLeaderTransformer
    {
        /// <summary>
        /// Signature for a position update that maps old position parameters, a shift and a
        /// show-projection flag to new position parameters.
        /// </summary>
        private delegate LeaderPositionParameters LeaderPositionParametersTransformer(in LeaderPositionParameters oldParameters,
            in SpaceVector shift,
            bool showProjection);

        /// <summary>
        /// Supplies product instance transformations and the family ids those transformations
        /// depend on.
        /// </summary>
        private readonly IConcurrentProductInstanceTransformationProvider _instanceTransformationProvider;
        /// <summary>
        /// Computes global leader positions from the leader and its transformations, and converts
        /// global positions back to position properties.
        /// </summary>
        private readonly IConcurrentLeaderTransformationHelper _leaderTransformationHelper;
        /// <summary>
        /// Writes binding properties and position properties onto a leader family.
        /// </summary>
        private readonly IConcurrentLeaderFamilyPropertyAccessFacade _leaderFamilyPropertyAccessFacade;

        public ConcurrentLeaderTransformer(
            IConcurrentProductInstanceTransformationProvider instanceTransformationProvider,
            IConcurrentLeaderTransformationHelper leaderTransformationHelper,
            IConcurrentLeaderFamilyPropertyAccessFacade leaderFamilyPropertyAccessFacade)
        {
            // All three collaborators are required; a null one fails construction instead of a
            // later call.
            ThrowIf.Argument.IsNull(instanceTransformationProvider, nameof(instanceTransformationProvider));
            ThrowIf.Argument.IsNull(leaderTransformationHelper, nameof(leaderTransformationHelper));
            ThrowIf.Argument.IsNull(leaderFamilyPropertyAccessFacade, nameof(leaderFamilyPropertyAccessFacade));

            _instanceTransformationProvider = instanceTransformationProvider;
            _leaderTransformationHelper = leaderTransformationHelper;
            _leaderFamilyPropertyAccessFacade = leaderFamilyPropertyAccessFacade;
        }

        /// <summary>
        /// The global positions are read before the other overload writes the new binding, so they
        /// come from the old bound instance. They are then re-expressed relative to the new
        /// instance, which keeps the leader at the same global place.
        /// </summary>
        public void BindLeaderPositionToProductInstance<TLeader>(IRepositoryReadAccess readAccess, PredefinedFamily<TLeader> leaderFamily, LeaderPositionBindingKind bindingKind, ProductInstanceId productInstanceIdToBind)
            where TLeader : class, ILeaderBase
        {
            ThrowIf.Argument.IsNull(readAccess, nameof(readAccess));
            // The id must be initialised, because binding to an invalid id would leave no instance
            // transformation to be relative to.
            ThrowIf.Argument.IsStructNotInitialized(productInstanceIdToBind.IsValid, nameof(productInstanceIdToBind));

            var globalPositionParameters = GetGlobalPositions(readAccess, leaderFamily.Facade());
            BindLeaderPositionToProductInstance(readAccess, leaderFamily, bindingKind, productInstanceIdToBind, in globalPositionParameters);
        }

        /// <summary>
        /// Binds the leader and places it at caller-supplied global positions rather than its
        /// current ones.
        /// </summary>
        public void BindLeaderPositionToProductInstance<TLeader>(IRepositoryReadAccess readAccess, PredefinedFamily<TLeader> leaderFamily, LeaderPositionBindingKind bindingKind, ProductInstanceId productInstanceIdToBind, in LeaderPositionParameters globalPositionParameters)
            where TLeader : class, ILeaderBase
        {
            ThrowIf.Argument.IsNull(readAccess, nameof(readAccess));
            ThrowIf.Argument.IsStructNotInitialized(productInstanceIdToBind.IsValid, nameof(productInstanceIdToBind));

            // Binding properties are written first; the conversion below uses bindingKind and
            // productInstanceIdToBind as passed, not values read back from the leader.
            _leaderFamilyPropertyAccessFacade.SetBindingProperties(leaderFamily, new LeaderFamilyBindingProperties(productInstanceIdToBind, bindingKind));

            var cameraTransformation = GetCameraTransformation(leaderFamily);
            var instanceTransformation = GetInstanceTransformation(readAccess, productInstanceIdToBind);

            SetLocalLeaderPositionParameters(leaderFamily, in bindingKind, in globalPositionParameters, in instanceTransformation, in cameraTransformation);
        }

        public void SetPositionBindingKind<TLeader>(IRepositoryReadAccess readAccess, PredefinedFamily<TLeader> leaderFamily, LeaderPositionBindingKind newBindingKind)
            where TLeader : class, ILeaderBase
        {
            ThrowIf.Argument.IsNull(readAccess, nameof(readAccess));

            var leaderFacade = leaderFamily.Facade();
            // The editable facade is cast to the setter base so the binding kind can be set
            // through a property expression.
            var familyFacadeSetter = leaderFamily.EditableFacade();

            ((IFamilyFacadePropertiesSetterBase<TLeader, IFamilyFacadePropertiesSetter<TLeader>>)familyFacadeSetter)
                .SetProperty(l => l.PositionBindingKind, newBindingKind);

            // For an unbound leader only the kind changes, and the local position properties are
            // left as they are.
            if (leaderFacade.IdOfBoundProductInstance == ProductInstanceId.Empty)
                return;

            var globalPositionParameters = GetGlobalPositions(readAccess, leaderFacade);

            var cameraTransformation = GetCameraTransformation(leaderFamily);
            var instanceTransformation = GetInstanceTransformation(readAccess, leaderFacade.IdOfBoundProductInstance);

            // The kind is read back through a fresh facade, so the conversion uses the value just
            // stored.
            SetLocalLeaderPositionParameters(leaderFamily, leaderFamily.Facade().GetPositionBindingKind(), in globalPositionParameters, in instanceTransformation, in cameraTransformation);
        }

        /// <summary>
        /// Stores caller-supplied global positions as local properties under the leader's current
        /// binding kind and bound instance.
        /// </summary>
        public void SetGlobalPositions<TLeader>(IRepositoryReadAccess readAccess, PredefinedFamily<TLeader> leaderFamily, in LeaderPositionParameters globalPositionParameters)
            where TLeader : class, ILeaderBase
        {
            ThrowIf.Argument.IsNull(readAccess, nameof(readAccess));

            var leaderFacade = leaderFamily.Facade();

            // An empty bound id yields the identity matrix, so an unbound leader is converted
            // against the camera transformation alone.
            var instanceTransformation = GetInstanceTransformation(readAccess, leaderFacade.IdOfBoundProductInstance);
            var cameraTransformation = GetCameraTransformation(leaderFamily);

            SetLocalLeaderPositionParameters(
                leaderFamily,
                leaderFacade.GetPositionBindingKind(),
                in globalPositionParameters,
                in instanceTransformation,
                in cameraTransformation);
        }

        /// <summary>
        /// Re-expresses the leader after its bound instance has moved. Global positions are rebuilt
        /// from the instance transformation before the move plus the model transformation, then
        /// stored relative to the instance's current transformation.
        /// </summary>
        public void TransformWholeLeader<TLeader>(IRepositoryReadAccess readAccess, TransformationMatrix initialBoundInstanceTransformation, PredefinedFamily<TLeader> leaderFamily, TransformationMatrix modelTransformation)
            where TLeader : class, ILeaderBase
        {
            ThrowIf.Argument.IsNull(readAccess, nameof(readAccess));
            ThrowIf.Argument.IsNull(initialBoundInstanceTransformation, nameof(initialBoundInstanceTransformation));
            ThrowIf.Argument.IsNull(modelTransformation, nameof(modelTransformation));

            var leaderFacade = leaderFamily.Facade();
            var cameraTransformation = GetCameraTransformation(leaderFamily);
            var newInstanceTransformation = GetInstanceTransformation(readAccess, leaderFacade.IdOfBoundProductInstance);

            // Unlike the private GetGlobalPositions, this passes the old instance transformation
            // and a real model transformation instead of the current one and identity.
            var globalPositionParameters = _leaderTransformationHelper.GetGlobalPositions(leaderFacade, initialBoundInstanceTransformation, modelTransformation, in cameraTransformation);

            SetLocalLeaderPositionParameters(
                leaderFamily,
                leaderFacade.GetPositionBindingKind(),
                in globalPositionParameters,
                in newInstanceTransformation,
                in cameraTransformation);
        }

        /// <summary>
        /// Returns the leader's global positions together with the ids of families whose data feeds
        /// them: the bound instance's transformation dependencies and, if present, the owning
        /// isometric view.
        /// </summary>
        public LeaderPositionParameters GetGlobalPositionsWithDependencies(IRepositoryReadAccess readAccess, ILeaderBase leader, out IReadOnlyList<FamilyId> dependencies)
        {
            ThrowIf.Argument.IsNull(leader, nameof(leader));
            ThrowIf.Argument.IsNull(readAccess, nameof(readAccess));

            var productInstanceId = leader.IdOfBoundProductInstance;

            // An unbound leader starts from a new empty list, so the view id can still be added to
            // it.
            var tempDependencies = productInstanceId == ProductInstanceId.Empty
                ? new List<FamilyId>()
                : _instanceTransformationProvider.GetProductInstanceTransformationDependenciesFamilyIds(readAccess, productInstanceId);

            // The isometric owner view is a dependency because its projection matrix is used as
            // the camera transformation.
            if (TryGetIsometricOwnerViewParameters(readAccess, leader.FamilyId, out var isometricViewParameters))
                tempDependencies.Add(isometricViewParameters.FamilyId);

            dependencies = tempDependencies;

            // The owner lookup is repeated inside GetCameraTransformation; the list above only
            // records which families were involved.
            return GetGlobalPositions(readAccess, leader);
        }

        /// <summary>
        /// Applies a model shift to the leader position by handing TransformLeaderPosition to
        /// TransformLeader.
        /// </summary>
        public void TransformLeaderPosition<TLeader>(IRepositoryReadAccess readAccess, PredefinedFamily<TLeader> leaderFamily, in SpaceVector modelShift)
            where TLeader : class, ILeaderBase
        {
            ThrowIf.Argument.IsNull(readAccess, nameof(readAccess));

            TransformLeader(readAccess, leaderFamily, in modelShift, TransformLeaderPosition);
        }

        /// <summary>
        /// Applies a model shift to the extension line position by handing
        /// TransformExtensionLinePosition to TransformLeader.
        /// </summary>
        public void TransformExtensionLinePosition<TLeader>(IRepositoryReadAccess readAccess, PredefinedFamily<TLeader> leaderFamily, in SpaceVector modelShift)
            where TLeader : class, ILeaderBase
        {
            ThrowIf.Argument.IsNull(readAccess, nameof(readAccess));

            TransformLeader(readAccess, leaderFamily, in modelShift, TransformExtensionLinePosition);
        }

        /// <summary>
        /// Uses the leader's current bound instance and owner view, with identity as the model
        /// transformation, so the result reflects the leader as stored now.
        /// </summary>
        private LeaderPositionParameters GetGlobalPositions(IRepositoryReadAccess readAccess, ILeaderBase leader)
        {
            var instanceTransformation = GetInstanceTransformation(readAccess, leader.IdOfBoundProductInstance);
            var cameraTransformation = GetCameraTransformation(readAccess, leader.FamilyId);

            return _leaderTransformationHelper.GetGlobalPositions(leader, in instanceTransformation, TransformationMatrixStruct.Identity, in cameraTransformation);
        }

        /// <summary>
        /// An unbound leader gets identity; otherwise the provider's matrix is cast to the struct
        /// form the helper takes.
        /// </summary>
        private TransformationMatrixStruct GetInstanceTransformation(IRepositoryReadAccess readAccess, ProductInstanceId productInstanceId)
        {
            return productInstanceId == ProductInstanceId.Empty
                ? TransformationMatrixStruct.Identity
                : (TransformationMatrixStruct)_instanceTransformationProvider.GetProductInstanceTransformation(readAccess, productInstanceId);
        }

        /// <summary>
        /// Resolves the owner through the predefined family itself; with no owner the camera
        /// transformation is identity.
        /// </summary>
        private static TransformationMatrixStruct GetCameraTransformation<TLeader>(PredefinedFamily<TLeader> leader)
            where TLeader : class, ILeaderBase
        {
            if (!leader.TryGetFamilyOwner(out var leaderOwner))
                return TransformationMatrixStruct.Identity;

            return GetCameraTransformation(leaderOwner.AsProductView().AsReadOnly());
        }

        /// <summary>
        /// Only an owner with isometric view parameters contributes its projection matrix; any
        /// other view gives identity.
        /// </summary>
        private static TransformationMatrixStruct GetCameraTransformation(IReadOnlyProductView leaderOwner)
        {
            if (!leaderOwner.TryGetPredefinedFacade<IIsometricDwgViewParameters>(out var viewParameters))
                return TransformationMatrixStruct.Identity;

            return viewParameters.ProjectionTransformationMatrix.Matrix;
        }

        /// <summary>
        /// Same result as the family-based overload, but the owner is found through the repository
        /// read access by family id.
        /// </summary>
        private static TransformationMatrixStruct GetCameraTransformation(IRepositoryReadAccess readAccess, FamilyId leaderFamilyId)
        {
            if (!TryGetIsometricOwnerViewParameters(readAccess, leaderFamilyId, out var viewParameters))
                return TransformationMatrixStruct.Identity;

            return viewParameters.ProjectionTransformationMatrix.Matrix;
        }

        /// <summary>
        /// Fails both when the leader has no owner and when the owner view has no isometric
        /// parameters; the out value is null only on failure.
        /// </summary>
        private static bool TryGetIsometricOwnerViewParameters(IRepositoryReadAccess readAccess, FamilyId leaderFamilyId, [MaybeNullWhen(false)] out IIsometricDwgViewParameters isometricViewParameters)
        {
            if (!readAccess.TryGetFamilyOwner(leaderFamilyId, out var leaderOwner))
            {
                isometricViewParameters = null;
                return false;
            }

            return leaderOwner.AsProductView().TryGetPredefinedFacade(out isometricViewParameters);
        }

        /// <summary>
        /// The single write path for local positions: the helper converts the global positions for
        /// the given binding kind and transformations, then the facade stores the result on the
        /// family.
        /// </summary>
        private void SetLocalLeaderPositionParameters<T>(PredefinedFamily<T> leaderFamily, in LeaderPositionBindingKind leaderPositionBindingKind, in LeaderPositionParameters globalPositionParameters, in TransformationMatrixStruct boundInstanceTransformation, in TransformationMatrixStruct cameraTransformation)
            where T : class, ILeaderBase
        {
            var positionProperties = _leaderTransformationHelper.ConvertGlobalLeaderPositionsToPositionsProperties(leaderPositionBindingKind,
                    in globalPositionParameters, in boundInstanceTransformation, in cameraTransformation);

            _leaderFamilyPropertyAccessFacade.SetPositionProperties(leaderFamily, positionProperties);
        }

        /// <summary>
        /// Separates a shift into its planar and vertical parts, for example (1, 2, 3) becomes
        /// position (1, 2) and z 3.
        /// </summary>
        private static (Position2D xy, Meter z) SplitShift(in SpaceVector shift) => (new Position2D(shift.X, shift.Y), shift.Z);

        /// <summary>
        /// False when the view has no space view parameters, otherwise the view's ShowProjection
        /// flag.
        /// </summary>
        private static bool GetShowProjection(IReadOnlyProductView view)
            => view.TryGetPredefinedFacade<ISpaceDwgViewParameters>(out var viewParameters) && viewParameters.ShowProjection;

        /// <summary>
        /// Gives the read-only product view of the family's owner; false with a null view when the
        /// family has no owner.
        /// </summary>
        private static bool TryGetOwnerView<TLeader>(PredefinedFamily<TLeader> leaderFamily, [MaybeNullWhen(false)] out IReadOnlyProductView productView)
            where TLeader : class, ILeaderBase
        {
            if (leaderFamily.TryGetFamilyOwner(out var leaderOwner))
            {
                productView = leaderOwner.AsProductView().AsReadOnly();
                return true;
            }

            productView = null;
            return false;
        }

        /// <summary>
        /// The explicit implementations forward to the public methods; the unqualified call binds
        /// to the public class member, so it does not call back into itself.
        /// </summary>
        void IConcurrentLeaderTransformer.BindLeaderPositionToProductInstance<T>(IRepositoryReadAccess readAccess, PredefinedFamily<T> leaderFamily, LeaderPositionBindingKind bindingKind, ProductInstanceId productInstanceIdToBind, in LeaderPositionParameters globalPositionParameters)
            => BindLeaderPositionToProductInstance(readAccess, leaderFamily, bindingKind, productInstanceIdToBind, in globalPositionParameters);

        void IConcurrentLeaderTransformer.SetGlobalPositions<T>(IRepositoryReadAccess readAccess, PredefinedFamily<T> leaderFamily, in LeaderPositionParameters globalPositionParameters)
            => SetGlobalPositions(readAccess, leaderFamily, in globalPositionParameters);

        void IConcurrentLeaderTransformer.TransformLeaderPosition<T>(IRepositoryReadAccess readAccess, PredefinedFamily<T> leaderFamily, in SpaceVector modelShift)
            => TransformLeaderPosition(readAccess, leaderFamily, in modelShift);

        void IConcurrentLeaderTransformer.TransformExtensionLinePosition<T>(IRepositoryReadAccess readAccess, PredefinedFamily<T> leaderFamily, in SpaceVector modelShift)
            => TransformExtensionLinePosition(readAccess, leaderFamily, in modelShift);
    }
}
