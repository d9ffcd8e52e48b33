/*
 * Wraps an object that implements both IClonedFamilyModifier and IFamilyAccessor, and adds debug
 * and warning logging around each member. Every call follows the same path: log the method name
 * and arguments, start a stopwatch, forward the call to the wrapped object, then log the elapsed
 * time (and the return value, if any). If the wrapped call throws, the exception is logged as a
 * warning and rethrown unchanged. Both forwarding fields point to the same instance, so it is the
 * wrapped object's state that callers observe.
 */
using System;
using System.Diagnostics;
using System.Text;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Products;
using Prisarix.Common.Logging;
using Galmeria.ServerUtils.FamilyTransformationAccessors;

#nullable enable
namespace Galmeria.ServerUtils.ClonedFamilyModifiers
{
	[System.Diagnostics.DebuggerStepThrough]
	[global::Galmeria.Interceptors.InterceptorProxyClass]
    internal sealed class CallLoggerForClonedGraphicalLayoutMatcherFamilyModifier : global::Galmeria.ServerUtils.ClonedFamilyModifiers.IClonedFamilyModifier
    {
        /// <summary>
        /// Target of ModifyClonedFamily calls; set in the constructor from the same object as
        /// __item1.
        /// </summary>
        private readonly global::Galmeria.ServerUtils.ClonedFamilyModifiers.IClonedFamilyModifier __item0;

        /// <summary>
        /// Target of BaseSupportingFamilyType reads: the same object as __item0, viewed through the
        /// base accessor interface.
        /// </summary>
        private readonly global::Galmeria.ServerUtils.FamilyTransformationAccessors.IFamilyAccessor __item1;

        private readonly global::Prisarix.Common.Logging.ILogger _logger;

        /// <summary>
        /// Takes the target as object and casts it twice. A value that does not implement
        /// IClonedFamilyModifier throws InvalidCastException here after the null guards pass.
        /// Because IClonedFamilyModifier extends IFamilyAccessor, the second cast then always
        /// succeeds.
        /// </summary>
        internal CallLoggerForClonedGraphicalLayoutMatcherFamilyModifier(object @__value, global::Prisarix.Common.Logging.ILogger logger)
        {
            global::Prisarix.Common.Guard.ThrowIf.Argument.IsNull(@__value, "__value");
            global::Prisarix.Common.Guard.ThrowIf.Argument.IsNull(logger, "logger");
            _logger = logger;
            // These are plain reference casts, so each field holds the same instance that was
            // passed in.
            this.__item0 = (global::Galmeria.ServerUtils.ClonedFamilyModifiers.IClonedFamilyModifier)@__value;
            this.__item1 = (global::Galmeria.ServerUtils.FamilyTransformationAccessors.IFamilyAccessor)@__value;
        }

		
        public void ModifyClonedFamily(global::Galmeria.ModelsRepository.PredefinedFamilies.IPredefinedFamily clonedFamily, global::Galmeria.ModelsRepository.Products.IProduct destinationProduct)
        {
            // The logged name refers to the wrapped modifier's method, not to this proxy, so log
            // entries point at the real implementation.
            const string methodName = "Galmeria.ServerUtils.ClonedFamilyModifiers.ClonedGraphicalLayoutMatcherFamilyModifier.ModifyClonedFamily";
            var stringBuilder = new StringBuilder();
            stringBuilder.Append($"Galmeria.ModelsRepository.PredefinedFamilies.IPredefinedFamily clonedFamily = {clonedFamily} ");
            stringBuilder.Append($"Galmeria.ModelsRepository.Products.IProduct destinationProduct = {destinationProduct} ");
            // Arguments are rendered through their ToString into a single string, so the debug
            // message shows one concatenated text instead of structured fields.
            _logger.Debug("{MethodName} is called {Arguments}", methodName, stringBuilder.ToString());
            var stopwatch = Stopwatch.StartNew();
            try
            {
                this.__item0.ModifyClonedFamily(clonedFamily, destinationProduct);
                stopwatch.Stop();
                // Elapsed time is logged only on success; the catch path below records no timing.
                _logger.Debug("{MethodName} returns for {ElapsedTime} ms", methodName, stopwatch.ElapsedMilliseconds);
            }
            catch (Exception exception)
            {
                _logger.Warning("{MethodName} throws {@Exception}", methodName, exception);
                // A bare throw keeps the original stack trace, so wrapping a modifier does not
                // change the exceptions callers see.
                throw;
            }
        }

        public global::System.Type BaseSupportingFamilyType
        {
            get
            {
                const string methodName = "Galmeria.ServerUtils.ClonedFamilyModifiers.ClonedGraphicalLayoutMatcherFamilyModifier.get_BaseSupportingFamilyType";
                var stringBuilder = new StringBuilder();
                // The property has no arguments, so the builder is empty and the Arguments
                // placeholder logs an empty string.
                _logger.Debug("{MethodName} is called {Arguments}", methodName, stringBuilder.ToString());
                var stopwatch = Stopwatch.StartNew();
                try
                {
                    var returnValue = this.__item1.BaseSupportingFamilyType;
                    stopwatch.Stop();
                    // The return value is a Type, which is logged next to the elapsed milliseconds
                    // before being handed back.
                    _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", methodName, returnValue, stopwatch.ElapsedMilliseconds);
                    return returnValue;
                }
                catch (Exception exception)
                {
                    _logger.Warning("{MethodName} throws {@Exception}", methodName, exception);
                    throw;
                }
            }
        }
    }
}
