/*
 * Declares a trace adjuster that keeps a space-object clone service and a trace axis resetter,
 * both supplied by the constructor. Neither is used by any member declared here. It also declares
 * a trace axis resetter type with no members of its own.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.Geometry.Geometric;
using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Graph;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.Views;
using Galmeria.ParametricModeling;
using Galmeria.ServerUtils.Cloning;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ServerUtils.Trace
{
    /// <summary>
    /// Класс, реализующий интерфейс доступа к функциям по редактированию трассы в параекктной модели
    /// </summary>
    [InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
    internal sealed class ConcurrentTraceAdjuster : IConcurrentTraceAdjuster
    {
        /// <summary>
        /// Set once in the constructor and never reassigned.
        /// </summary>
        private readonly ISpaceObjectCloneService _spaceObjectCloneService;
        private readonly IConcurrentTraceAxisResetter _traceAxisResetter;

        public ConcurrentTraceAdjuster(ISpaceObjectCloneService spaceObjectCloneService, IConcurrentTraceAxisResetter traceAxisResetter)
        {
            // The resetter is checked first, so when both arguments are null the exception names
            // `traceAxisResetter`.
            Guard.ThrowIf.Argument.IsNull(traceAxisResetter, nameof(traceAxisResetter));
            Guard.ThrowIf.Argument.IsNull(spaceObjectCloneService, nameof(spaceObjectCloneService));
            _spaceObjectCloneService = spaceObjectCloneService;
            _traceAxisResetter = traceAxisResetter;
        }
    }

    /// <summary>
    /// Declares no members of its own.
    /// </summary>
    [InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
    internal sealed class ConcurrentTraceAxisResetter : IConcurrentTraceAxisResetter
    {
    }

}
