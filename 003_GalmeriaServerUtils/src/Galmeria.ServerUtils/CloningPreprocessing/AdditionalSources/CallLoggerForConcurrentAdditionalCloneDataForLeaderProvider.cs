/*
 * Wraps another additional-clone-data provider for predefined families and forwards both its
 * members to it. One is Provide, which receives a family, a transformation, the views cloning
 * context and a read connection; the other is the FamilyBaseType getter. Each forwarded call is
 * logged at debug level before it runs, then with its returned value and elapsed milliseconds. Any
 * exception is logged as a warning and rethrown, so results and exceptions reach the caller
 * unchanged.
 */
using System;
using System.Diagnostics;
using System.Text;
using Prisarix.Common.Logging;
using Galmeria.Core.Container.Attributes;
using Galmeria.Interceptors;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Connection;
using Prisarix.Common.ValueObjects.Common;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository;

namespace Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources
{
	[DebuggerStepThrough]
	[InterceptorProxyClass]
	internal sealed class CallLoggerForConcurrentAdditionalCloneDataForLeaderProvider
		:
		IConcurrentAdditionalCloneDataForPredefinedFamilyProvider
	{
		#region Fields

		private readonly IConcurrentAdditionalCloneDataForPredefinedFamilyProvider __item0;
		private readonly ILogger _logger;

		#endregion

		#region Constructors

		internal CallLoggerForConcurrentAdditionalCloneDataForLeaderProvider( 
			IConcurrentAdditionalCloneDataForPredefinedFamilyProvider __value,
			ILogger logger)
		{
			// A null wrapped provider or logger is rejected here, so neither is checked again in
			// the forwarding members.
			Guard.ThrowIf.Argument.IsNull(__value, nameof(__value));
			Guard.ThrowIf.Argument.IsNull(logger, nameof(logger));

			_logger = logger;
			__item0 = __value;
		}

		#endregion

		#region IConcurrentAdditionalCloneDataForPredefinedFamilyProvider Implementations

		public AdditionalCloneData Provide( IReadOnlyPredefinedFamily family, TransformationMatrix transformBy, ViewsCloningContext viewsCloningContext, IRepositoryReadAccess connection )
		{
			// The logged name is that of the wrapped implementation rather than of this class.
			const string __methodName = "Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources.ConcurrentAdditionalCloneDataForLeaderProvider.Provide";
			var __builder = new StringBuilder();
			__builder.Append( $"Galmeria.ModelsRepository.PredefinedFamilies.IReadOnlyPredefinedFamily family = {family} " );
			__builder.Append( $"Prisarix.Common.ValueObjects.Common.TransformationMatrix? transformBy = {transformBy} " );
			__builder.Append( $"Galmeria.ServerUtils.CloningPreprocessing.ViewsCloningContext viewsCloningContext = {viewsCloningContext} " );
			__builder.Append( $"Galmeria.ModelsRepository.Connection.IRepositoryReadAccess connection = {connection} " );
			// Arguments are joined into one string of type, name and ToString value, each followed
			// by a space.
			_logger.Debug( "{MethodName} is called {Arguments}", __methodName, __builder.ToString() );
			// The stopwatch starts after logging, so the elapsed time covers only the wrapped
			// call.
			var __stopwatch = Stopwatch.StartNew();
			try
			{
				AdditionalCloneData __result = __item0.Provide( family, transformBy, viewsCloningContext, connection );
				__stopwatch.Stop();
				_logger.Debug( "{MethodName} returns {ReturnValue} for {ElapsedTime} ms", __methodName, __result, __stopwatch.ElapsedMilliseconds );
				return __result;
			}
			catch ( Exception __ex )
			{
				_logger.Warning( "{MethodName} throws {@Exception}", __methodName, __ex );
				throw;
			}
		}

		public Type FamilyBaseType
		{
			get
			{
				const string __methodName = "Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources.ConcurrentAdditionalCloneDataForLeaderProvider.get_FamilyBaseType";
				var __builder = new StringBuilder();
				// The getter has no arguments, so the builder stays empty and the entry shows an
				// empty argument text.
				_logger.Debug( "{MethodName} is called {Arguments}", __methodName, __builder.ToString() );
				var __stopwatch = Stopwatch.StartNew();
				try
				{
					Type __result = __item0.FamilyBaseType;
					__stopwatch.Stop();
					_logger.Debug( "{MethodName} returns {ReturnValue} for {ElapsedTime} ms", __methodName, __result, __stopwatch.ElapsedMilliseconds );
					return __result;
				}
				catch ( Exception __ex )
				{
					// Property reads that fail are logged and rethrown the same way as failed
					// Provide calls.
					_logger.Warning( "{MethodName} throws {@Exception}", __methodName, __ex );
					throw;
				}
			}
		}
		#endregion
	}
}
