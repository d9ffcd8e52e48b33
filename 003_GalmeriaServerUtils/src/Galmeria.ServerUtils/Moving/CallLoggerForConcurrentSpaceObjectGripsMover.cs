/*
 * Wraps an IConcurrentSpaceObjectGripsMover so that each GripMoved call is logged around the
 * forwarded call. The arguments are written at debug level before the call, and the elapsed time
 * is written after a normal return. A thrown exception is logged as a warning and then rethrown.
 * The wrapper keeps no state besides the wrapped instance and the logger.
 */
namespace Galmeria.ServerUtils.Moving
{
    [System.Diagnostics.DebuggerStepThrough]
    [Galmeria.Interceptors.InterceptorProxyClassAttribute]
    internal sealed class CallLoggerForConcurrentSpaceObjectGripsMover : global::Galmeria.ServerUtils.Moving.IConcurrentSpaceObjectGripsMover
    {
        /// <summary>
        /// The wrapped mover that does the real work. Every call is forwarded to it unchanged.
        /// </summary>
        private readonly global::Galmeria.ServerUtils.Moving.IConcurrentSpaceObjectGripsMover __value;
        private readonly global::Prisarix.Common.Logging.ILogger logger;

        internal CallLoggerForConcurrentSpaceObjectGripsMover(global::Galmeria.ServerUtils.Moving.IConcurrentSpaceObjectGripsMover __value, global::Prisarix.Common.Logging.ILogger logger)
        {
            Prisarix.Common.Guard.ThrowIf.Argument.IsNull<global::Galmeria.ServerUtils.Moving.IConcurrentSpaceObjectGripsMover>(__value, nameof(__value));
            Prisarix.Common.Guard.ThrowIf.Argument.IsNull<global::Prisarix.Common.Logging.ILogger>(logger, nameof(logger));
            this.logger = logger;
            this.__value = __value;
        }

        public void GripMoved(global::Galmeria.ModelsRepository.Connection.RepositoryWriteAccess repositoryAccess, global::Galmeria.ModelsRepository.DataProvider.ProductInstanceOrFamilyId id, global::Galmeria.ModelsRepository.DataProvider.ViewId viewId, Prisarix.Collections.WriteProtected.Constant.List.ConstantList<global::Galmeria.ModelsRepository.BasicData.InstanceGrip> grips, Prisarix.Common.ValueObjects.Common.TransformationMatrix transform, global::Galmeria.ServerUtils.Moving.DependencyProviders.MovedObjectAdditionalParameters additionalParameters)
        {
            // This fixed name is the one the log entries show. It is not taken from the proxy's
            // own type.
            const string __methodFullName = "Galmeria.ServerUtils.Moving.ConcurrentSpaceObjectGripsMover.GripMoved";
            // The argument text is built and formatted through each value's ToString before the
            // debug call. That cost is paid even when debug logging is off.
            var __arguments = new System.Text.StringBuilder();
            __arguments.Append($"Galmeria.ModelsRepository.Connection.RepositoryWriteAccess repositoryAccess = {repositoryAccess} ");
            __arguments.Append($"Galmeria.ModelsRepository.DataProvider.ProductInstanceOrFamilyId id = {id} ");
            __arguments.Append($"Galmeria.ModelsRepository.DataProvider.ViewId viewId = {viewId} ");
            __arguments.Append($"Prisarix.Collections.WriteProtected.Constant.List.ConstantList<Galmeria.ModelsRepository.BasicData.InstanceGrip> grips = {grips} ");
            __arguments.Append($"Prisarix.Common.ValueObjects.Common.TransformationMatrix transform = {transform} ");
            __arguments.Append($"Galmeria.ServerUtils.Moving.DependencyProviders.MovedObjectAdditionalParameters additionalParameters = {additionalParameters} ");
            logger.Debug("{MethodName} is called {Arguments}", __methodFullName, __arguments.ToString());
            // The stopwatch starts after the arguments are logged, so formatting time is not part
            // of the reported duration.
            System.Diagnostics.Stopwatch __stopwatch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                __value.GripMoved(repositoryAccess, id, viewId, grips, transform, additionalParameters);
                // The stopwatch is stopped before logging, so the logging itself is not counted.
                // It is stopped only on success, and the failure entry carries no timing.
                __stopwatch.Stop();
                logger.Debug("{MethodName} returns for {ElapsedTime} ms", __methodFullName, __stopwatch.ElapsedMilliseconds);
            }
            catch (System.Exception __ex)
            {
                // The @ prefix in the template asks the logger to destructure the exception. The
                // bare throw that follows rethrows it with its original stack trace.
                logger.Warning("{MethodName} throws {@Exception}", __methodFullName, __ex);
                throw;
            }
        }
    }
}
