/*
 * Reads and writes a predefined family's transformation matrix through pluggable getters and
 * setters. Both lists are ordered once at construction, from most to least specific. Each call
 * then uses the first entry that supports the given family. A family with no supporting getter
 * reads as the identity matrix. A family with no supporting setter is left untouched, so moving it
 * has no effect.
 */
using System.Collections.Generic;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ServerUtils.FamilyTransformationAccessors;
using Galmeria.ServerUtils.Moving.DependencyProviders;
using Prisarix.Collections.WriteProtected.Constant.List;
using Prisarix.Collections.WriteProtected.ReadOnly.List;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ServerUtils.Moving;

[InstancePerRequest(typeof(IApplicationLifetimeTag))]
internal sealed class ConcurrentPredefinedFamilyTransformer : IConcurrentPredefinedFamilyTransformer {
    private readonly ConstantList<IMovedFamilyTransformationSetter> _transformationSetters;
    private readonly ConstantList<IFamilyTransformationGetter> _transformationGetters;

    public ConcurrentPredefinedFamilyTransformer(IReadOnlyList<IMovedFamilyTransformationSetter> transformationSetters, IReadOnlyList<IFamilyTransformationGetter> transformationGetters) {
        Guard.ThrowIf.Argument.IsNull(transformationGetters);
        Guard.ThrowIf.Argument.IsNull(transformationSetters);
        // Sorting once here means that every later GetFirstSupportingOrNull lookup returns the
        // most specific supporting entry without re-sorting per call.
        _transformationSetters = transformationSetters.ToReadOnly().SortFromMostToLeastSpecific();
        _transformationGetters = transformationGetters.ToReadOnly().SortFromMostToLeastSpecific();
    }

    public TransformationMatrix GetTransformationMatrix(IReadOnlyPredefinedFamily family) {
        Guard.ThrowIf.Argument.IsNull(family);
        var getter = _transformationGetters.GetFirstSupportingOrNull(family);
        // The identity fallback means a caller that multiplies by this result keeps its own
        // transform unchanged: move * Identity = move.
        return getter?.GetTransformationMatrix(family) ?? TransformationMatrix.Identity;
    }

    public void TransformBy(IPredefinedFamily family, MovedObjectAdditionalParameters additionalParameters, IRepositoryReadAccess readAccess, TransformationMatrix transformationMatrix) {
        Guard.ThrowIf.Argument.IsNull(readAccess);
        Guard.ThrowIf.Argument.IsNull(additionalParameters);
        Guard.ThrowIf.Argument.IsNull(transformationMatrix);
        Guard.ThrowIf.Argument.IsNull(family);
        // Support is tested on the read-only view of the family, the same form
        // GetTransformationMatrix takes, while the chosen setter receives the writable family.
        var setter = _transformationSetters.GetFirstSupportingOrNull(family.AsReadOnly());
        // With no supporting setter the call returns silently rather than throwing.
        if (setter is not null)
        {
            setter.TransformBy(family, additionalParameters, readAccess, transformationMatrix);
        }
    }
}
