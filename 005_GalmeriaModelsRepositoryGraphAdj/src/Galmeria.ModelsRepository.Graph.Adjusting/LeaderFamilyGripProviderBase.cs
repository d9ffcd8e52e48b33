/*
 * Shared grip logic for leader families: each leader exposes two grips, the leader position at
 * index 0 and the extension line position at index 1, both obtained from the leader transformer in
 * global coordinates. Moving a grip validates the index and hands the shift to the transformer
 * method for that grip. The composition variant ignores the graphic model and takes the same path
 * as a plain family move. The repository is used only to open a read connection when grips are
 * requested.
 */
using Galmeria.ModelsRepository.BasicData.Grips;
using Galmeria.ModelsRepository.BasicData.Leaders;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.LeadersTransformation;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Prisarix.Common.ValueObjects.Common;
using System;
using System.Collections.Generic;

namespace Galmeria.ModelsRepository.Graph.Adjusting
{
    internal abstract class LeaderFamilyGripProviderBase<T> : GripPointProvider<T> where T: class,ILeaderBase
    {
        /// <summary>
        /// Highest valid grip index; together with LeaderPositionGripNumber it bounds the range
        /// checks, so adding a grip means raising it and adding a switch case.
        /// </summary>
        private const int MaxGripNumber = 1;
        private const int LeaderPositionGripNumber = 0;
        private const int ExtensionLinePositionGripNumber = 1;
        private readonly IConcurrentRepository _repository;
        private readonly IConcurrentLeaderTransformer _leaderTransformer;

        protected LeaderFamilyGripProviderBase(IConcurrentLeaderTransformer leaderTransformer, IConcurrentRepository repository)
        {
            Guard.ThrowIf.Argument.IsNull(repository, nameof(repository));
            Guard.ThrowIf.Argument.IsNull(leaderTransformer, nameof(leaderTransformer));
            _leaderTransformer = leaderTransformer;
            _repository = repository;
        }

        protected override void MoveGripAtIndexInFamilyComposition(
            IRepositoryReadAccess readAccess,
            PredefinedFamily<T> leaderFamily,
            ProductInstancePredefinedFamily<ISpaceGraphicModel> graphicModelFamily,
            int gripNumber,
            SpaceVector shift)
        {
            Guard.ThrowIf.Argument.IsNull(readAccess, nameof(readAccess));
            Guard.ThrowIf.Argument.OutOfRange(gripNumber, LeaderPositionGripNumber, MaxGripNumber, nameof(gripNumber));
            MoveGripAtIndexInFamily(readAccess, leaderFamily, gripNumber, shift);
        }
      

        protected override void MoveGripAtIndexInFamily(
            IRepositoryReadAccess readAccess,
            PredefinedFamily<T> leaderFamily,
            int gripNumber,
            SpaceVector shift)
        {
            Guard.ThrowIf.Argument.IsNull(readAccess, nameof(readAccess));
            Guard.ThrowIf.Argument.OutOfRange(gripNumber, LeaderPositionGripNumber, MaxGripNumber, nameof(gripNumber));
            switch (gripNumber)
            {
                case LeaderPositionGripNumber:
                    _leaderTransformer.TransformLeaderPosition(readAccess, leaderFamily, ref shift);
                    break;
                case ExtensionLinePositionGripNumber:
                    _leaderTransformer.TransformExtensionLinePosition(readAccess, leaderFamily, ref shift);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(gripNumber), gripNumber, null);
            }
        }

        protected override GripGroup GetGripGroup(T facade, out IReadOnlyList<FamilyId> dependencies)
        {
            Guard.ThrowIf.Argument.IsNull(facade, nameof(facade));
            // GetGripGroup receives no connection from its caller, so it opens its own read
            // connection and disposes it when the method returns.
            using var readAccess = _repository.ReadConnection(true);
            var position = _leaderTransformer.GetGlobalPositionsWithDependencies(readAccess, facade, out dependencies);
            // Array order fixes the grip indices: the leader position becomes grip 0 and the
            // extension line position grip 1, matching the constants that MoveGripAtIndexInFamily
            // switches on.
            return new GripGroup(new[] { position.LeaderPosition3D, position.ExtensionLinePosition3D  });
        }
    }
}
