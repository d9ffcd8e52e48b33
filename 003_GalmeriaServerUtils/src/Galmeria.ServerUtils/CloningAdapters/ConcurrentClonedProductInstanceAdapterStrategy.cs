/*
 * Handles cloned product instances during a clone operation. It adds each clone to the destination
 * product and decides how the clone's transformation is derived from the source. A provider
 * chooses the approach from the source's transformation property and the clone map. The
 * transformation is then left as is, set to a constant, or cleared with a warning notification and
 * then set to a constant. Modification after cloning does nothing for product instances.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.EventBroker;
using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.Cloning;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.ObjectsProperties;
using Galmeria.ModelsRepository.Objects;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.Views;
using Galmeria.Notification;
using Galmeria.ServerUtils.CloningPostprocessing;
using Prisarix.Common.ValueObjects.Common;
using Galmeria.ServerUtils.Resources;
using System;

namespace Galmeria.ServerUtils.CloningAdapters;

/// <summary>
/// One instance exists per lifetime scope matching the project tag, shared by all clone operations
/// in that scope.
/// </summary>
[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentClonedProductInstanceAdapterStrategy : IConcurrentClonedSpaceObjectAdapterStrategy
{
    private readonly IConcurrentProductInstanceTransformer _productInstanceTransformer;
    private readonly IConcurrentWayToModifyClonedTransformationProvider _wayToModifyClonedTransformationProvider;
    private readonly IConcurrentEventPublisher _eventPublisher;

    public ConcurrentClonedProductInstanceAdapterStrategy(
        IConcurrentRepositoryDataSchema dataSchema,
        IConcurrentProductInstanceTransformer productInstanceTransformer,
        IConcurrentWayToModifyClonedTransformationProvider wayToModifyClonedTransformationProvider,
        IConcurrentEventPublisher eventPublisher)
    {
        Guard.ThrowIf.Argument.IsNull(productInstanceTransformer);
        Guard.ThrowIf.Argument.IsNull(dataSchema);
        Guard.ThrowIf.Argument.IsNull(wayToModifyClonedTransformationProvider);
        Guard.ThrowIf.Argument.IsNull(eventPublisher);

        // DataTypeId comes from the schema's product instance data and is the key this strategy is
        // found under.
        DataTypeId = dataSchema.GetProductInstanceData().DataTypeId;
        _productInstanceTransformer = productInstanceTransformer;
        _wayToModifyClonedTransformationProvider = wayToModifyClonedTransformationProvider;
        _eventPublisher = eventPublisher;
    }

    public DataTypeId DataTypeId { get; }

    public void AddClonedObjectToModel(IReadWriteRepositoryObject clonedObject, IProduct destinationProduct, IProductView? destinationView)
    {
        Guard.ThrowIf.Argument.IsNull(destinationProduct);
        Guard.ThrowIf.Argument.IsNull(clonedObject);

        // The cast throws InvalidCastException for any object that is not an IProductInstance.
        var clonedProductInstance = (IProductInstance)clonedObject;

        destinationProduct.AddClonedProductInstance(clonedProductInstance);
    }

    public void TransformClonedObject(
        IRepositoryReadAccess readAccess,
        ICloneMap cloneMap,
        ClonePair clonePair,
        TransformationMatrix transformBy)
    {
        // readAccess is neither checked nor passed on; only the three remaining arguments are
        // required.
        Guard.ThrowIf.Argument.IsNull(transformBy);
        Guard.ThrowIf.Argument.IsNull(clonePair);
        Guard.ThrowIf.Argument.IsNull(cloneMap);

        TransformClonedObject(cloneMap, clonePair, transformBy);
    }

    /// <summary>
    /// Product instances need no change after cloning, so this method does nothing and accepts any
    /// arguments, including null.
    /// </summary>
    public void ModifyClonedObject(IReadWriteRepositoryObject clonedObject, IProduct destinationProduct)
    {
    }

    private void TransformClonedObject(ICloneMap cloneMap, ClonePair clonePair, TransformationMatrix transformBy)
    {
        var cloneSource = (IReadOnlyProductInstance)clonePair.SourceObject;
        var clonedObject = (IProductInstance)clonePair.ClonedObject;

        // The provider is given the source's transformation property, not a matrix, so it can
        // judge whether that value depends on something else.
        var cloneSourceTransformation = _productInstanceTransformer.GetTransformationProperty(cloneSource);

        // The clone map is passed along so the provider can take into account what else was cloned
        // in the same operation.
        var wayToModifyTransformation = _wayToModifyClonedTransformationProvider.Provide(
           cloneSourceTransformation,
           cloneMap);

        switch (wayToModifyTransformation)
        {
            // The clone keeps whatever dependent transformation it got from cloning, and
            // transformBy is not applied.
            case WayToModifyClonedProperty.KeepDependentValue:
                return;
            case WayToModifyClonedProperty.SetConstant:
                SetConstantTransformation(cloneSource, clonedObject, transformBy);
                break;
            // The dependent value is cleared and the warning sent before the constant is set.
            // Setting the constant after the clear means the clear cannot wipe out the new matrix.
            case WayToModifyClonedProperty.ClearDependentValueAndSetConstant:
                ClearTransformationAndSendWarning(clonedObject);
                SetConstantTransformation(cloneSource, clonedObject, transformBy);
                break;
            default:
                // Any value the switch does not list throws ArgumentOutOfRangeException, so a new
                // way added later cannot be silently ignored.
                throw new ArgumentOutOfRangeException(nameof(wayToModifyTransformation), "Unexpected way to modify transformation");
        }
    }

    private void ClearTransformationAndSendWarning(IProductInstance clonedObject)
    {
        // The warning text includes the clone's product instance name, so the user can tell which
        // instance lost its dependent transformation.
        string notification = Strings.ProductInstanceDependentTransformationWasResetAndSetToConstantValue(clonedObject.GetProductInstanceName());

        // The notification is published as a Warning-level ShowNotificationEventArgs.
        _eventPublisher.Publish(typeof(object), new ShowNotificationEventArgs(notification, NotificationLevel.Warning));

        _productInstanceTransformer.ClearTransformationMatrix(clonedObject);
    }

    private void SetConstantTransformation(IReadOnlyProductInstance cloneSource, IProductInstance clonedObject, TransformationMatrix transformBy)
    {
        // The source's current matrix is read, not the clone's, so the result does not depend on
        // what cloning left in the clone.
        var cloneSourceTransformation = _productInstanceTransformer.GetTransformationMatrix(cloneSource);

        // transformBy is the left operand, and matrix products generally depend on operand order.
        // Example: a source translation by (1,0,0) combined with a transformBy translation by
        // (0,2,0) gives a translation by (1,2,0).
        var newConstantTransformation = transformBy * cloneSourceTransformation;

        _productInstanceTransformer.SetTransformationMatrix(clonedObject, newConstantTransformation);
    }
}
