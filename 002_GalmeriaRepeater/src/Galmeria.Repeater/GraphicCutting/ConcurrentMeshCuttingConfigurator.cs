/*
 * Prepares the mesh of a graphic product instance for automatic cutting, either along a linear
 * volume or along a repeat axis. Both entry points look up the instance's space graphic model and
 * static graphic base families and invert the combined model-and-mesh transformation. They then
 * write a cut direction and a cut start derived from that inverse into the mesh; the volume
 * variant first composes the volume's transformation into it. The cut length is written as a
 * formula bound to the volume, or to the axis and repeat parameters. Missing families surface as
 * exceptions, so whenever the methods return, they report success with a null error.
 */
using Prisarix.Common.InternationalSystemOfUnits;
using Prisarix.Common.ValueObjects.Common;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Products;

namespace Galmeria.Repeater.GraphicCutting;

/// <summary>
/// Конфигуратор обрезки сетки вдоль линейного объёма или вдоль оси размножения.
/// </summary>
[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentMeshCuttingConfigurator : IConcurrentMeshCuttingConfigurator, IConcurrentGraphicCuttingConfigurator
{
    /// <inheritdoc />
    public bool TryConfigure(RepositoryWriteAccess access, IProductInstance graphicProductInstance, ProductPredefinedFamily<ILinearVolume> volumeFamily, [System.Diagnostics.CodeAnalysis.MaybeNullWhen(true)] out string error)
    {
        // Only the graphic instance is checked; the volume family is used without a null check.
        Guard.ThrowIf.Argument.IsNull(graphicProductInstance);

        var (spaceModelProductInstanceFamily, proxyMeshFamily) = GetTransformationAndMesh(graphicProductInstance);

        var spaceModel = spaceModelProductInstanceFamily.Facade();

        ConfigureMeshForAutoCutting(proxyMeshFamily, spaceModel, volumeFamily.Facade());

        // Every failure path throws instead of returning false, so error is null whenever this
        // method returns.
        error = null;
        return true;
    }

    /// <inheritdoc />
    public bool TryConfigure(IProductInstance graphicProductInstance, ProductPredefinedFamily<IAxis> axisFamily, ProductPredefinedFamily<IRepeatAlongAxisParameters> repeatParamsFamily, [System.Diagnostics.CodeAnalysis.MaybeNullWhen(true)] out string error)
    {
        Guard.ThrowIf.Argument.IsNull(graphicProductInstance);

        var (spaceModelProductInstanceFamily, proxyMeshFamily) = GetTransformationAndMesh(graphicProductInstance);

        var spaceModel = spaceModelProductInstanceFamily.Facade();

        // Passing both the axis facade and the repeat-parameter facade selects the overload whose
        // cut length depends on both.
        ConfigureMeshForAutoCutting(proxyMeshFamily, spaceModel, axisFamily.Facade(), repeatParamsFamily.Facade());

        error = null;
        return true;
    }

    /// <summary>
    /// Returns both families that either overload needs. The space model uses an OrThrow lookup. A
    /// failed TryGet for the mesh family is turned into an InvalidOperationException here, so both
    /// lookups fail by throwing rather than by returning a flag.
    /// </summary>
    private static (ProductInstancePredefinedFamily<ISpaceGraphicModel> spaceModelProductInstanceFamily, ProductInstancePredefinedFamily<IStaticGraphicBase> proxyMeshFamily) GetTransformationAndMesh(IProductInstance graphicProductInstance)
    {
        var spaceModelProductInstanceFamily = graphicProductInstance.GetPredefinedFamilyOrThrow<ISpaceGraphicModel>();

        if (!graphicProductInstance.TryGetStaticGraphicsBase(out var proxyMeshFamily))
        {
            throw new InvalidOperationException($"Single family {typeof(IStaticGraphicBase)} does not exist");
        }

        return (spaceModelProductInstanceFamily, proxyMeshFamily);
    }

    /// <summary>
    /// Настроить сетку на обрезку вдоль оси размножения.
    /// </summary>
    private static void ConfigureMeshForAutoCutting(
        ProductInstancePredefinedFamily<IStaticGraphicBase> meshFamily,
        ISpaceGraphicModel meshInstanceGraphicModel,
        IAxis axisFamily,
        IRepeatAlongAxisParameters repeatParamsFamily)
    {
        var invertedMeshTransform = GetInvertedMeshTransform(meshFamily, meshInstanceGraphicModel);

        var meshPropertiesSetter = meshFamily.EditableFacade();

        SetCutDirection(meshPropertiesSetter, invertedMeshTransform);

        SetCutStart(meshPropertiesSetter, invertedMeshTransform);

        // Direction and start are fixed values computed now, whereas CutLength is set as a formula
        // over the axis and repeat-parameter presences.
        meshPropertiesSetter.SetFormulaValue(
            spaceMesh => spaceMesh.CutLength,
            axisFamily.AsPresence(),
            repeatParamsFamily.AsPresence(),
            RepeaterPropertySetter.CutOfSegmentWithoutLinearVolumeExpression());
    }

    /// <summary>
    /// Настроить сетку на обрезку вдоль линейного объёма.
    /// </summary>
    private static void ConfigureMeshForAutoCutting(
        ProductInstancePredefinedFamily<IStaticGraphicBase> meshFamily,
        ISpaceGraphicModel meshInstanceGraphicModel,
        ILinearVolume volumeFamily)
    {
        var invertedMeshTransform = GetInvertedMeshTransform(meshFamily, meshInstanceGraphicModel);

        // The volume's transformation is multiplied onto the right of the inverse. The Z axis and
        // translation read below therefore come from this composed matrix, not from the inverse
        // alone as in the axis overload.
        invertedMeshTransform *= volumeFamily.Transformation;

        var meshPropertiesSetter = meshFamily.EditableFacade();

        SetCutDirection(meshPropertiesSetter, invertedMeshTransform);

        SetCutStart(meshPropertiesSetter, invertedMeshTransform);

        // In this variant the length formula depends on the volume's presence only.
        meshPropertiesSetter.SetFormulaValue(
            spaceMesh => spaceMesh.CutLength,
            volumeFamily.AsPresence(),
            RepeaterPropertySetter.CutOfSegmentWithLinearVolumeExpression());
    }

    /// <summary>
    /// Получить трансформацию, обратную общей трансформации меша и модели
    /// </summary>
    private static TransformationMatrix GetInvertedMeshTransform(ProductInstancePredefinedFamily<IStaticGraphicBase> meshFamily, ISpaceGraphicModel meshInstanceGraphicModel)
    {
        // The model transformation is multiplied by the mesh's own transformation before
        // inverting, so the result undoes both at once.
        return (meshInstanceGraphicModel.Transformation * meshFamily.Facade().Transformation).Inverse();
    }

    /// <summary>
    /// Установить направление обрезки сетки.
    /// </summary>
    private static void SetCutDirection(IFamilyFacadePropertiesSetter<IStaticGraphicBase> meshPropertiesSetter, TransformationMatrix invertedMeshTransform)
    {
        // The cut direction is the Z axis of the given matrix, stored without normalisation.
        meshPropertiesSetter
            .SetProperty(spaceMesh => spaceMesh.CutDirection, invertedMeshTransform.ZAxis());
    }

    /// <summary>
    /// Установить точку начала обрезки сетки.
    /// </summary>
    private static void SetCutStart(IFamilyFacadePropertiesSetter<IStaticGraphicBase> meshPropertiesSetter, TransformationMatrix invertedMeshTransform)
    {
        // The start is the matrix translation projected onto its Z axis, shifted by Meter.Epsilon.
        // For example, with Z axis (0, 0, 1) and translation (2, 3, 5) it is 5 m plus Epsilon.
        meshPropertiesSetter
            .SetProperty(spaceMesh => spaceMesh.CutStart,
                PositionAlongVector(invertedMeshTransform.ZAxis(), invertedMeshTransform.Translation) + Meter.Epsilon);
    }


    /// <summary>
    /// A plain dot product of the vector with the point's coordinates, returned as Meter. It equals
    /// a distance along the vector only when the vector has unit length.
    /// </summary>
    private static Meter PositionAlongVector(Vector3 vector, Position3D point) =>
        vector.X * point.X + vector.Y * point.Y + vector.Z * point.Z;
}
