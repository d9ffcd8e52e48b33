/*
 * Wraps another post-processor and forwards each PostProcess call to it unchanged. It logs the
 * call with its three arguments at debug level before forwarding. It then logs either the elapsed
 * milliseconds once the call returns, or a warning carrying the exception before rethrowing it.
 * The wrapped instance does all the work, so callers see the same results and exceptions as from
 * it directly.
 */
using System;
using System.Diagnostics;
using System.Text;
using Prisarix.Common.Logging;
using Galmeria.Core.Container.Attributes;
using Galmeria.Interceptors;
using Galmeria.ServerUtils.Cloning;
using Galmeria.ModelsRepository.Cloning;
using Galmeria.ModelsRepository.Connection;

namespace Galmeria.ServerUtils.CloningPostprocessing
{
	[DebuggerStepThrough]
	[InterceptorProxyClass]
	internal sealed class CallLoggerForConcurrentClonedObjectsPostProcessor
		:
		IConcurrentClonedObjectsPostProcessor
	{
		#region Fields

		private readonly IConcurrentClonedObjectsPostProcessor __item0;
		private readonly ILogger _logger;

		#endregion

		#region Constructors

		internal CallLoggerForConcurrentClonedObjectsPostProcessor( 
			IConcurrentClonedObjectsPostProcessor __value,
			ILogger logger)
		{
			// Both dependencies are required, and a null for either throws here, so the logging
			// calls below need no null check.
			Guard.ThrowIf.Argument.IsNull(__value, nameof(__value));
			Guard.ThrowIf.Argument.IsNull(logger, nameof(logger));

			_logger = logger;
			__item0 = __value;
		}

		#endregion

		#region IConcurrentClonedObjectsPostProcessor Implementations

		public void PostProcess( CloningMultipleObjectsData cloningData, ICloneMap cloneMap, ICloningRepositoryAccess connection )
		{
			const string __methodName = "Galmeria.ServerUtils.CloningPostprocessing.ConcurrentClonedObjectsPostProcessor.PostProcess";
			var __builder = new StringBuilder();
			__builder.Append( $"Galmeria.ServerUtils.Cloning.CloningMultipleObjectsData cloningData = {cloningData} " );
			__builder.Append( $"Galmeria.ModelsRepository.Cloning.ICloneMap cloneMap = {cloneMap} " );
			__builder.Append( $"Galmeria.ModelsRepository.Connection.ICloningRepositoryAccess connection = {connection} " );
			_logger.Debug( "{MethodName} is called {Arguments}", __methodName, __builder.ToString() );
			// Timing starts after the argument text is logged, so the reported milliseconds cover
			// only the wrapped call.
			var __stopwatch = Stopwatch.StartNew();
			try
			{
				__item0.PostProcess( cloningData, cloneMap, connection );
				__stopwatch.Stop();
				_logger.Debug( "{MethodName} returns for {ElapsedTime} ms", __methodName, __stopwatch.ElapsedMilliseconds );
			}
			catch ( Exception __ex )
			{
				// A failure is logged without the elapsed time and rethrown with throw; so the
				// original stack trace reaches the caller.
				_logger.Warning( "{MethodName} throws {@Exception}", __methodName, __ex );
				throw;
			}
		}
		#endregion
	}
}
