/*
 * Adds a clone source to a graph under construction. It returns true only when the source's
 * repository object was not yet a node. Otherwise it returns the existing node through context and
 * checks the new source's transformation against it.
 */
using Galmeria.ModelsRepository.Objects;
using Galmeria.ServerUtils.Cloning;
using Prisarix.Collections.WriteProtected.Constant.Dictionary;

namespace Galmeria.ServerUtils.CloningPreprocessing;

internal static class DependencyGraphExtensions
{
    public static bool TryAddCloneableObjectContext(
        this ConstantDictionary<IReadOnlyRepositoryObject, CloneableObjectContext>.Builder dependencyGraph,
        CloneSourceWithTransformation cloneSource,
        out CloneableObjectContext context)
    {
        Guard.ThrowIf.Argument.IsNull(cloneSource);

        if (!dependencyGraph.TryGetValue(cloneSource.RepositoryObject, out context!))
        {
            context = new CloneableObjectContext(cloneSource.RepositoryObject, cloneSource.TransformBy);
            dependencyGraph[cloneSource.RepositoryObject] = context;
            return true;
        }

        // The existing context is kept, and the new source's transformation is only passed to
        // ValidateTransformation.
        context.ValidateTransformation(cloneSource.TransformBy);
        return false;
    }
}
