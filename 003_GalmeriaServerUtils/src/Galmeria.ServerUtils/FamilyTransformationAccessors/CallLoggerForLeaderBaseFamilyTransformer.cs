/*
 * Forwards three kinds of calls to one wrapped object and logs each one: transforming a cloned
 * family, transforming a moved family, and reading the supported family type. Every member follows
 * one fixed order. It formats and logs the arguments at debug level, starts a stopwatch, and calls
 * the wrapped object. It then logs the elapsed milliseconds if the call returns. If the call
 * throws, it logs the exception as a warning and rethrows it. The wrapped object is cast once per
 * interface in the constructor. The resulting fields all refer to that one instance and are never
 * changed afterwards.
 */
namespace Galmeria.ServerUtils.FamilyTransformationAccessors;

using System;
using System.Diagnostics;
using System.Text;
using Galmeria.Interceptors;
using Galmeria.ModelsRepository.Cloning;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ServerUtils.Moving.DependencyProviders;
using Prisarix.Common.Logging;
using Prisarix.Common.ValueObjects.Common;

/// <summary>
/// Логгер преобразований выноски.
/// </summary>
[DebuggerStepThrough]
[InterceptorProxyClass]
internal sealed class CallLoggerForLeaderBaseFamilyTransformer : IMovedFamilyTransformationSetter, IFamilyAccessor, IClonedFamilyTransformationSetter
{
    /// <summary>
    /// Each field is the same wrapped object viewed through one interface. __item0 is for
    /// TransformClonedFamily, __item1 for BaseSupportingFamilyType, and __item2 for TransformBy.
    /// </summary>
    private readonly IClonedFamilyTransformationSetter __item0;
    private readonly IFamilyAccessor __item1;
    private readonly IMovedFamilyTransformationSetter __item2;
    private readonly ILogger logger;

    /// <summary>
    /// Null checks run before any field is set. The three casts require __value to implement every
    /// interface, and one that is missing throws InvalidCastException, so construction fails.
    /// </summary>
    internal CallLoggerForLeaderBaseFamilyTransformer(object __value, ILogger logger)
    {
        Guard.ThrowIf.Argument.IsNull(__value, nameof(__value));
        Guard.ThrowIf.Argument.IsNull(logger, nameof(logger));
        this.logger = logger;
        __item0 = (IClonedFamilyTransformationSetter)__value;
        __item1 = (IFamilyAccessor)__value;
        __item2 = (IMovedFamilyTransformationSetter)__value;
    }

    /// <inheritdoc/>
    public void TransformClonedFamily(
    IRepositoryReadAccess readAccess,
    IReadOnlyPredefinedFamily sourceFamily,
    IPredefinedFamily clonedFamily,
    TransformationMatrix transformBy,
    ICloneMap cloneMap)
    {
        // The logged method name belongs to the wrapped transformer, so the log shows which target
        // method ran.
        var method = "Galmeria.ServerUtils.FamilyTransformationAccessors.LeaderBaseFamilyTransformer.TransformClonedFamily";
        var args = new StringBuilder();
        // ToString is applied to each argument through interpolation, and null appears as an empty
        // value. A space follows every piece, leaving one trailing space.
        args.Append($"Galmeria.ModelsRepository.Connection.IRepositoryReadAccess readAccess = {readAccess} ");
        args.Append($"Galmeria.ModelsRepository.PredefinedFamilies.IReadOnlyPredefinedFamily sourceFamily = {sourceFamily} ");
        args.Append($"Galmeria.ModelsRepository.PredefinedFamilies.IPredefinedFamily clonedFamily = {clonedFamily} ");
        args.Append($"Prisarix.Common.ValueObjects.Common.TransformationMatrix transformBy = {transformBy} ");
        args.Append($"Galmeria.ModelsRepository.Cloning.ICloneMap cloneMap = {cloneMap} ");
        logger.Debug("{MethodName} is called {Arguments}", method, args.ToString());

        // The stopwatch excludes argument formatting. ElapsedMilliseconds is whole milliseconds,
        // so 5.2 ms appears as 5.
        var sw = Stopwatch.StartNew();
        try
        {
            __item0.TransformClonedFamily(readAccess, sourceFamily, clonedFamily, transformBy, cloneMap);
            sw.Stop();
            logger.Debug("{MethodName} returns for {ElapsedTime} ms", method, sw.ElapsedMilliseconds);
        }
        catch (Exception __exc)
        {
            // The failure path logs no duration. The bare throw rethrows the original exception
            // with its stack trace intact.
            logger.Warning("{MethodName} throws {@Exception}", method, __exc);
            throw;
        }
    }

    /// <inheritdoc/>
    public void TransformBy(
    IPredefinedFamily family,
    MovedObjectAdditionalParameters additionalParameters,
    IRepositoryReadAccess readAccess,
    TransformationMatrix transformationMatrix)
    {
        var method = "Galmeria.ServerUtils.FamilyTransformationAccessors.LeaderBaseFamilyTransformer.TransformBy";
        var args = new StringBuilder();
        // These are the same formatting rules as above, applied to TransformBy's four parameters.
        args.Append($"Galmeria.ModelsRepository.PredefinedFamilies.IPredefinedFamily family = {family} ");
        args.Append($"Galmeria.ServerUtils.Moving.DependencyProviders.MovedObjectAdditionalParameters additionalParameters = {additionalParameters} ");
        args.Append($"Galmeria.ModelsRepository.Connection.IRepositoryReadAccess readAccess = {readAccess} ");
        args.Append($"Prisarix.Common.ValueObjects.Common.TransformationMatrix transformationMatrix = {transformationMatrix} ");
        logger.Debug("{MethodName} is called {Arguments}", method, args.ToString());

        var sw = Stopwatch.StartNew();
        try
        {
            // The only difference from TransformClonedFamily is that this call goes through the
            // moved-family interface.
            __item2.TransformBy(family, additionalParameters, readAccess, transformationMatrix);
            sw.Stop();
            logger.Debug("{MethodName} returns for {ElapsedTime} ms", method, sw.ElapsedMilliseconds);
        }
        catch (Exception __exc)
        {
            logger.Warning("{MethodName} throws {@Exception}", method, __exc);
            throw;
        }
    }

    /// <inheritdoc/>
    public Type BaseSupportingFamilyType
    {
        get 
        {
            var method = "Galmeria.ServerUtils.FamilyTransformationAccessors.LeaderBaseFamilyTransformer.get_BaseSupportingFamilyType";
            var args = new StringBuilder();
            // The property has no parameters, so an empty string fills the Arguments placeholder.
            logger.Debug("{MethodName} is called {Arguments}", method, args.ToString());

            var sw = Stopwatch.StartNew();
            try
            {
                var retValue = __item1.BaseSupportingFamilyType;
                sw.Stop();
                // The success entry adds the returned Type, which is then given back unchanged.
                logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", method, retValue, sw.ElapsedMilliseconds);
                return retValue;
            }
            catch (Exception ex)
            {
                logger.Warning("{MethodName} throws {@Exception}", method, ex);
                throw;
            }
        }
    }
}
