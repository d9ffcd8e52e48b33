/*
 * Wraps another additional-clone-data provider and forwards both its members to it. One is
 * Provide, which receives a clone source with its transformation, the views cloning context and a
 * read connection; the other is the SourceDataTypeId getter. Each call is logged at debug level on
 * entry, and again with its result and elapsed milliseconds on return. An exception is logged as a
 * warning and rethrown, so callers see the same outcome as from the wrapped provider.
 */
using System;
using System.Diagnostics;
using System.Text;
using Prisarix.Common.Logging;
using Galmeria.Core.Container.Attributes;
using Galmeria.Interceptors;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ServerUtils.Cloning;

namespace Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources
{
	[DebuggerStepThrough]
	[InterceptorProxyClass]
	internal sealed class CallLoggerForConcurrentAdditionalCloneDataForPredefinedFamilyProvidersAggregator
		:
		IConcurrentAdditionalCloneDataProvider
	{
		#region Fields

		private readonly IConcurrentAdditionalCloneDataProvider __item0;
		private readonly ILogger _logger;

		#endregion

		#region Constructors

		internal CallLoggerForConcurrentAdditionalCloneDataForPredefinedFamilyProvidersAggregator( 
			IConcurrentAdditionalCloneDataProvider __value,
			ILogger logger)
		{
			// Both dependencies must be non-null, and checking once here lets every forwarding
			// member use them directly.
			Guard.ThrowIf.Argument.IsNull(__value, nameof(__value));
			Guard.ThrowIf.Argument.IsNull(logger, nameof(logger));

			_logger = logger;
			__item0 = __value;
		}

		#endregion

		#region IConcurrentAdditionalCloneDataProvider Implementations

		public AdditionalCloneData Provide( CloneSourceWithTransformation cloneSource, ViewsCloningContext viewsCloningContext, IRepositoryReadAccess connection )
		{
			const string __methodName = "Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources.ConcurrentAdditionalCloneDataForPredefinedFamilyProvidersAggregator.Provide";
			var __builder = new StringBuilder();
			// Each argument is rendered through its ToString, so a null one shows as empty text.
			__builder.Append( $"Galmeria.ServerUtils.Cloning.CloneSourceWithTransformation cloneSource = {cloneSource} " );
			__builder.Append( $"Galmeria.ServerUtils.CloningPreprocessing.ViewsCloningContext viewsCloningContext = {viewsCloningContext} " );
			__builder.Append( $"Galmeria.ModelsRepository.Connection.IRepositoryReadAccess connection = {connection} " );
			_logger.Debug( "{MethodName} is called {Arguments}", __methodName, __builder.ToString() );
			var __stopwatch = Stopwatch.StartNew();
			try
			{
				AdditionalCloneData __result = __item0.Provide( cloneSource, viewsCloningContext, connection );
				__stopwatch.Stop();
				// The same result object received from the wrapped provider is logged and then
				// returned.
				_logger.Debug( "{MethodName} returns {ReturnValue} for {ElapsedTime} ms", __methodName, __result, __stopwatch.ElapsedMilliseconds );
				return __result;
			}
			catch ( Exception __ex )
			{
				_logger.Warning( "{MethodName} throws {@Exception}", __methodName, __ex );
				throw;
			}
		}

		public DataTypeId SourceDataTypeId
		{
			get
			{
				const string __methodName = "Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources.ConcurrentAdditionalCloneDataForPredefinedFamilyProvidersAggregator.get_SourceDataTypeId";
				var __builder = new StringBuilder();
				// With no arguments to show, the entry carries an empty argument string.
				_logger.Debug( "{MethodName} is called {Arguments}", __methodName, __builder.ToString() );
				var __stopwatch = Stopwatch.StartNew();
				try
				{
					DataTypeId __result = __item0.SourceDataTypeId;
					__stopwatch.Stop();
					_logger.Debug( "{MethodName} returns {ReturnValue} for {ElapsedTime} ms", __methodName, __result, __stopwatch.ElapsedMilliseconds );
					return __result;
				}
				catch ( Exception __ex )
				{
					// Rethrowing with throw; keeps the original stack trace, and no elapsed time
					// is logged on this path.
					_logger.Warning( "{MethodName} throws {@Exception}", __methodName, __ex );
					throw;
				}
			}
		}
		#endregion
	}
}
