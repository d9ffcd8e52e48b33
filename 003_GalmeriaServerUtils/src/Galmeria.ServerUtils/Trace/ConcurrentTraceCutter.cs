/*
 * Cuts an object into a trace of a work product, working from the object's grips. The grips and
 * their transformation are first turned into joint elements and a source pipe part. The first
 * joint element's trunk center is then used to look for a nested instance of the work product
 * whose connection point is an incut point. The joint elements are narrowed to those usable at
 * that connection, and the first that passes size verification and yields a relocated variation is
 * handed to TryIncutElementToTrace with the view and source pipe part. Each stage returns false to
 * stop the whole chain early.
 */
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.Geometry.Axes;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.ProductViews;
using Galmeria.ModelsRepository.Views;
using Galmeria.RouteTrace;
using Prisarix.Collections.WriteProtected.ReadOnly.List;
using Prisarix.Common.ValueObjects.Common;
using Prisarix.Extensions;

namespace Galmeria.ServerUtils.Trace;

[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed partial class ConcurrentTraceCutter : IConcurrentTraceCutter
{
    /// <summary>
    /// Collaborators from the constructor; every instance method goes through them, so none may be
    /// null.
    /// </summary>
    private readonly IConcurrentProductInstanceTransformer _productInstanceTransformer;
    private readonly IConcurrentJointElementProductProvider _jointElementProductProvider;
    private readonly IConcurrentTraceConnectionPointParametersProvider _traceConnectionPointParametersProvider;
    private readonly IConcurrentTraceAdjuster _traceAdjuster;
    
    
    public ConcurrentTraceCutter(
        IConcurrentJointElementProductProvider jointElementProductProvider,
        IConcurrentTraceConnectionPointParametersProvider traceConnectionPointParametersProvider,
        IConcurrentTraceAdjuster traceAdjuster,
        IConcurrentProductInstanceTransformer productInstanceTransformer)
    {
        // The checks run before any field is set, so a null dependency fails construction instead
        // of failing later inside an incut call.
        Guard.ThrowIf.Argument.IsNull(productInstanceTransformer);
        Guard.ThrowIf.Argument.IsNull(jointElementProductProvider);
        Guard.ThrowIf.Argument.IsNull(traceConnectionPointParametersProvider);
        Guard.ThrowIf.Argument.IsNull(traceAdjuster);

        _jointElementProductProvider = jointElementProductProvider;
        _traceConnectionPointParametersProvider = traceConnectionPointParametersProvider;
        _traceAdjuster = traceAdjuster;
        _productInstanceTransformer = productInstanceTransformer;
    }
    
    
    public bool TryIncutObjectToTrace(
        RepositoryWriteAccess writeAccess,
        ProductInstanceId workProductId,
        ViewId viewId,
        ReadOnlyList<InstanceGrip> grips,
        TransformationMatrix transformationForGrips,
        out ProductInstanceId traceId
    )
    {
        // Grips is a struct, so it is checked for initialization rather than for null.
        Guard.ThrowIf.Argument.IsStructNotInitialized(grips.IsValid);
        Guard.ThrowIf.Argument.IsNull(transformationForGrips);

        // Set before the first early return, so every false result leaves traceId as Empty.
        traceId = ProductInstanceId.Empty;

        // The work product is looked up by the model id inside the work product id.
        if (!writeAccess.TryGetProduct(workProductId.DataObjectId.ModelId, out var workProduct) ||
            !writeAccess.TryGetProductView(viewId, out var view))
            return false;

        if (!TryGetJointElements(grips, transformationForGrips, writeAccess, out var jointElements, out var sourcePipePart))
            return false;

        // Both the chosen connection and the narrowed joint elements feed the alignment step, so
        // later steps never see elements that failed CanBeUsedFor.
        if (!TryGetConnectionForJointElement(writeAccess.ReadAccess, jointElements, workProduct, out var connectionForJointElement, out var filteredJointElements))
            return false;
        
        if (!TryGetAlignedJointElement(connectionForJointElement, filteredJointElements, out var alignedJointElement))
            return false;
        
        return TryIncutElementToTrace(writeAccess, workProduct, view, sourcePipePart, connectionForJointElement, alignedJointElement, out traceId);
    }

    /// <summary>
    /// Returns the first joint element, in list order, that passes VerifyTraceSizes on the from
    /// side and yields a relocated variation for that side.
    /// </summary>
    private bool TryGetAlignedJointElement(
        ConnectionForJointElement connectionForJointElement,
        IReadOnlyList<JointElement> jointElements,
        out JointElement alignedJointElement
    )
    {
        foreach (var jointElement in jointElements)
        {
            var trunkLength = GetTrunkLength(jointElement);
            // Half the trunk length is passed to the size check; a 400 trunk passes 200.
            if (jointElement.VerifyTraceSizes(Distance.CreateOrThrow(trunkLength / 2), connectionForJointElement, isFrom: true) &&
                jointElement.TryGetFirstRelocatedVariationForFromSide(connectionForJointElement, out alignedJointElement)
            )
                return true;
        }
        
        alignedJointElement = default;
        return false;
    }
    
    private bool TryGetConnectionForJointElement(
        IRepositoryReadAccess readAccess,
        IReadOnlyList<JointElement> jointElements,
        IProduct workProduct,
        [MaybeNullWhen(false)] out ConnectionForJointElement targetConnectionForJointElement,
        [MaybeNullWhen(false)] out IReadOnlyList<JointElement> filteredJointElements
    )
    {
        targetConnectionForJointElement = default;
        filteredJointElements = default;
        
        // With no joint elements there is no grip position, so the search is not attempted.
        if (jointElements.IsEmpty())
            return false;

        // The Boolean result is discarded, so gripPosition is used even when TryGetTrunkCenter
        // fails.
        _ = jointElements.First().TryGetTrunkCenter(out var gripPosition)
            .ReportIfFalse("Joint element cannot be incut into track");

        // Only the first nested instance with an incut connection point decides the result; if
        // none of the elements suits it, later instances are not tried.
        foreach (var productInstance in workProduct.NestedInstances)
        {
            if (!_traceConnectionPointParametersProvider.TryGetConnectionPointForProductInstance(readAccess, productInstance.Id, gripPosition, out var traceConnectionPoint))
                continue;
            
            var connectionForJointElement = traceConnectionPoint.ConnectionForJointElement;
            if (connectionForJointElement?.IsIncutPoint() != true)
                continue;

            filteredJointElements = jointElements
                .Where(item => item.CanBeUsedFor(connectionForJointElement, item.To, true))
                .ToImmutableArray();

            targetConnectionForJointElement = connectionForJointElement;
            return !filteredJointElements.IsEmpty();
        }
        
        return false;
    }
    
    /// <summary>
    /// A trunk length equal to zero within epsilon falls back to the From-to-To distance, so From
    /// (0,0,0) and To (300,0,0) give 300.
    /// </summary>
    private static Distance GetTrunkLength(JointElement jointElement)
    {
        var trunkLength = jointElement.TrunkLength;

        return !trunkLength.Equals(Distance.Zero, Distance.Epsilon)
            ? jointElement.TrunkLength
            : jointElement.From.Position.DistanceTo(jointElement.To.Position);
    }

    /// <summary>
    /// Two elements match when their From geometry is equal and their trunk lengths, including the
    /// fallback, agree within epsilon.
    /// </summary>
    private static bool SameJointElements(JointElement first, JointElement second)
    {
        return first.From
            .GeometryEquals(second.From)
            && GetTrunkLength(first)
                .Equals(GetTrunkLength(second), Distance.Epsilon);
    }
}
