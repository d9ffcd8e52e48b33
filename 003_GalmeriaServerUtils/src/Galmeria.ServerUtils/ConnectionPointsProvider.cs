/*
 * Collects the connection points of a product instance and of all its nested instances, each
 * paired with its global transformation. A stack drives a depth-first walk. Each popped instance
 * adds its own connection points, then pushes its children, each with the parent's transformation
 * combined with the child's local one.
 */
using JetBrains.Annotations;
using Galmeria.ModelRepository.CommonFamilyHelpers.GraphicSymbols;
using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Products;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ServerUtils;

internal static class ConnectionPointsProvider
{
    public static IReadOnlyList<ConnectionPointWithPosition> GetConnectionPointsOfProductInstance(
        [NotNull] IReadOnlyProductInstance productInstance,
        in TransformationMatrixStruct productInstanceTransformation)
    {
        Guard.ThrowIf.Argument.IsNull(productInstance);

        var stack = new Stack<InstanceWithGlobalPosition>();
        stack.Push(new InstanceWithGlobalPosition(productInstance, productInstanceTransformation));

        var result = new List<ConnectionPointWithPosition>();

        while (stack.Count > 0)
        {
            var (instance, transformation) = stack.Pop();

            foreach (var connectionPoint in instance.GetPredefinedFacades<ISpaceConnectionPoint>())
            {
                result.Add(new ConnectionPointWithPosition(new ConnectionPointParameters(connectionPoint), transformation));
            }

            foreach (var nestedInstance in instance.NestedInstances)
            {
                var childTransformation = nestedInstance.GetPredefinedFacadeOrThrow<ISpaceGraphicModel>().Transformation;

                // The parent's global transformation is multiplied by the child's local one. A
                // grandchild therefore ends up with the passed transformation × child ×
                // grandchild, while an instance with no nested instances contributes only points
                // at the passed transformation.
                stack.Push(new InstanceWithGlobalPosition(nestedInstance, transformation * childTransformation));
            }
        }

        return result;
    }

    private sealed record InstanceWithGlobalPosition(
        IReadOnlyProductInstance Instance,
        in TransformationMatrixStruct GlobalPosition);
}
