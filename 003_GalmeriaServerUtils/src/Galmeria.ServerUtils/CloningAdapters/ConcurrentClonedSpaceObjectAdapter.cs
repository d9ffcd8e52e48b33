/*
 * Builds a dictionary from every supplied adapter strategy, keyed by the DataTypeId each strategy
 * reports, so a strategy can be looked up by an object's data type. One instance exists per
 * lifetime scope matching the project tag, so the dictionary is built once per such scope.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.Cloning;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Objects;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.Views;
using Prisarix.Collections.WriteProtected.Constant.Dictionary;
using Prisarix.Common.ValueObjects.Common;
using System.Collections.Generic;

namespace Galmeria.ServerUtils.CloningAdapters;

[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentClonedSpaceObjectAdapter : IConcurrentClonedSpaceObjectAdapter
{
    private readonly ConstantDictionary<DataTypeId, IConcurrentClonedSpaceObjectAdapterStrategy> _cloningStrategies;

    public ConcurrentClonedSpaceObjectAdapter(IReadOnlyList<IConcurrentClonedSpaceObjectAdapterStrategy> cloningStrategies)
    {
        Guard.ThrowIf.Argument.IsNull(cloningStrategies);

        // Each strategy's DataTypeId property is read once, here, to form its key.
        _cloningStrategies = cloningStrategies.ToConstantDictionary(strategy => strategy.DataTypeId);
    }
}
