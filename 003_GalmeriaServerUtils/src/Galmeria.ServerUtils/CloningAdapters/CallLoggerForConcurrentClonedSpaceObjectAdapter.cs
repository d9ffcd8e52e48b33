/*
 * Logging wrapper for IConcurrentClonedSpaceObjectAdapter that forwards each of the three adapter
 * operations to one wrapped instance. For each call it logs the method name and arguments at debug
 * level, times the forwarded call with a stopwatch, and logs the elapsed milliseconds on success.
 * If the call throws, it logs a warning with the exception and rethrows it, so callers see the
 * same behaviour as the unwrapped adapter apart from the log entries.
 */
using System;
using System.Diagnostics;
using System.Text;
using Galmeria.ModelsRepository.Cloning;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.Objects;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.Views;
using Prisarix.Common.Logging;
using Prisarix.Common.ValueObjects.Common;

#nullable enable
namespace Galmeria.ServerUtils.CloningAdapters
{
	[System.Diagnostics.DebuggerStepThrough]
	[global::Galmeria.Interceptors.InterceptorProxyClass]
    internal sealed class CallLoggerForConcurrentClonedSpaceObjectAdapter : global::Galmeria.ServerUtils.CloningAdapters.IConcurrentClonedSpaceObjectAdapter
    {
        /// <summary>
        /// The adapter that every call is forwarded to. It is held by reference, so its state is
        /// the state callers observe.
        /// </summary>
        private readonly global::Galmeria.ServerUtils.CloningAdapters.IConcurrentClonedSpaceObjectAdapter __item0;

        private readonly global::Prisarix.Common.Logging.ILogger _logger;

        /// <summary>
        /// Unlike a wrapper that takes object, this one receives the interface directly, so no cast
        /// can fail here. Null target or logger is rejected by the guards.
        /// </summary>
        internal CallLoggerForConcurrentClonedSpaceObjectAdapter(global::Galmeria.ServerUtils.CloningAdapters.IConcurrentClonedSpaceObjectAdapter @__value, global::Prisarix.Common.Logging.ILogger logger)
        {
            global::Prisarix.Common.Guard.ThrowIf.Argument.IsNull(@__value, "__value");
            global::Prisarix.Common.Guard.ThrowIf.Argument.IsNull(logger, "logger");
            _logger = logger;
            this.__item0 = @__value;
        }

		
        public void AddClonedObjectToModel(global::Galmeria.ModelsRepository.Objects.IReadWriteRepositoryObject clonedObject, global::Galmeria.ModelsRepository.Products.IProduct destinationProduct, global::Galmeria.ModelsRepository.Views.IProductView destinationView)
        {
            // The logged name refers to the wrapped adapter's method, so log entries point at the
            // real implementation.
            const string methodName = "Galmeria.ServerUtils.CloningAdapters.ConcurrentClonedSpaceObjectAdapter.AddClonedObjectToModel";
            var stringBuilder = new StringBuilder();
            stringBuilder.Append($"Galmeria.ModelsRepository.Objects.IReadWriteRepositoryObject clonedObject = {clonedObject} ");
            stringBuilder.Append($"Galmeria.ModelsRepository.Products.IProduct destinationProduct = {destinationProduct} ");
            // The label text marks the view as nullable. The value itself is passed through
            // exactly as given.
            stringBuilder.Append($"Galmeria.ModelsRepository.Views.IProductView? destinationView = {destinationView} ");
            // Arguments are flattened into one string via their ToString before logging.
            _logger.Debug("{MethodName} is called {Arguments}", methodName, stringBuilder.ToString());
            var stopwatch = Stopwatch.StartNew();
            try
            {
                // Forwarding happens inside the try, so any exception from the adapter reaches the
                // warning log below.
                this.__item0.AddClonedObjectToModel(clonedObject, destinationProduct, destinationView);
                stopwatch.Stop();
                // Timing is written only when the call returns normally; a failed call logs no
                // elapsed time.
                _logger.Debug("{MethodName} returns for {ElapsedTime} ms", methodName, stopwatch.ElapsedMilliseconds);
            }
            catch (Exception exception)
            {
                _logger.Warning("{MethodName} throws {@Exception}", methodName, exception);
                // A bare throw preserves the original stack trace.
                throw;
            }
        }

        public void TransformClonedObject(global::Galmeria.ModelsRepository.Connection.IRepositoryReadAccess readAccess, global::Galmeria.ModelsRepository.Cloning.ICloneMap cloneMap, global::Galmeria.ModelsRepository.Cloning.ClonePair clonePair, global::Prisarix.Common.ValueObjects.Common.TransformationMatrix transformBy)
        {
            // Same logging pattern as above, applied to the transformation step.
            const string methodName = "Galmeria.ServerUtils.CloningAdapters.ConcurrentClonedSpaceObjectAdapter.TransformClonedObject";
            var stringBuilder = new StringBuilder();
            stringBuilder.Append($"Galmeria.ModelsRepository.Connection.IRepositoryReadAccess readAccess = {readAccess} ");
            stringBuilder.Append($"Galmeria.ModelsRepository.Cloning.ICloneMap cloneMap = {cloneMap} ");
            stringBuilder.Append($"Galmeria.ModelsRepository.Cloning.ClonePair clonePair = {clonePair} ");
            // The matrix is logged through its ToString, so the debug output depends on how
            // TransformationMatrix formats itself.
            stringBuilder.Append($"Prisarix.Common.ValueObjects.Common.TransformationMatrix transformBy = {transformBy} ");
            // All four arguments, including the clone map and clone pair, appear in one debug
            // message before the call.
            _logger.Debug("{MethodName} is called {Arguments}", methodName, stringBuilder.ToString());
            var stopwatch = Stopwatch.StartNew();
            try
            {
                // The stopwatch started just above measures only this forwarded call plus the
                // stop.
                this.__item0.TransformClonedObject(readAccess, cloneMap, clonePair, transformBy);
                stopwatch.Stop();
                _logger.Debug("{MethodName} returns for {ElapsedTime} ms", methodName, stopwatch.ElapsedMilliseconds);
            }
            catch (Exception exception)
            {
                _logger.Warning("{MethodName} throws {@Exception}", methodName, exception);
                throw;
            }
        }

        public void ModifyClonedObject(global::Galmeria.ModelsRepository.Objects.IReadWriteRepositoryObject clonedObject, global::Galmeria.ModelsRepository.Products.IProduct destinationProduct)
        {
            // Same logging pattern, applied to the modification step.
            const string methodName = "Galmeria.ServerUtils.CloningAdapters.ConcurrentClonedSpaceObjectAdapter.ModifyClonedObject";
            var stringBuilder = new StringBuilder();
            stringBuilder.Append($"Galmeria.ModelsRepository.Objects.IReadWriteRepositoryObject clonedObject = {clonedObject} ");
            stringBuilder.Append($"Galmeria.ModelsRepository.Products.IProduct destinationProduct = {destinationProduct} ");
            _logger.Debug("{MethodName} is called {Arguments}", methodName, stringBuilder.ToString());
            var stopwatch = Stopwatch.StartNew();
            try
            {
                // Forwarding happens inside the try, so adapter failures are logged as a warning
                // and rethrown.
                this.__item0.ModifyClonedObject(clonedObject, destinationProduct);
                stopwatch.Stop();
                _logger.Debug("{MethodName} returns for {ElapsedTime} ms", methodName, stopwatch.ElapsedMilliseconds);
            }
            catch (Exception exception)
            {
                // The exception is logged as a destructured object via the @ prefix before being
                // rethrown unchanged.
                _logger.Warning("{MethodName} throws {@Exception}", methodName, exception);
                throw;
            }
        }
    }
}
