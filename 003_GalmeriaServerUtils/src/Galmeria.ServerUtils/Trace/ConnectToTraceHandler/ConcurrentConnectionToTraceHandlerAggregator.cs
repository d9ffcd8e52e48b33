/*
 * Fans one connection event out to every IConcurrentConnectionToTraceHandler it was built with,
 * calling Handle on each in list order with the same write access and ids. One instance is kept
 * per matching project lifetime scope.
 */
using System.Collections.Generic;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Guard;

namespace Galmeria.ServerUtils.Trace.ConnectToTraceHandler;
[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal class ConcurrentConnectionToTraceHandlerAggregator : IConcurrentConnectionToTraceHandlerAggregator
{
    public ConcurrentConnectionToTraceHandlerAggregator(IReadOnlyList<IConcurrentConnectionToTraceHandler> connectionHandlers)
    {
        ThrowIf.Argument.IsNull(connectionHandlers);
        _connectionHandlers = connectionHandlers;
    }
    public void ApplyAll(RepositoryWriteAccess writeAccess, ProductInstanceId instanceThatConnectedId, InstanceId victimId)
    {
        // An empty list makes this a no-op; if a handler throws, the loop stops and later handlers
        // are not called.
        for (var i = 0; i < _connectionHandlers.Count; i++)
        {
            _connectionHandlers[i].Handle(writeAccess, instanceThatConnectedId, victimId);
        }
    }

    private readonly IReadOnlyList<IConcurrentConnectionToTraceHandler> _connectionHandlers;
}
