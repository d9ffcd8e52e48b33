/*
 * Grips and resizing for space connection points. A calculator chosen by the connection's profile
 * supplies corner grips and turns a grip drag into new parameters. Grips are produced only for
 * connections whose root path has at least one entry, and dragging has an effect only in a family
 * composition, where the graphic model's transformation and the connection's width and height are
 * rewritten together.
 */
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.BasicData.Grips;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Prisarix.Common.ValueObjects.Common;
using System.Collections.Generic;

namespace Galmeria.ModelsRepository.Graph.Adjusting
{
    [GripPointProvider]
    internal sealed class SpaceConnectionGripsProvider : GripPointProvider<ISpaceConnectionPoint>
    {
        private readonly GripsCalculators.IConcurrentSpaceConnectionCalculatorProvider _calculatorProvider;

        public SpaceConnectionGripsProvider(GripsCalculators.IConcurrentSpaceConnectionCalculatorProvider calculatorProvider)
        {
            Guard.ThrowIf.Argument.IsNull(calculatorProvider, nameof(calculatorProvider));
            _calculatorProvider = calculatorProvider;
        }

        protected override GripGroup GetGripGroup(ISpaceConnectionPoint connection, out IReadOnlyList<FamilyId> dependencies)
        {
            Guard.ThrowIf.Argument.IsNull(connection, nameof(connection));
            dependencies = null;
            var positions = new List<Position3D>();
            var calculator = _calculatorProvider.Provide(connection.Profile);
            // Root path length decides the grips: length 0 gives an empty group, length 1 gives
            // the origin plus the calculator's corner grips, and length 2 or more gives only the
            // origin.
            if (connection.FamilyId.ContextId.RootPathId.Length > 0)
            {
                positions.Add(Position3D.Zero);
            }
            if (connection.FamilyId.ContextId.RootPathId.Length == 1)
            {
                // The identity matrix keeps the corner grips in the connection's own coordinates
                // instead of placing them through a model transformation.
                var parameters = new ConnectionPointParameters(TransformationMatrix.Identity, connection);
                positions.AddRange(calculator.GetCornerGrips(ref parameters));
            }
            return new GripGroup(positions);
        }

        protected override void MoveGripAtIndexInFamily(IRepositoryReadAccess readAccess, PredefinedFamily<ISpaceConnectionPoint> family, int gripNumber, SpaceVector shift)
        {
            // do nothing
        }

        protected override void MoveGripAtIndexInFamilyComposition(
            IRepositoryReadAccess readAccess,
            PredefinedFamily<ISpaceConnectionPoint> facade,
            ProductInstancePredefinedFamily<ISpaceGraphicModel> graphicModel,
            int gripNumber,
            SpaceVector shift)
        {
            var transform = graphicModel.Facade().Transformation;
            var calculator = _calculatorProvider.Provide(facade.Facade().Profile);
            var oldParameters = new ConnectionPointParameters(transform, facade.Facade());
            // If the calculator rejects the drag, nothing is written. On success the new matrix
            // goes to the graphic model and the new height and width to the connection, so
            // transform and size change together.
            if (calculator.TryGetParameters(ref oldParameters, gripNumber, shift, out var newParameters))
            {
                graphicModel.EditableFacade().SetProperty(x => x.Transformation, newParameters.Matrix);
                facade.EditableFacade().SetProperty(x => x.Height, newParameters.Height);
                facade.EditableFacade().SetProperty(x => x.Width, newParameters.Width);
            }
        }
    }
}
