#nullable enable

using System;
using System.Diagnostics;
using System.Text;
using Galmeria.Interceptors;
using Galmeria.ModelsRepository.Cloning;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ServerUtils.Moving.DependencyProviders;
using Prisarix.Common.Guard;
using Prisarix.Common.Logging;
using Prisarix.Common.ValueObjects.Common;


#pragma warning disable CS1591
#pragma warning disable CA1822

namespace Galmeria.ServerUtils.FamilyTransformationAccessors
{
    [DebuggerStepThrough]
    [InterceptorProxyClass]
    internal sealed class CallLoggerForTraceGraphicSymbolTransformer: IMovedFamilyTransformationSetter, IFamilyAccessor, IClonedFamilyTransformationSetter
    {
        /// <summary>
        /// All three fields refer to the same object; they differ only in the interface that calls
        /// go through.
        /// </summary>
        readonly IClonedFamilyTransformationSetter __item0;
        readonly IFamilyAccessor __item1;
        readonly IMovedFamilyTransformationSetter __item2;
        readonly ILogger _logger;

        /// <summary>
        /// The parameter is typed object so that one instance can serve all three interfaces. The
        /// direct casts throw InvalidCastException if the instance lacks any of the interfaces, so
        /// a mismatch fails at construction rather than at the first call.
        /// </summary>
        internal CallLoggerForTraceGraphicSymbolTransformer(object __value, ILogger logger)
        {
            // This check is needed because casting null to an interface succeeds, so without it a
            // null would pass the casts unnoticed.
            Guard.ThrowIf.Argument.IsNull(__value, nameof(__value));
            Guard.ThrowIf.Argument.IsNull(logger, nameof(logger));
            
            _logger = logger;
            
            __item0 = (IClonedFamilyTransformationSetter)__value;
            __item1 = (IFamilyAccessor)__value;
            __item2 = (IMovedFamilyTransformationSetter)__value;
        }

        public void TransformClonedFamily(IRepositoryReadAccess readAccess, IReadOnlyPredefinedFamily sourceFamily, IPredefinedFamily clonedFamily, TransformationMatrix transformBy, ICloneMap cloneMap)
        {
            // Names the wrapped transformer rather than this proxy, so log entries point at the
            // real implementation.
            const string __method_name = "Galmeria.ServerUtils.FamilyTransformationAccessors.TraceGraphicSymbolTransformer.TransformClonedFamily";

            StringBuilder __arguments = new StringBuilder();
            __arguments.Append($"Galmeria.ModelsRepository.Connection.IRepositoryReadAccess {nameof(readAccess)} = {readAccess} ");
            __arguments.Append($"Galmeria.ModelsRepository.PredefinedFamilies.IReadOnlyPredefinedFamily {nameof(sourceFamily)} = {sourceFamily} ");
            __arguments.Append($"Galmeria.ModelsRepository.PredefinedFamilies.IPredefinedFamily {nameof(clonedFamily)} = {clonedFamily} ");
            __arguments.Append($"Prisarix.Common.ValueObjects.Common.TransformationMatrix {nameof(transformBy)} = {transformBy} ");
            __arguments.Append($"Galmeria.ModelsRepository.Cloning.ICloneMap {nameof(cloneMap)} = {cloneMap} ");
            _logger.Debug("{MethodName} is called {Arguments}", __method_name, __arguments.ToString());

            // Timing starts after the five arguments are formatted, so their ToString cost is not
            // counted in the logged duration.
            Stopwatch __watch = Stopwatch.StartNew();

            try
            {
                // Routed through the cloned-family interface field.
                __item0.TransformClonedFamily(readAccess, sourceFamily, clonedFamily, transformBy, cloneMap);
                __watch.Stop();

                _logger.Debug("{MethodName} returns for {ElapsedTime} ms", __method_name, __watch.ElapsedMilliseconds);
            }
            catch (Exception __exception)
            {
                _logger.Warning("{MethodName} throws {@Exception}", __method_name, __exception);

                // A bare throw keeps the original stack trace, so callers cannot tell the failure
                // passed through the proxy.
                throw;
            }
        }
        public void TransformBy(IPredefinedFamily family, MovedObjectAdditionalParameters additionalParameters, IRepositoryReadAccess readAccess, TransformationMatrix transformationMatrix)
        {
            const string __method_name = "Galmeria.ServerUtils.FamilyTransformationAccessors.TraceGraphicSymbolTransformer.TransformBy";

            StringBuilder __arguments = new StringBuilder();
            __arguments.Append($"Galmeria.ModelsRepository.PredefinedFamilies.IPredefinedFamily {nameof(family)} = {family} ");
            __arguments.Append($"Galmeria.ServerUtils.Moving.DependencyProviders.MovedObjectAdditionalParameters {nameof(additionalParameters)} = {additionalParameters} ");
            __arguments.Append($"Galmeria.ModelsRepository.Connection.IRepositoryReadAccess {nameof(readAccess)} = {readAccess} ");
            __arguments.Append($"Prisarix.Common.ValueObjects.Common.TransformationMatrix {nameof(transformationMatrix)} = {transformationMatrix} ");
            _logger.Debug("{MethodName} is called {Arguments}", __method_name, __arguments.ToString());

            Stopwatch __watch = Stopwatch.StartNew();

            try
            {
                // Routed through the moved-family interface field. The parameter order differs
                // from TransformClonedFamily: here the read access comes third.
                __item2.TransformBy(family, additionalParameters, readAccess, transformationMatrix);
                __watch.Stop();

                _logger.Debug("{MethodName} returns for {ElapsedTime} ms", __method_name, __watch.ElapsedMilliseconds);
            }
            catch (Exception __exception)
            {
                _logger.Warning("{MethodName} throws {@Exception}", __method_name, __exception);

                throw;
            }
        }

        /// <summary>
        /// The property getter is proxied in the same way as a method, so each read produces its
        /// own pair of log entries.
        /// </summary>
        public Type BaseSupportingFamilyType
        {
            get 
            {
                // Uses the compiler's get_ accessor name so that property reads can be told apart
                // from method calls in the log.
                const string __method_name = "Galmeria.ServerUtils.FamilyTransformationAccessors.TraceGraphicSymbolTransformer.get_BaseSupportingFamilyType";

                StringBuilder __arguments = new StringBuilder();
                // A getter has no parameters, so the argument string is always empty and the entry
                // shows only the name.
                _logger.Debug("{MethodName} is called {Arguments}", __method_name, __arguments.ToString());

                Stopwatch __watch = Stopwatch.StartNew();

                try
                {
                    // Routed through the family accessor field, which is the only member that uses
                    // it.
                    Type __returnValue = __item1.BaseSupportingFamilyType;
                    __watch.Stop();

                    // The Type is logged and then returned unchanged, so the caller receives
                    // exactly what the wrapped object reported.
                    _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", __method_name, __returnValue, __watch.ElapsedMilliseconds);
                    return __returnValue;
                }
                catch (Exception __exception)
                {
                    _logger.Warning("{MethodName} throws {@Exception}", __method_name, __exception);

                    throw;
                }
            }
        }
    }
}
