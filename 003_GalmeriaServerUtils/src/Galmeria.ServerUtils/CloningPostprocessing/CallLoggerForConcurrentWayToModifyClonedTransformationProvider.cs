/*
 * Wraps another provider of ways to modify cloned properties and forwards each Provide call to it.
 * It logs the property and clone map at debug level before the call, then the returned value and
 * elapsed milliseconds after it, or a warning with the exception before rethrowing. The result
 * passes through unchanged.
 */
using System;
using System.Diagnostics;
using System.Text;
using Prisarix.Common.Logging;
using Galmeria.Core.Container.Attributes;
using Galmeria.ModelsRepository.Cloning;
using Galmeria.ModelsRepository.ObjectsProperties;
using Galmeria.Interceptors;

namespace Galmeria.ServerUtils.CloningPostprocessing
{
	[DebuggerStepThrough]
	[InterceptorProxyClass]
	internal sealed class CallLoggerForConcurrentWayToModifyClonedTransformationProvider
		:
		IConcurrentWayToModifyClonedTransformationProvider
	{
		#region Fields

		private readonly IConcurrentWayToModifyClonedTransformationProvider __item0;
		private readonly ILogger _logger;

		#endregion

		#region Constructors

		internal CallLoggerForConcurrentWayToModifyClonedTransformationProvider( 
			IConcurrentWayToModifyClonedTransformationProvider __value,
			ILogger logger)
		{
			Guard.ThrowIf.Argument.IsNull(__value, nameof(__value));
			Guard.ThrowIf.Argument.IsNull(logger, nameof(logger));

			_logger = logger;
			__item0 = __value;
		}

		#endregion

		#region IConcurrentWayToModifyClonedTransformationProvider Implementations

		public WayToModifyClonedProperty Provide( IReadOnlyPropertyInstance property, ICloneMap cloneMap )
		{
			// The logged name is that of the wrapped implementation, so log entries read as if
			// that class were called directly.
			const string __methodName = "Galmeria.ServerUtils.CloningPostprocessing.ConcurrentWayToModifyClonedTransformationProvider.Provide";
			var __builder = new StringBuilder();
			// Each argument is written through its ToString, and a null argument appears as empty
			// text after the equals sign.
			__builder.Append( $"Galmeria.ModelsRepository.ObjectsProperties.IReadOnlyPropertyInstance property = {property} " );
			__builder.Append( $"Galmeria.ModelsRepository.Cloning.ICloneMap cloneMap = {cloneMap} " );
			_logger.Debug( "{MethodName} is called {Arguments}", __methodName, __builder.ToString() );
			var __stopwatch = Stopwatch.StartNew();
			try
			{
				WayToModifyClonedProperty __result = __item0.Provide( property, cloneMap );
				__stopwatch.Stop();
				_logger.Debug( "{MethodName} returns {ReturnValue} for {ElapsedTime} ms", __methodName, __result, __stopwatch.ElapsedMilliseconds );
				return __result;
			}
			catch ( Exception __ex )
			{
				// Rethrowing with throw; keeps the original stack trace, and no result or elapsed
				// time is logged on this path.
				_logger.Warning( "{MethodName} throws {@Exception}", __methodName, __ex );
				throw;
			}
		}
		#endregion
	}
}
