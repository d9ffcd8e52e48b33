/*
 * Finds joint elements that can join an inserted trace to a victim connection point, checking fit,
 * orientation and placement. The public method looks up the inserted trace's description and picks
 * its connection point nearest the given axis position. It turns a Crossing axis kind into a
 * concrete one and requires the two axes to cross or coincide. It then lazily walks the candidates
 * supplied by brand, rotating, filtering, positioning and shifting each one. Static helpers choose
 * among candidates and rewrite a trace's transformation through its space graphic model facade.
 * TryInsertJointElementToProduct adds a chosen element to a product view. The only instance state
 * is the injected services, held once per project lifetime scope.
 */
#nullable enable

using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;

using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Predefined;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.Views;
using Galmeria.RouteTrace;
using Galmeria.ServerUtils.Trace.Merge;
using Galmeria.Geometry;
using Galmeria.Geometry.Axes;

using Prisarix.Common.Logging;
using Prisarix.Common.ValueObjects.Common;
using Prisarix.Common.InternationalSystemOfUnits;

namespace Galmeria.ServerUtils.Trace;

/// <summary>
/// Services that inserts joint elements in trace repository
/// </summary>
[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed partial class ConcurrentJointElementToTraceInserter
    : IConcurrentJointElementToTraceInserter
{
    /// <summary>
    /// Tries to get the fitting joint elements for the trace maintained the parameter
    /// </summary>
    public bool TryGetJointElementsForTraceToConnectionPoint(
        IRepositoryReadAccess readAccess,
        TraceConnectionPointParameters victimTraceConnectionPointParameters,
        IReadOnlyProductInstance insertedTrace,
        TraceAxisKind traceAxisKind,
        Position3D insertedTraceAxisPosition,
        bool fixedTraceOrientation,
        bool canJointElementLongerThanInsertedTrace,
        out IReadOnlyList<AxialJointElement> insertedJointElements)
    {
        Guard.ThrowIf.Argument.IsNull(victimTraceConnectionPointParameters);
        Guard.ThrowIf.Argument.IsNull(insertedTrace);
        Guard.ThrowIf.Argument.IsNull(readAccess);
        // Assigned first so every early return, true or false, hands back an empty list.
        insertedJointElements = Array.Empty<AxialJointElement>();
        ConnectionForJointElement? victimConnectionPoint = victimTraceConnectionPointParameters.ConnectionForJointElement;

        if(victimConnectionPoint == null) 
        {
            // Without a victim connection there is nothing to join, which counts as success with
            // no joint elements.
            return true;
        }

        if (!_traceDescriptionProvider.TryGetTraceInstanceDescription(insertedTrace, readAccess, out TraceInstanceDescription? insertedTraceDescription))
        {
            return false;
        }

        // The inserted trace's connection point closest to the given axis position is the one a
        // joint element must meet. Its direction drives both the intersection test and the
        // rotation of candidates.
        var insertedTraceConnectionPoint = insertedTraceDescription.Geometry.GetNearestConnectionPoint(insertedTraceAxisPosition);

        // The converted kind and position overwrite the parameters, so every later step uses the
        // concrete axis instead of Crossing.
        if (!TryConvertTraceAxisParameters(victimConnectionPoint, insertedTraceConnectionPoint, traceAxisKind, insertedTraceAxisPosition,
            out traceAxisKind, out insertedTraceAxisPosition))
        {
            return false;
        }

        // The victim axis at the chosen axis kind and the inserted trace axis must cross or lie on
        // one line. Parallel offset or skew axes cannot be joined and return false.
        if (!PlaneGeometryHelper.AreLinesIntersectOrCoincide(victimConnectionPoint.GetTraceAxisPosition(traceAxisKind), victimConnectionPoint.ConnectionPoint.Direction,
            insertedTraceAxisPosition, insertedTraceConnectionPoint.Direction))
        {
            return false;
        }

        IEnumerable<AxialJointElement> axialJointElements = GetAxialJointElements(readAccess, victimConnectionPoint, insertedTraceDescription,
            insertedTraceConnectionPoint, insertedTraceAxisPosition, traceAxisKind, fixedTraceOrientation,
            canJointElementLongerThanInsertedTrace, null);

        // ToList runs the deferred iterator here, so all provider queries, rotations and shifts
        // happen during this call. The caller receives a fixed list, which may be empty.
        insertedJointElements = axialJointElements.ToList();
        return true;
    }

    private bool TryConvertTraceAxisParameters(ConnectionForJointElement victimConnectionPoint,
        in ConnectionPointParameters insertedTraceConnection,
        TraceAxisKind traceAxisKind, Position3D insertedTraceAxisPosition,
        out TraceAxisKind convertedTraceAxisKind, out Position3D convertedInsertedTraceAxisPosition)
    {
        // Only the Crossing kind needs converting; any other kind and position pass through
        // unchanged with success.
        if(traceAxisKind != TraceAxisKind.Crossing)
        {
            convertedTraceAxisKind = traceAxisKind;
            convertedInsertedTraceAxisPosition = insertedTraceAxisPosition;
            return true;
        }

        ConnectionPointParameters victimConnectionParameters = victimConnectionPoint.ConnectionPoint;
        ConnectionPointParameters insertedTraceConnectionWithReversedBackSide = insertedTraceConnection.RevertZDirectionAroundY();

        // The victim parameters are copied into a local because the helper takes both arguments by
        // ref, and the inserted side is passed with its Z reversed around Y. The helper picks the
        // concrete axis kind and the matching inserted axis position, and its failure propagates
        // as false.
        return TraceAxisKindHelper.TryGetIntersectedAxisKind(ref victimConnectionParameters, ref insertedTraceConnectionWithReversedBackSide, out convertedTraceAxisKind, out convertedInsertedTraceAxisPosition);
    }

    private static AxialJointElement? GetMoreSuitableJointElement(IEnumerable<AxialJointElement> axialJointElements, TraceAxisKind traceAxisKind, in ConnectionPointParameters insertedTraceConnectionPoint)
    {
        if (traceAxisKind != TraceAxisKind.BackBottom)
        {
            // Outside BackBottom the first candidate wins, or null for an empty sequence.
            return axialJointElements.FirstOrDefault();
        }

        AxialJointElement? moreSuitableJointElement = null;

        // Ищем наиболее подходящий фитинг пересечения инженерных разводок
        foreach (AxialJointElement axialJointElement in axialJointElements)
        {
            if (moreSuitableJointElement == null)
            {
                // The first candidate is kept as the fallback. It is returned at once unless it is
                // a square half-turn element without alignment slots that is also asymmetric.
                moreSuitableJointElement = axialJointElement;
                // Несимметричные тройники выгоднее вставлять со сдвигом как на 90 град. поворотниках
                if (!HasAxialJointElementRotationOnHalfPiAngle(axialJointElement))
                {
                    break;
                }
                // Симметричные тройники можно вставить изначально по центру
                if (axialJointElement.JointElement.IsSymmetrical())
                {
                    break;
                }
            }

            // The first candidate also reaches this test. The back side direction is the To
            // facade's Y axis when its sides match the inserted connection, otherwise its X axis.
            var connectionFacade = axialJointElement.JointElement.To;
            // Y axis must codirect with the trace direction
            var jointElementBackSideDirection = connectionFacade.SideEquals(insertedTraceConnectionPoint)
                ? connectionFacade.Matrix.YAxis()
                : connectionFacade.Matrix.XAxis();

            // The first candidate whose back side is codirectional with the inserted connection's
            // Y axis replaces the fallback. If none matches, the first candidate is returned.
            if (insertedTraceConnectionPoint.Matrix.YAxis().IsCodirectional(ref jointElementBackSideDirection))
            {
                // Для того чтобы тройник встал так же как вставлен трубопровод
                moreSuitableJointElement = axialJointElement;
                break;
            }
        }

        return moreSuitableJointElement;
    }

    private static bool HasAxialJointElementRotationOnHalfPiAngle(AxialJointElement axialJointElement)
    {
        JointElement jointElement = axialJointElement.JointElement;

        // Example: an element with angle Pi whose From facade is 300 by 300 with no alignment
        // slots qualifies. A 300 by 200 facade, or any nonzero slot count, does not.
        if (!jointElement.Angle.Equals(Angle.Pi, Angle.Epsilon))
        {
            return false;
        }

        var connectionFacade = jointElement.From;

        return
            // Должен быть квадратным
            connectionFacade.Width.Equals(connectionFacade.Height, Length.Epsilon) &&
            // Не должно быть калориферных стеллажей
            connectionFacade.GetActualAlignmentSlotsCount() <= 0u;
    }

    private static void AlignTraceOrientation(in ConnectionPointParameters oppositeTraceConnection, TraceAxisKind traceAxisKind,
        Position3D insertedTraceAxisPosition, IProductInstance traceInstance, in ConnectionPointParameters traceConnection)
    {
        // The two connection points must already coincide within Meter.Epsilon; otherwise the
        // precondition throws before any transformation changes.
        Guard.ThrowIf.Precondition.Failed(oppositeTraceConnection.Position.Equals(traceConnection.Position, Meter.Epsilon),
            "Trace connection point position must equal to the opposite connection point");

        // The opposite connection, with its Z reversed around Y, serves both for the alignment
        // angle and as the reference the trace is rotated about.
        ConnectionPointParameters oppositeTraceConnectionWithReversedBackSide = oppositeTraceConnection.RevertZDirectionAroundY();
        Angle angle = GetAngleToAlignTraceOrientation(oppositeTraceConnectionWithReversedBackSide,
            traceAxisKind, insertedTraceAxisPosition, traceConnection);

        UpdateTraceTransformation(traceInstance, oppositeTraceConnectionWithReversedBackSide, traceConnection, angle);
    }

    private static void UpdateTraceTransformation(IProductInstance traceInstance, in ConnectionPointParameters referenceTraceConnection,
        in ConnectionPointParameters traceConnection, Angle angle)
    {
        // A trace without a space graphic model family cannot be transformed, so this throws
        // instead of returning a result.
        if (!traceInstance.TryGetPredefinedFamily(out ProductInstancePredefinedFamily<ISpaceGraphicModel> spaceGraphicModel))
        {
            throw new InvalidOperationException("Trace product must contain space graphic model");
        }

        // The reference connection's matrix is related to the model's current facade
        // transformation and then applied to the trace connection's matrix. That pose is rotated
        // about the reference direction by the angle. Multiplying by the inverse of the trace
        // connection matrix turns the desired connection pose back into a facade transformation to
        // store.
        TransformationMatrix referenceDeltaTransformation = referenceTraceConnection.Matrix * spaceGraphicModel.Facade().Transformation.Inverse();
        TransformationMatrix desiredTransformation = (traceConnection.Matrix * referenceDeltaTransformation).RotateCoordinateSystem(referenceTraceConnection.Direction, angle);
        TransformationMatrix updatedFacadeTransformation = desiredTransformation * traceConnection.Matrix.Inverse();

        spaceGraphicModel.EditableFacade().SetProperty(facade => facade.Transformation, updatedFacadeTransformation);
    }

    /// <summary>
    /// Rotates the reference connection's coordinate system about its own direction by the angle,
    /// then removes the trace connection's own matrix.
    /// </summary>
    private static TransformationMatrix GetTargetTransformation(in ConnectionPointParameters referenceTraceConnection,
        in ConnectionPointParameters traceConnection, Angle angle) =>
        referenceTraceConnection.Matrix.RotateCoordinateSystem(referenceTraceConnection.Direction, angle) * traceConnection.Matrix.Inverse();

    private IEnumerable<AxialJointElement> GetAxialJointElements(
        IRepositoryReadAccess readAccess,
        ConnectionForJointElement victimConnectionPoint,
        TraceInstanceDescription insertedTrace,
        ConnectionPointParameters insertedTraceConnectionPoint,
        Position3D insertedTraceAxisPosition,
        TraceAxisKind traceAxisKind,
        bool fixedTraceOrientation,
        bool canJointElementLongerThanInsertedTrace,
        HashSet<ModelId>? usedJointElements)
    {
        // It is very important that trace axis may have been converted
        foreach(AxialJointElement axialJointElement in _jointElementProductProvider.GetAxialJointElementsByBrand(readAccess, victimConnectionPoint))
        {
            // We do not need to insert the joint element which is already inserted into the trace scheme
            if (usedJointElements?.Contains(axialJointElement.JointElement.ProductId) == true)
            {
                continue;
            }
            // Each candidate is rotated about the victim direction, with its From axis position
            // fixed, so that its To side faces along the inserted connection's direction.
            // Candidates that cannot be rotated are dropped.
            if (!TryRotateAxialJointElement(axialJointElement, victimConnectionPoint, insertedTraceConnectionPoint.Direction, out AxialJointElement? rotatedAxialJointElement))
            {
                continue;
            }

            // The inserted trace geometry must report which of its axes the rotated From side
            // intersects. That kind must also equal the From side's own converted kind; otherwise
            // the candidate does not fit this trace.
            TraceAxisKind? convertedTraceAxisKind = insertedTrace.Geometry.GetIntersectedAxisKind(rotatedAxialJointElement.JointElement.From);
            if (convertedTraceAxisKind == null)
            {
                continue;
            }

            if (convertedTraceAxisKind != rotatedAxialJointElement.JointElement.From.GetTraceAxisKind().GetConvertedAxisKind())
            {
                continue;
            }
            AxialJointElement resultAxialJointElement = new AxialJointElement(convertedTraceAxisKind.Value, rotatedAxialJointElement.JointElement);

            AxialJointElement victimJoinAxialJointElement;
            // If this joint element is used only to insert, we have to start a trace alignment procedure
            if (usedJointElements?.Contains(axialJointElement.JointElement.ProductId) == true)
            {
                // Rotate joint element facade grip around its To connection point to match the trace
                if (!resultAxialJointElement.TryGetClosestBackSideAxialJointElement(out AxialJointElement? backSideAxialJointElement))
                {
                    continue;
                }
                victimJoinAxialJointElement = backSideAxialJointElement;
            }
            else
            {
                victimJoinAxialJointElement = resultAxialJointElement;
            }

            // Finds where the element's axis must sit to meet the inserted trace axis position at
            // the inserted connection's position. If no such position exists, the candidate is
            // dropped.
            if (!victimJoinAxialJointElement.TryGetAxialPositionForInsertedTraceAxisPosition(insertedTraceAxisPosition,
                insertedTraceConnectionPoint.Position, out Position3D jointElementAxisPosition))
            {
                continue;
            }

            AxialJointElement transformedAxialJointElement = victimJoinAxialJointElement.WithTransformation(jointElementAxisPosition);
            // Only asymmetric elements whose angle is exactly Pi are shifted; every other element
            // is yielded at the computed position, subject to the length check below.
            if (!victimJoinAxialJointElement.JointElement.IsSymmetrical() && victimJoinAxialJointElement.JointElement.Angle.Equals(Angle.Pi))
            {
                AxialJointElement shiftedAxialJointElement;
                if (traceAxisKind == TraceAxisKind.BackBottom)
                {
                    // The best radius for insertion is 90 deg. radius
                    // in this case we shift such radius
                    // Если тройник вставлен для подключения, то внешний радиус крепим с осью трассы для лучшего отображения
                    // а если тройник вставлен только для вставки, то внутренний
                    if (usedJointElements?.Contains(axialJointElement.JointElement.ProductId) == true)
                    {
                        shiftedAxialJointElement = transformedAxialJointElement;
                    }
                    else
                    {
                        // For BackBottom the element is moved along the victim connection's
                        // direction toward its back side.
                        shiftedAxialJointElement = transformedAxialJointElement.ShiftInBackSideDirection(victimConnectionPoint.ConnectionPoint.Direction);
                    }
                }
                else
                {
                    // The best radius for insertion is 45 deg. radius
                    // in this case we shift such elbow as so it
                    // go by the replaced trace axis
                    Angle currentAngle = transformedAxialJointElement.JointElement.From.Matrix.YAxis().AngleTo(insertedTraceConnectionPoint.Matrix.YAxis());
                    AxialJointElement victimAxialJointElement = transformedAxialJointElement.ShiftInBackSideDirection(victimConnectionPoint.ConnectionPoint.Direction);
                    shiftedAxialJointElement = victimAxialJointElement.ShiftInXAxisDirection(Angle.PiOn2 - currentAngle);
                }

                if (usedJointElements?.Contains(axialJointElement.JointElement.ProductId) == true)
                {
                    // Позволяем новый поворотник вставлять длины больше единичной
                    yield return shiftedAxialJointElement;
                }
                else
                {
                    yield return shiftedAxialJointElement.WithSpanValue(1);
                }
            }
            else
            {
                // Новый поворотник добавляем только если мы можем вставлять новый поворотник длины больше чем прокладываемая труба
                if (usedJointElements?.Contains(axialJointElement.JointElement.ProductId) == true && !canJointElementLongerThanInsertedTrace)
                {
                    // This drops only elements whose product is in the set when longer elements
                    // are not allowed. With a null set, every such element is yielded.
                    continue;
                }

                yield return transformedAxialJointElement;
            }
        }
    }

    private static bool TryRotateAxialJointElement(AxialJointElement axialJointElement, ConnectionForJointElement victimConnectionPoint,
        Vector3 expectedDirectionForTo, [MaybeNullWhen(false)] out AxialJointElement result)
    {
        // Rotate the joint element
        var curDirection = axialJointElement.JointElement.To.Direction;
        // The angle runs from the expected direction to the current To direction around the victim
        // connection's direction, so the rotation stays in the plane across that axis.
        var angle = expectedDirectionForTo.AngleTo(curDirection, victimConnectionPoint.ConnectionPoint.Direction);

        // Keeping the From axis position fixed leaves the side that meets the victim in place. The
        // result is null when the rotation fails.
        return axialJointElement.TryRotateAxialJointElementWithFixedFromAxisPosition(angle, out result);
    }

    private bool TryInsertJointElementToProduct(
        IProduct product,
        JointElement jointElement,
        IProductView view,
        RepositoryWriteAccess writeAccess,
        out ProductInstanceId jointElementInstanceId)
    {
        jointElementInstanceId = default;
        // A joint element whose product is missing from the repository throws. A failed insertion
        // into the view returns false with the id left at default.
        if(!writeAccess.TryGetProduct(jointElement.ProductId,
            out IProduct? jointElementProduct, ObjectAccessStrategy.CompareObject))
        {
            throw new InvalidOperationException("Could not find joint element product");
        }

        if (!_productInstanceInserter.TryAddProductInstance(product, jointElementProduct, view,
            out IProductInstance? jointElementInstance, out var errorMessage))
        {
            return false;
        }
        jointElementInstanceId = jointElementInstance.Id;

        if (!jointElementInstance.TryGetPredefinedFamily(
            out ProductInstancePredefinedFamily<ISpaceGraphicModel> spaceGraphicModel))
        {
            throw new InvalidOperationException("Joint element product must contain space graphic model");
        }

        // Задавать видимую модель обязательно необходимо после добавления элемента в представление, т.к. иначе, если у элемента есть сигнатура генератора спецификации,
        // то при добавлении элемента прошлая видимая модель будет затёрта
        spaceGraphicModel.EditableFacade().SetProperty(facade => facade.Transformation, jointElement.Transformation);
        return true;
    }

    /// <summary>
    /// Adds joint element instances to a product view in TryInsertJointElementToProduct.
    /// </summary>
    private readonly IProductInstanceInserter _productInstanceInserter;

    /// <summary>
    /// Supplies the candidate joint elements for a victim connection point, enumerated in
    /// GetAxialJointElements.
    /// </summary>
    private readonly IConcurrentJointElementProductProvider _jointElementProductProvider;

    /// <summary>
    /// Builds the inserted trace's description; a failed lookup makes the public method return
    /// false.
    /// </summary>
    private readonly IConcurrentTraceDescriptionProvider _traceDescriptionProvider;

    private readonly IConcurrentTraceAdjuster _traceAdjuster;

    private readonly IConcurrentTraceMerger _traceMerger;

    public ConcurrentJointElementToTraceInserter(
        IProductInstanceInserter productInstanceInserter,
        IConcurrentJointElementProductProvider jointElementProductProvider,
        IConcurrentTraceDescriptionProvider traceDescriptionProvider,
        IConcurrentTraceAdjuster traceAdjuster,
        IConcurrentTraceMerger traceMerger)
    {
        // Every service is null-checked before any field is assigned.
        Guard.ThrowIf.Argument.IsNull(traceDescriptionProvider);
        Guard.ThrowIf.Argument.IsNull(productInstanceInserter);
        Guard.ThrowIf.Argument.IsNull(jointElementProductProvider);
        Guard.ThrowIf.Argument.IsNull(traceAdjuster);
        Guard.ThrowIf.Argument.IsNull(traceMerger);
        _productInstanceInserter = productInstanceInserter;
        _jointElementProductProvider = jointElementProductProvider;
        _traceDescriptionProvider = traceDescriptionProvider;
        _traceAdjuster = traceAdjuster;
        _traceMerger = traceMerger;
    }
}
