/*
 * Logs every call on a wrapped IConcurrentClonedSpaceObjectAdapterStrategy and forwards the call
 * to it unchanged. Each member logs its arguments at Debug, times the forwarded call with a
 * stopwatch, and on success logs the elapsed milliseconds at Debug. On failure it logs the
 * exception at Warning and rethrows. Values returned by the wrapped instance and exceptions thrown
 * by it pass through to the caller untouched.
 */
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Objects;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.Views;
using System;
using Galmeria.ModelsRepository.Cloning;
using Galmeria.ModelsRepository.Connection;
using Prisarix.Common.ValueObjects.Common;
using Prisarix.Common.Logging;
using Galmeria.Interceptors;

#nullable enable
namespace Galmeria.ServerUtils.CloningAdapters
{
    /// <summary>
    /// DebuggerStepThrough lets the debugger skip these members and go straight into the wrapped
    /// strategy.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [InterceptorProxyClass]
    internal sealed class CallLoggerForConcurrentClonedProductInstanceAdapterStrategy : IConcurrentClonedSpaceObjectAdapterStrategy
    {
        /// <summary>
        /// The wrapped strategy that performs every operation; this class only surrounds its calls
        /// with logging.
        /// </summary>
        private readonly IConcurrentClonedSpaceObjectAdapterStrategy __item0;
        private readonly ILogger _logger;

        internal CallLoggerForConcurrentClonedProductInstanceAdapterStrategy(
            IConcurrentClonedSpaceObjectAdapterStrategy __value,
            ILogger logger)
        {
            // Null checks happen at construction, so later calls can use both fields without
            // checking them.
            Guard.ThrowIf.Argument.IsNull(__value);
            Guard.ThrowIf.Argument.IsNull(logger);

            _logger = logger;
            this.__item0 = __value;
        }

        public void AddClonedObjectToModel(IReadWriteRepositoryObject clonedObject, IProduct destinationProduct, IProductView? destinationView)
        {
            // The name logged here is that of the wrapped
            // ConcurrentClonedProductInstanceAdapterStrategy method, not of this wrapper.
            string __methodNameVariableName_d1 = "Galmeria.ServerUtils.CloningAdapters.ConcurrentClonedProductInstanceAdapterStrategy.AddClonedObjectToModel";

            var __builder = new System.Text.StringBuilder();

            __builder.Append($"Galmeria.ModelsRepository.Objects.IReadWriteRepositoryObject clonedObject = {clonedObject} ");
            __builder.Append($"Galmeria.ModelsRepository.Products.IProduct destinationProduct = {destinationProduct} ");
            // destinationView may be null, in which case its value shows as nothing after the
            // equals sign.
            __builder.Append($"Galmeria.ModelsRepository.Views.IProductView? destinationView = {destinationView} ");

            _logger.Debug("{MethodName} is called {Arguments}", __methodNameVariableName_d1, __builder.ToString());

            // Timing starts after the entry log, so only the forwarded call is measured.
            var __stopwatch = System.Diagnostics.Stopwatch.StartNew();

            try
            {
                this.__item0.AddClonedObjectToModel(clonedObject, destinationProduct, destinationView);

                // Stopped before logging, so writing the entry is not counted. When the call
                // throws, this line and the timing entry are skipped.
                __stopwatch.Stop();

                _logger.Debug("{MethodName} returns for {ElapsedTime} ms", __methodNameVariableName_d1, __stopwatch.ElapsedMilliseconds);
            }
            catch (System.Exception ex)
            {
                // The exception is captured as a structured object because of the @ prefix, and
                // logged at Warning level.
                _logger.Warning("{MethodName} throws {@Exception}", __methodNameVariableName_d1, ex);

                // A bare throw keeps the original stack trace, so the caller sees the wrapped
                // strategy's exception as if there were no wrapper.
                throw;
            }
        }
        public void TransformClonedObject(IRepositoryReadAccess readAccess, ICloneMap cloneMap, ClonePair clonePair, TransformationMatrix transformBy)
        {
            string __methodNameVariableName_d1 = "Galmeria.ServerUtils.CloningAdapters.ConcurrentClonedProductInstanceAdapterStrategy.TransformClonedObject";

            var __builder = new System.Text.StringBuilder();

            __builder.Append($"Galmeria.ModelsRepository.Connection.IRepositoryReadAccess readAccess = {readAccess} ");
            __builder.Append($"Galmeria.ModelsRepository.Cloning.ICloneMap cloneMap = {cloneMap} ");
            __builder.Append($"Galmeria.ModelsRepository.Cloning.ClonePair clonePair = {clonePair} ");
            __builder.Append($"Prisarix.Common.ValueObjects.Common.TransformationMatrix transformBy = {transformBy} ");

            _logger.Debug("{MethodName} is called {Arguments}", __methodNameVariableName_d1, __builder.ToString());

            var __stopwatch = System.Diagnostics.Stopwatch.StartNew();

            try
            {
                // The four arguments are forwarded unchanged. Any null checks are left to the
                // wrapped strategy.
                this.__item0.TransformClonedObject(readAccess, cloneMap, clonePair, transformBy);

                __stopwatch.Stop();

                _logger.Debug("{MethodName} returns for {ElapsedTime} ms", __methodNameVariableName_d1, __stopwatch.ElapsedMilliseconds);

            }
            catch (System.Exception ex)
            {
                _logger.Warning("{MethodName} throws {@Exception}", __methodNameVariableName_d1, ex);

                throw;
            }
        }
        public void ModifyClonedObject(IReadWriteRepositoryObject clonedObject, IProduct destinationProduct)
        {
            string __methodNameVariableName_d1 = "Galmeria.ServerUtils.CloningAdapters.ConcurrentClonedProductInstanceAdapterStrategy.ModifyClonedObject";

            var __builder = new System.Text.StringBuilder();

            __builder.Append($"Galmeria.ModelsRepository.Objects.IReadWriteRepositoryObject clonedObject = {clonedObject} ");
            __builder.Append($"Galmeria.ModelsRepository.Products.IProduct destinationProduct = {destinationProduct} ");

            _logger.Debug("{MethodName} is called {Arguments}", __methodNameVariableName_d1, __builder.ToString());

            var __stopwatch = System.Diagnostics.Stopwatch.StartNew();

            try
            {
                // Forwarded whether or not the wrapped implementation does any work; entry and
                // timing are logged either way.
                this.__item0.ModifyClonedObject(clonedObject, destinationProduct);

                __stopwatch.Stop();

                _logger.Debug("{MethodName} returns for {ElapsedTime} ms", __methodNameVariableName_d1, __stopwatch.ElapsedMilliseconds);
            }
            catch (System.Exception ex)
            {
                _logger.Warning("{MethodName} throws {@Exception}", __methodNameVariableName_d1, ex);

                throw;
            }
        }

        public DataTypeId DataTypeId
        {
            get
            {
                string __methodNameVariableName_d1 = "Galmeria.ServerUtils.CloningAdapters.ConcurrentClonedProductInstanceAdapterStrategy.get_DataTypeId";

                var __builder = new System.Text.StringBuilder();

                // The getter takes no arguments, so the Arguments text is empty.
                _logger.Debug("{MethodName} is called {Arguments}", __methodNameVariableName_d1, __builder.ToString());

                var __stopwatch = System.Diagnostics.Stopwatch.StartNew();

                try
                {
                    var __result_mmm = this.__item0.DataTypeId;

                    __stopwatch.Stop();

                    // The returned DataTypeId is included in the exit entry along with the elapsed
                    // time.
                    _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", __methodNameVariableName_d1, __result_mmm, __stopwatch.ElapsedMilliseconds);
                    return __result_mmm;
                }
                catch (System.Exception ex)
                {
                    _logger.Warning("{MethodName} throws {@Exception}", __methodNameVariableName_d1, ex);

                    throw;
                }
            }
        }
    }
}
