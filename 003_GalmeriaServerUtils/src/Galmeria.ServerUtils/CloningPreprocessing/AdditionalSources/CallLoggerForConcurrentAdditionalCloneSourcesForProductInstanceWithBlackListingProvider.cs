/*
 * Wraps another provider of additional clone sources and forwards its Provide call, which takes a
 * source view and a product instance and returns a sequence of additional clone sources. Entry is
 * logged at debug level with both arguments, and a normal return with the result and elapsed
 * milliseconds. A failure is logged as a warning before the exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Prisarix.Common.Logging;
using Galmeria.Core.Container.Attributes;
using Galmeria.Interceptors;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.Views;

namespace Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources
{
	[DebuggerStepThrough]
	[InterceptorProxyClass]
	internal sealed class CallLoggerForConcurrentAdditionalCloneSourcesForProductInstanceWithBlackListingProvider
		:
		IConcurrentAdditionalCloneSourcesForProductInstanceWithLinkedViewFamiliesProvider
	{
		#region Fields

		private readonly IConcurrentAdditionalCloneSourcesForProductInstanceWithLinkedViewFamiliesProvider __item0;
		private readonly ILogger _logger;

		#endregion

		#region Constructors

		internal CallLoggerForConcurrentAdditionalCloneSourcesForProductInstanceWithBlackListingProvider( 
			IConcurrentAdditionalCloneSourcesForProductInstanceWithLinkedViewFamiliesProvider __value,
			ILogger logger)
		{
			// Null arguments are rejected before any field is set.
			Guard.ThrowIf.Argument.IsNull(__value, nameof(__value));
			Guard.ThrowIf.Argument.IsNull(logger, nameof(logger));

			_logger = logger;
			__item0 = __value;
		}

		#endregion

		#region IConcurrentAdditionalCloneSourcesForProductInstanceWithLinkedViewFamiliesProvider Implementations

		public IEnumerable<AdditionalCloneSource> Provide( IReadOnlyProductView sourceView, IReadOnlyProductInstance productInstance )
		{
			const string __methodName = "Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources.ConcurrentAdditionalCloneSourcesForProductInstanceWithBlackListingProvider.Provide";
			var __builder = new StringBuilder();
			__builder.Append( $"Galmeria.ModelsRepository.Views.IReadOnlyProductView sourceView = {sourceView} " );
			__builder.Append( $"Galmeria.ModelsRepository.Products.IReadOnlyProductInstance productInstance = {productInstance} " );
			_logger.Debug( "{MethodName} is called {Arguments}", __methodName, __builder.ToString() );
			var __stopwatch = Stopwatch.StartNew();
			try
			{
				// If the wrapped provider returns a lazily evaluated sequence, the timing and any
				// exception caught here cover only obtaining it. Work done while the caller
				// enumerates the sequence is neither timed nor logged.
				IEnumerable<AdditionalCloneSource> __result = __item0.Provide( sourceView, productInstance );
				__stopwatch.Stop();
				_logger.Debug( "{MethodName} returns {ReturnValue} for {ElapsedTime} ms", __methodName, __result, __stopwatch.ElapsedMilliseconds );
				return __result;
			}
			catch ( Exception __ex )
			{
				// The exception is rethrown with throw; so its stack trace is kept.
				_logger.Warning( "{MethodName} throws {@Exception}", __methodName, __ex );
				throw;
			}
		}
		#endregion
	}
}
