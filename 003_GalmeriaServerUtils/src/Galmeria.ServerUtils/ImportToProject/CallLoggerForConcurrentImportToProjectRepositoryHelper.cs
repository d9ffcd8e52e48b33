/*
 * Wraps another IConcurrentImportToProjectRepositoryHelper and forwards each interface call to it
 * unchanged, adding logging around the call. Each method first logs its name and argument text at
 * Debug level, then times the inner call with a Stopwatch. On success it logs the elapsed
 * milliseconds at Debug level, together with the boolean result for the Try methods. If the inner
 * call throws, it logs the exception at Warning level and rethrows it. Out parameters are filled
 * directly by the inner call, so callers see the same values they would get without the wrapper.
 */
using Galmeria.Cloning.Data;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.Core.Container;
using Galmeria.Core.Container.Attributes;
using Galmeria.Interceptors;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Objects;
using Prisarix.Collections.WriteProtected.Constant.List;
using Prisarix.Common.Guard;
using Prisarix.Common.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace Galmeria.ServerUtils.ImportToProject
{

    /// <summary>
    /// With DebuggerStepThrough, the debugger steps over these forwarding bodies instead of
    /// stopping inside them.
    /// </summary>
    [DebuggerStepThrough]
    [InterceptorProxyClass]
    public sealed class CallLoggerForConcurrentImportToProjectRepositoryHelper : IConcurrentImportToProjectRepositoryHelper
    {
        /// <summary>
        /// The inner helper that does the real work; every public method forwards to it exactly
        /// once.
        /// </summary>
        private readonly IConcurrentImportToProjectRepositoryHelper _decorated;
        /// <summary>
        /// Sink for all call, return and failure entries written by the private Log helpers.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// Both dependencies are checked at construction, so the methods never have to test them
        /// for null.
        /// </summary>
        internal CallLoggerForConcurrentImportToProjectRepositoryHelper(IConcurrentImportToProjectRepositoryHelper decorated, ILogger logger)
        {
            Guard.ThrowIf.Argument.IsNull(decorated, nameof(decorated));
            Guard.ThrowIf.Argument.IsNull(logger, nameof(logger));
            _logger = logger;
            _decorated = decorated;
        }

        /// <summary>
        /// Both TryGetObjectsFromRepository overloads log the same method name, so only the
        /// argument text tells them apart in the log.
        /// </summary>
        public bool TryGetObjectsFromRepository<T>(string repositoryPath, Func<IRepositoryReadConnection, ConstantList<T>> selector, out ConstantList<T> output)
        {
            const string methodName = "Galmeria.ServerUtils.ImportToProject.ConcurrentImportToProjectRepositoryHelper.TryGetObjectsFromRepository";
            // Each argument is rendered through string interpolation: a null shows as empty text,
            // and a delegate shows as its type name, not its body.
            LogCall(methodName,
                $"string repositoryPath = {repositoryPath} ",
                $"System.Func<Galmeria.ModelsRepository.Connection.IRepositoryReadConnection, Prisarix.Collections.WriteProtected.Constant.List.ConstantList<T>> selector = {selector} ");

            // The watch starts after LogCall, so the measured time covers only the inner call.
            var stopwatch = Stopwatch.StartNew();
            try
            {
                // The out value comes straight from the inner helper and is not inspected here.
                var result = _decorated.TryGetObjectsFromRepository<T>(repositoryPath, selector, out output);
                // Stopping before LogReturn keeps the logging itself out of the reported time.
                stopwatch.Stop();
                LogReturn(methodName, result, stopwatch);
                return result;
            }
            catch (Exception exception)
            {
                // No elapsed time is logged on failure, only the method name and the exception.
                LogFailure(methodName, exception);
                // A bare throw keeps the original stack trace for callers.
                throw;
            }
        }

        /// <summary>
        /// Same flow as the path-based overload, but the repository is given as a descriptor, and
        /// its log line renders the descriptor's own text.
        /// </summary>
        public bool TryGetObjectsFromRepository<T>(ExternalReadAccessRepositoryDescriptor repositoryDescriptor, Func<IRepositoryReadConnection, ConstantList<T>> selector, out ConstantList<T> output)
        {
            const string methodName = "Galmeria.ServerUtils.ImportToProject.ConcurrentImportToProjectRepositoryHelper.TryGetObjectsFromRepository";
            LogCall(methodName,
                $"Galmeria.ModelsRepository.DataProvider.ExternalReadAccessRepositoryDescriptor repositoryDescriptor = {repositoryDescriptor} ",
                $"System.Func<Galmeria.ModelsRepository.Connection.IRepositoryReadConnection, Prisarix.Collections.WriteProtected.Constant.List.ConstantList<T>> selector = {selector} ");

            var stopwatch = Stopwatch.StartNew();
            try
            {
                var result = _decorated.TryGetObjectsFromRepository<T>(repositoryDescriptor, selector, out output);
                stopwatch.Stop();
                LogReturn(methodName, result, stopwatch);
                return result;
            }
            catch (Exception exception)
            {
                LogFailure(methodName, exception);
                throw;
            }
        }

        /// <summary>
        /// For this void method, the two-argument LogReturn records only the timing, since there is
        /// no result value.
        /// </summary>
        public void ImportFrom(string repositoryPath, Func<ICloningRepositoryReadAccess, IEnumerable<IReadOnlyRepositoryRootObject>> sourceObjectsSelector, ICloningRepositoryAccess destinationRepositoryAccess, CloningParameters cloningParameters, ImportStrategy importStrategy)
        {
            const string methodName = "Galmeria.ServerUtils.ImportToProject.ConcurrentImportToProjectRepositoryHelper.ImportFrom";
            LogCall(methodName,
                $"string repositoryPath = {repositoryPath} ",
                $"System.Func<Galmeria.ModelsRepository.Connection.ICloningRepositoryReadAccess, System.Collections.Generic.IEnumerable<Galmeria.ModelsRepository.Objects.IReadOnlyRepositoryRootObject>> sourceObjectsSelector = {sourceObjectsSelector} ",
                $"Galmeria.ModelsRepository.Connection.ICloningRepositoryAccess destinationRepositoryAccess = {destinationRepositoryAccess} ",
                $"Galmeria.Cloning.Data.CloningParameters cloningParameters = {cloningParameters} ",
                $"Galmeria.ServerUtils.ImportToProject.ImportStrategy importStrategy = {importStrategy} ");

            var stopwatch = Stopwatch.StartNew();
            try
            {
                // All five arguments pass through unchanged, so any validation or conflict
                // handling happens in the inner helper.
                _decorated.ImportFrom(repositoryPath, sourceObjectsSelector, destinationRepositoryAccess, cloningParameters, importStrategy);
                stopwatch.Stop();
                LogReturn(methodName, stopwatch);
            }
            catch (Exception exception)
            {
                LogFailure(methodName, exception);
                throw;
            }
        }

        /// <summary>
        /// Same as the path-based ImportFrom, only with the source repository given as a
        /// descriptor.
        /// </summary>
        public void ImportFrom(ExternalReadAccessRepositoryDescriptor repositoryDescriptor, Func<ICloningRepositoryReadAccess, IEnumerable<IReadOnlyRepositoryRootObject>> sourceObjectsSelector, ICloningRepositoryAccess destinationRepositoryAccess, CloningParameters cloningParameters, ImportStrategy importStrategy)
        {
            const string methodName = "Galmeria.ServerUtils.ImportToProject.ConcurrentImportToProjectRepositoryHelper.ImportFrom";
            LogCall(methodName,
                $"Galmeria.ModelsRepository.DataProvider.ExternalReadAccessRepositoryDescriptor repositoryDescriptor = {repositoryDescriptor} ",
                $"System.Func<Galmeria.ModelsRepository.Connection.ICloningRepositoryReadAccess, System.Collections.Generic.IEnumerable<Galmeria.ModelsRepository.Objects.IReadOnlyRepositoryRootObject>> sourceObjectsSelector = {sourceObjectsSelector} ",
                $"Galmeria.ModelsRepository.Connection.ICloningRepositoryAccess destinationRepositoryAccess = {destinationRepositoryAccess} ",
                $"Galmeria.Cloning.Data.CloningParameters cloningParameters = {cloningParameters} ",
                $"Galmeria.ServerUtils.ImportToProject.ImportStrategy importStrategy = {importStrategy} ");

            var stopwatch = Stopwatch.StartNew();
            try
            {
                _decorated.ImportFrom(repositoryDescriptor, sourceObjectsSelector, destinationRepositoryAccess, cloningParameters, importStrategy);
                stopwatch.Stop();
                LogReturn(methodName, stopwatch);
            }
            catch (Exception exception)
            {
                LogFailure(methodName, exception);
                throw;
            }
        }

        /// <summary>
        /// The boolean result and the out importResult both come from the inner call; a false
        /// result is logged at Debug like a success, not as a failure.
        /// </summary>
        public bool TryImportFrom(string repositoryPath, Func<ICloningRepositoryReadAccess, IEnumerable<IReadOnlyRepositoryRootObject>> sourceObjectsSelector, ICloningRepositoryAccess destinationRepositoryAccess, CloningParameters cloningParameters, ImportStrategy importStrategy, out ConstantList<IReadOnlyRepositoryRootObject> importResult)
        {
            const string methodName = "Galmeria.ServerUtils.ImportToProject.ConcurrentImportToProjectRepositoryHelper.TryImportFrom";
            LogCall(methodName,
                $"string repositoryPath = {repositoryPath} ",
                $"System.Func<Galmeria.ModelsRepository.Connection.ICloningRepositoryReadAccess, System.Collections.Generic.IEnumerable<Galmeria.ModelsRepository.Objects.IReadOnlyRepositoryRootObject>> sourceObjectsSelector = {sourceObjectsSelector} ",
                $"Galmeria.ModelsRepository.Connection.ICloningRepositoryAccess destinationRepositoryAccess = {destinationRepositoryAccess} ",
                $"Galmeria.Cloning.Data.CloningParameters cloningParameters = {cloningParameters} ",
                $"Galmeria.ServerUtils.ImportToProject.ImportStrategy importStrategy = {importStrategy} ");

            var stopwatch = Stopwatch.StartNew();
            try
            {
                var result = _decorated.TryImportFrom(repositoryPath, sourceObjectsSelector, destinationRepositoryAccess, cloningParameters, importStrategy, out importResult);
                stopwatch.Stop();
                LogReturn(methodName, result, stopwatch);
                return result;
            }
            catch (Exception exception)
            {
                LogFailure(methodName, exception);
                throw;
            }
        }

        /// <summary>
        /// Unlike the import methods, this one takes read-only access to the destination and logs
        /// three arguments instead of five.
        /// </summary>
        public bool TryCheckForImportConflicts(ExternalReadAccessRepositoryDescriptor repositoryDescriptor, Func<ICloningRepositoryReadAccess, IEnumerable<IReadOnlyRepositoryRootObject>> sourceObjectsSelector, IRepositoryReadAccess destinationRepositoryAccess, out ConstantList<ImportedObjectRelationsTreeNodeWithConflicts> roots)
        {
            const string methodName = "Galmeria.ServerUtils.ImportToProject.ConcurrentImportToProjectRepositoryHelper.TryCheckForImportConflicts";
            LogCall(methodName,
                $"Galmeria.ModelsRepository.DataProvider.ExternalReadAccessRepositoryDescriptor repositoryDescriptor = {repositoryDescriptor} ",
                $"System.Func<Galmeria.ModelsRepository.Connection.ICloningRepositoryReadAccess, System.Collections.Generic.IEnumerable<Galmeria.ModelsRepository.Objects.IReadOnlyRepositoryRootObject>> sourceObjectsSelector = {sourceObjectsSelector} ",
                $"Galmeria.ModelsRepository.Connection.IRepositoryReadAccess destinationRepositoryAccess = {destinationRepositoryAccess} ");

            var stopwatch = Stopwatch.StartNew();
            try
            {
                var result = _decorated.TryCheckForImportConflicts(repositoryDescriptor, sourceObjectsSelector, destinationRepositoryAccess, out roots);
                stopwatch.Stop();
                LogReturn(methodName, result, stopwatch);
                return result;
            }
            catch (Exception exception)
            {
                LogFailure(methodName, exception);
                throw;
            }
        }

        /// <summary>
        /// Fragments are joined with no separator, and each one ends in a space. Two arguments "a =
        /// 1 " and "b = 2 " therefore give "a = 1 b = 2 ", which fills the {Arguments} placeholder
        /// as one string.
        /// </summary>
        private void LogCall(string methodName, params string[] arguments)
        {
            var builder = new StringBuilder();
            foreach (var argument in arguments)
                builder.Append(argument);

            _logger.Debug("{MethodName} is called {Arguments}", methodName, builder.ToString());
        }

        /// <summary>
        /// ElapsedMilliseconds is a whole number, so a call taking 0.8 ms is reported as 0 ms.
        /// </summary>
        private void LogReturn(string methodName, bool returnValue, Stopwatch stopwatch)
        {
            _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", methodName, returnValue, stopwatch.ElapsedMilliseconds);
        }

        private void LogReturn(string methodName, Stopwatch stopwatch)
        {
            // Used by the void ImportFrom overloads, so the message carries no ReturnValue
            // property.
            _logger.Debug("{MethodName} returns for {ElapsedTime} ms", methodName, stopwatch.ElapsedMilliseconds);
        }

        private void LogFailure(string methodName, Exception exception)
        {
            // Warning level sets failures apart from the Debug-level call and return entries, so
            // they remain visible when Debug output is filtered out.
            _logger.Warning("{MethodName} throws {@Exception}", methodName, exception);
        }
    }
}
