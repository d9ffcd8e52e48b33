/*
 * Exposes a room's reference points directly as its grip group, without filtering or
 * transformation, and reports no dependency families.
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
    internal sealed class RoomGripPointProvider : GripPointProvider<IRoom>
    {
        protected override GripGroup GetGripGroup(IRoom room, out IReadOnlyList<FamilyId> dependencies)
        {
            Guard.ThrowIf.Argument.IsNull(room, nameof(room));
            // Dependencies are left null rather than empty, so callers of GetGripGroup must allow
            // for a null list.
            dependencies = null;
            return new GripGroup(room.ReferencePoints);
        }
    }
}
