/*
 * Recomputes the cached parametric state of every parametric graphic part inside a trace. For each
 * part it evaluates the part's custom family properties once. It passes them, with the part's
 * parametric data, to the extractor to get connection points and surface area. It then stores both
 * as a new `ParametricGraphicState` on the part's transient family.
 */
using System.Collections.Generic;
using System.Threading;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Products;
using Galmeria.ParametricModeling;

namespace Galmeria.ServerUtils.Trace
{
    [InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
    internal sealed class ConcurrentParametricUpdater : IConcurrentParametricUpdater
    {
        private readonly IConcurrentParametricModelExtractor _parametricModelExtractor;

        public ConcurrentParametricUpdater(IConcurrentParametricModelExtractor parametricModelExtractor)
        {
            Guard.ThrowIf.Argument.IsNull(parametricModelExtractor, nameof(parametricModelExtractor));
            _parametricModelExtractor = parametricModelExtractor;
        }

        public void Update(IProductInstance trace)
        {
            // A null trace throws before any part is touched.
            Guard.ThrowIf.Argument.IsNull(trace, nameof(trace));

            var parametricGraphics = trace.GetInstancesOfFamily<IParametricGraphic>(true);
            foreach (var tracePart in parametricGraphics)
            {
                // Evaluated once per part and shared by both extractions, so connection points and
                // surface area are computed from the same property values.
                var tracePartParametersExtendedProperties = tracePart.AsReadOnly().AsFamilyComposition()
                    .EvaluateCustomFamiliesFirstPropertyInstances();
                var data = tracePart.GetPredefinedFamilyOrThrow<IParametricGraphic>().Facade().Data;
                // `CancellationToken.None` means neither extraction can be cancelled from here;
                // `Update` runs each part to completion.
                var connectionPoints = _parametricModelExtractor.ExtractConnectionPoints(
                    CancellationToken.None, data, tracePartParametersExtendedProperties);
                var surfaceArea = _parametricModelExtractor.ExtractSurfaceArea(
                    CancellationToken.None, data, tracePartParametersExtendedProperties);

                // The state is rebuilt from scratch and overwrites any previous one. The transient
                // family is attached first if the part lacks it, so every part ends up with a
                // state.
                var state = new ParametricGraphicState(connectionPoints, surfaceArea);
                tracePart.GetOrAttachTransientFamily<IParametricGraphic>().TransientEditableFacade()
                    .SetProperty(p => p.ParametricGraphicState, state);
            }
        }
    }
}
