/*
 * Wraps another additional-clone-data provider for product instances and forwards its single
 * Provide call, which takes a product instance, the views cloning context and a read connection.
 * The call is logged at debug level with its arguments before forwarding, then with the returned
 * data and elapsed milliseconds. An exception is logged as a warning and rethrown, so results and
 * failures are those of the wrapped provider.
 */
using System;
using System.Diagnostics;
using System.Text;
using Prisarix.Common.Logging;
using Galmeria.Core.Container.Attributes;
using Galmeria.Interceptors;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.Connection;

namespace Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources
{
	[DebuggerStepThrough]
	[InterceptorProxyClass]
	internal sealed class CallLoggerForConcurrentAdditionalCloneDataForProductInstanceWithLinkedViewFamiliesProvider
		:
		IConcurrentAdditionalCloneDataForProductInstanceProvider
	{
		#region Fields

		private readonly IConcurrentAdditionalCloneDataForProductInstanceProvider __item0;
		private readonly ILogger _logger;

		#endregion

		#region Constructors

		internal CallLoggerForConcurrentAdditionalCloneDataForProductInstanceWithLinkedViewFamiliesProvider( 
			IConcurrentAdditionalCloneDataForProductInstanceProvider __value,
			ILogger logger)
		{
			// The wrapped provider and logger are both required, so a null fails here instead of
			// at the first call.
			Guard.ThrowIf.Argument.IsNull(__value, nameof(__value));
			Guard.ThrowIf.Argument.IsNull(logger, nameof(logger));

			_logger = logger;
			__item0 = __value;
		}

		#endregion

		#region IConcurrentAdditionalCloneDataForProductInstanceProvider Implementations

		public AdditionalCloneData Provide( IReadOnlyProductInstance productInstance, ViewsCloningContext viewsCloningContext, IRepositoryReadAccess connection )
		{
			const string __methodName = "Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources.ConcurrentAdditionalCloneDataForProductInstanceWithLinkedViewFamiliesProvider.Provide";
			var __builder = new StringBuilder();
			__builder.Append( $"Galmeria.ModelsRepository.Products.IReadOnlyProductInstance productInstance = {productInstance} " );
			__builder.Append( $"Galmeria.ServerUtils.CloningPreprocessing.ViewsCloningContext viewsCloningContext = {viewsCloningContext} " );
			__builder.Append( $"Galmeria.ModelsRepository.Connection.IRepositoryReadAccess connection = {connection} " );
			_logger.Debug( "{MethodName} is called {Arguments}", __methodName, __builder.ToString() );
			// The stopwatch measures only the forwarded call, since it starts after the entry is
			// logged.
			var __stopwatch = Stopwatch.StartNew();
			try
			{
				AdditionalCloneData __result = __item0.Provide( productInstance, viewsCloningContext, connection );
				__stopwatch.Stop();
				_logger.Debug( "{MethodName} returns {ReturnValue} for {ElapsedTime} ms", __methodName, __result, __stopwatch.ElapsedMilliseconds );
				return __result;
			}
			catch ( Exception __ex )
			{
				// The throw; statement rethrows the caught exception with its original stack trace
				// after the warning is written.
				_logger.Warning( "{MethodName} throws {@Exception}", __methodName, __ex );
				throw;
			}
		}
		#endregion
	}
}
