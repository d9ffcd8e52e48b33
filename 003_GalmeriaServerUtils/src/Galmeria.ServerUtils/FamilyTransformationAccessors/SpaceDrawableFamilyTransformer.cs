/*
 * Moves families seen through ISpaceDrawable, and adjusts their clones, by rewriting the
 * Transformation property. A move left-multiplies the given matrix onto the current transformation
 * and writes the result back. For a clone, an injected provider looks at the source's stored
 * transformation value together with the clone map. It then chooses one of three outcomes: leave
 * the clone's value as it is, set a constant computed from the source, or clear the value, publish
 * a warning notification and then set that constant.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.EventBroker;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Cloning;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Services;
using Galmeria.Notification;
using Galmeria.ServerUtils.CloningPostprocessing;
using Galmeria.ServerUtils.Moving.DependencyProviders;
using Prisarix.Common.Guard;
using Prisarix.Common.ValueObjects.Common;
using Strings = Galmeria.ServerUtils.Resources.Strings;

namespace Galmeria.ServerUtils.FamilyTransformationAccessors
{
    /// <summary>
    /// Provides transformation for family <see cref="ISpaceDrawable"/>
    /// </summary>
    [InstancePerRequest(typeof(IApplicationLifetimeTag))]
    internal sealed class SpaceDrawableFamilyTransformer : FamilyTransformer<ISpaceDrawable>
    {
        /// <summary>
        /// Repository field id of the facade's Transformation property, resolved once in the
        /// constructor and used to read the source object's stored value for the clone decision.
        /// </summary>
        private readonly DataValueFieldId _transformationFieldId;
        private readonly IConcurrentWayToModifyClonedTransformationProvider _wayToModifyClonedTransformationProvider;
        private readonly IConcurrentEventPublisher _eventPublisher;

        public SpaceDrawableFamilyTransformer(IConcurrentFamilyFacadeFieldIdProvider familyFacadeFieldIdProvider,
            IConcurrentWayToModifyClonedTransformationProvider wayToModifyClonedTransformationProvider,
            IConcurrentEventPublisher eventPublisher)
        {
            Guard.ThrowIf.Argument.IsNull(familyFacadeFieldIdProvider, nameof(familyFacadeFieldIdProvider))
                .IsNull(wayToModifyClonedTransformationProvider, nameof(wayToModifyClonedTransformationProvider))
                .IsNull(eventPublisher, nameof(eventPublisher));
            _transformationFieldId = familyFacadeFieldIdProvider.FromPredefinedFacade<ISpaceDrawable, TransformationMatrix>(f => f.Transformation);
            _wayToModifyClonedTransformationProvider = wayToModifyClonedTransformationProvider;
            _eventPublisher = eventPublisher;
        }

        protected override void TransformBy(PredefinedFamily<ISpaceDrawable> family, MovedObjectAdditionalParameters additionalParameters,
            IRepositoryReadAccess readAccess, TransformationMatrix transformationMatrix)
        {
            // Only the matrix is checked again; the public overload in FamilyTransformationSetter
            // has already rejected a null family. readAccess and additionalParameters are not used
            // by this override.
            Guard.ThrowIf.Argument.IsNull(transformationMatrix, nameof(transformationMatrix));

            var transformation = GetTransformationMatrix(family);
            // The move is the left operand, so it is composed on top of the current
            // transformation; with an identity move, the same matrix is written back unchanged.
            var newTransformation = transformationMatrix * transformation;

            SetTransformation(family, newTransformation);
        }

        protected override void TransformClonedFamily(IRepositoryReadAccess readAccess, ReadOnlyPredefinedFamily<ISpaceDrawable> sourceFamily,
            PredefinedFamily<ISpaceDrawable> clonedFamily, TransformationMatrix transformBy, ICloneMap cloneMap)
        {
            Guard.ThrowIf.Argument.IsNull(transformBy, nameof(transformBy))
                .IsNull(cloneMap, nameof(cloneMap));
            // Reads the property through the repository object rather than the facade, so the
            // provider receives the property value as stored on the object.
            var sourceTransformationValue = sourceFamily.AsRepositoryObject().GetProperty(_transformationFieldId);
            var wayToModifyTransformation = _wayToModifyClonedTransformationProvider.Provide(sourceTransformationValue, cloneMap);

            // KeepDependentValue leaves the clone untouched. The other two cases both end by
            // writing transformBy times the source transformation; the clearing case first resets
            // the value and warns.
            switch (wayToModifyTransformation)
            {
                case WayToModifyClonedProperty.KeepDependentValue:
                    return;
                case WayToModifyClonedProperty.SetConstant:
                    SetConstantTransformation(sourceFamily, clonedFamily, transformBy);
                    break;
                case WayToModifyClonedProperty.ClearDependentValueAndSetConstant:
                    ClearTransformationAndSendWarning(clonedFamily);
                    SetConstantTransformation(sourceFamily, clonedFamily, transformBy);
                    break;
                default:
                    // Any other value stops the clone with an exception instead of leaving the
                    // transformation as it was.
                    throw new ArgumentOutOfRangeException(nameof(wayToModifyTransformation), "Unexpected way to modify transformation");
            }
        }

        /// <summary>
        /// Reads through the read-only facade; used both for the moved family and for the clone's
        /// source.
        /// </summary>
        protected override TransformationMatrix GetTransformationMatrix(ReadOnlyPredefinedFamily<ISpaceDrawable> family) => family.Facade().Transformation;


        private void ClearTransformationAndSendWarning(PredefinedFamily<ISpaceDrawable> clonedFamily)
        {
            // The warning names the cloned family by the name in its family description.
            var message = Strings.FamilyDependentTransformationWasResetAndSetToConstantValue(clonedFamily.AsRepositoryObject().FamilyDescription.Name);
            // The notification is published before the value is cleared, with typeof(object) given
            // as the sender type.
            _eventPublisher.Publish(typeof(object), new ShowNotificationEventArgs(message, NotificationLevel.Warning));
            // The caller writes the constant right after this, so the clone does not end up with a
            // cleared transformation.
            clonedFamily.EditableFacade().ClearValue<TransformationMatrix>(f => f.Transformation);
        }

        private void SetConstantTransformation(ReadOnlyPredefinedFamily<ISpaceDrawable> sourceFamily, PredefinedFamily<ISpaceDrawable> clonedFamily,
            TransformationMatrix transformBy)
        {
            // The constant is built from the source family's matrix, not the clone's, so clearing
            // the clone's value first does not change the result.
            var sourceTransformation = GetTransformationMatrix(sourceFamily);
            var newTransformation = transformBy * sourceTransformation;
            SetTransformation(clonedFamily, newTransformation);
        }

        /// <summary>
        /// Shared by moves and clones; writes the whole matrix through the editable facade.
        /// </summary>
        private static void SetTransformation(PredefinedFamily<ISpaceDrawable> family, TransformationMatrix transformation)
        {
            family.EditableFacade().SetProperty(g => g.Transformation, transformation);
        }
    }
}
