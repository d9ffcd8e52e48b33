/*
 * Collects program family data for a project. A single lock guards the list, so additions and
 * snapshots made from several threads cannot interleave.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Prisarix.Collections.WriteProtected.Constant.List;

namespace Galmeria.ServerUtils.ProgramRepository.Families;

[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
public sealed class ConcurrentStandardFamilyDataProvider : IConcurrentStandardFamilyDataProvider {
    private readonly ListWithCachedConstantState<ProgramFamilyData> _familyData = new();
    private readonly object _syncRoot = new();

    public void AddRange(ConstantList<ProgramFamilyData> additionalData)
    {
        Guard.ThrowIf.Argument.IsStructNotInitialized(additionalData.IsValid, nameof(additionalData));
        // Empty input returns before the lock is taken.
        if (additionalData.IsEmpty)
        {
            return;
        }
        lock (_syncRoot)
        {
            _familyData.AddRange(additionalData);
        }
    }

    public ConstantList<ProgramFamilyData> GetFamilies()
    {
        lock (_syncRoot)
        {
            // Reading under the same lock keeps a snapshot from being taken while AddRange is
            // part-way through.
            return _familyData.ToConstant();
        }
    }
}
