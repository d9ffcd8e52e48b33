// ATTENTION!!! CODE GENERATED AND SHOULD NOT BE CHANGED!!!

using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Threading.Tasks;
using Prisarix.Common.Logging;

namespace Galmeria.ParametricModeling
{
/// <summary>
/// Wraps a single object that must implement both IAsyncDisposable and the cache interface,
/// forwards every call to it unchanged, and logs around each call: a Debug entry with the arguments
/// before, a Debug entry with elapsed milliseconds after, and a Warning with the exception if the
/// call throws.
/// </summary>
[global::System.Diagnostics.DebuggerStepThrough]
[global::Galmeria.Interceptors.InterceptorProxyClass]
sealed class CallLoggerForConcurrentParametricGraphicRecordsCache : global::System.IAsyncDisposable, global::Galmeria.ParametricModeling.IConcurrentParametricGraphicRecordsCache
{
	/// <summary>
	/// Both fields hold the same wrapped object, seen through two interfaces, so disposal and cache
	/// calls reach one instance.
	/// </summary>
	readonly global::System.IAsyncDisposable __item0;
	readonly global::Galmeria.ParametricModeling.IConcurrentParametricGraphicRecordsCache __item1;
	readonly global::Prisarix.Common.Logging.ILogger _logger;
	internal CallLoggerForConcurrentParametricGraphicRecordsCache(object __value, global::Prisarix.Common.Logging.ILogger logger)
	{
		// The null checks run first because casting null to an interface succeeds and would
		// silently store null fields.
		global::Guard.ThrowIf.Argument.IsNull(__value);
		global::Guard.ThrowIf.Argument.IsNull(logger);
		_logger=logger;
		// If the object lacks either interface, the cast throws InvalidCastException here, during
		// construction, rather than on the first call.
		__item0=(global::System.IAsyncDisposable)__value;
		__item1=(global::Galmeria.ParametricModeling.IConcurrentParametricGraphicRecordsCache)__value;
	}
	public async global::System.Threading.Tasks.ValueTask DisposeAsync()
	{
		// Begin method call logging
		var methodName = @"Galmeria.ParametricModeling.ConcurrentParametricGraphicRecordsCache.DisposeAsync";
		// DisposeAsync has no parameters, so this builder stays empty and the Arguments
		// placeholder is logged as an empty string.
		var arguments = new global::System.Text.StringBuilder();
		_logger.Debug("{MethodName} is called {Arguments}", methodName, arguments.ToString());
		var stopwatch = global::System.Diagnostics.Stopwatch.StartNew();
		try
		{
			// ConfigureAwait(false) lets the logging after the await run without returning to any
			// captured synchronization context.
			await __item0.DisposeAsync().ConfigureAwait(false);

			// End method call logging
			stopwatch.Stop();
			_logger.Debug("{MethodName} returns for {ElapsedTime} ms", methodName, stopwatch.ElapsedMilliseconds);
		}
		catch(global::System.Exception exception)
		{
			// Log error and rethrow
			_logger.Warning("{MethodName} throws {@Exception}", methodName, exception);
			// A bare throw rethrows the same exception with its original stack trace, so callers
			// see the inner failure as if no wrapper existed.
			throw;
		}
	}
	public bool TryGetValue(global::Galmeria.ParametricModeling.ParametricGraphicKey key, [global::System.Diagnostics.CodeAnalysis.MaybeNullWhen(false)] out global::Galmeria.ParametricModeling.ParametricGraphicValue value)
	{
		// Begin method call logging
		var methodName = @"Galmeria.ParametricModeling.ConcurrentParametricGraphicRecordsCache.TryGetValue";
		var arguments = new global::System.Text.StringBuilder();
		// The key is formatted with its ToString inside an interpolated string.
		arguments.Append(@$"Galmeria.ParametricModeling.ParametricGraphicKey key = {key} ");
		_logger.Debug("{MethodName} is called {Arguments}", methodName, arguments.ToString());
		var stopwatch = global::System.Diagnostics.Stopwatch.StartNew();
		try
		{
			// The inner call assigns value. If it throws, the rethrow means the caller never reads
			// the out parameter.
			var result = __item1.TryGetValue(key, out value);

			// End method call logging
			stopwatch.Stop();
			// Only the bool result is logged, not the value found.
			_logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", methodName, result, stopwatch.ElapsedMilliseconds);
			return result;
		}
		catch(global::System.Exception exception)
		{
			// Log error and rethrow
			_logger.Warning("{MethodName} throws {@Exception}", methodName, exception);
			throw;
		}
	}
	public void Add(global::Galmeria.ParametricModeling.ParametricGraphicKey key, global::Galmeria.ParametricModeling.ParametricGraphicValue value)
	{
		// Begin method call logging
		var methodName = @"Galmeria.ParametricModeling.ConcurrentParametricGraphicRecordsCache.Add";
		var arguments = new global::System.Text.StringBuilder();
		arguments.Append(@$"Galmeria.ParametricModeling.ParametricGraphicKey key = {key} ");
		// ParametricGraphicValue is a record, so its compiler-generated ToString lists its public
		// properties in the log.
		arguments.Append(@$"Galmeria.ParametricModeling.ParametricGraphicValue value = {value} ");
		_logger.Debug("{MethodName} is called {Arguments}", methodName, arguments.ToString());
		var stopwatch = global::System.Diagnostics.Stopwatch.StartNew();
		try
		{
			__item1.Add(key, value);

			// End method call logging
			stopwatch.Stop();
			_logger.Debug("{MethodName} returns for {ElapsedTime} ms", methodName, stopwatch.ElapsedMilliseconds);
		}
		catch(global::System.Exception exception)
		{
			// Log error and rethrow
			_logger.Warning("{MethodName} throws {@Exception}", methodName, exception);
			throw;
		}
	}
}

}
