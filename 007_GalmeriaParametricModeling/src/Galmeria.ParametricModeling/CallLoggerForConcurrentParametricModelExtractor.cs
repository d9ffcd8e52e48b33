/*
 * Wraps an IConcurrentParametricModelExtractor so that each of its four operations is logged
 * around a forwarded call. Every method builds a text of argument names and values and logs it at
 * debug level. It then times the inner call with a stopwatch and logs the result with the elapsed
 * milliseconds. If the inner call throws, the exception is logged as a warning and rethrown
 * unchanged, so callers see the same results and exceptions as with the inner extractor. The only
 * state is the two fields set in the constructor, so calls need no particular order.
 */
namespace Galmeria.ParametricModeling
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Text;
	using System.Threading;
	using Galmeria.CommonValueObjects;
	using Galmeria.Interceptors;
	using Galmeria.Mesh;
	using Galmeria.ModelsRepository.DataProvider;
	using Prisarix.Common.Guard;
	using Prisarix.Common.Logging;
	using Prisarix.Common.ValueObjects.Common;

	/// <summary>
	/// DebuggerStepThrough makes the debugger step over these wrapper bodies, so stepping into a
	/// call lands in the wrapped extractor's code.
	/// </summary>
	[DebuggerStepThrough]
	[InterceptorProxyClass]
	internal sealed class CallLoggerForConcurrentParametricModelExtractor : IConcurrentParametricModelExtractor
	{
		/// <summary>
		/// The extractor every call is forwarded to; it is never replaced after construction.
		/// </summary>
		private readonly IConcurrentParametricModelExtractor __item0;
		private readonly ILogger _logger;

		/// <summary>
		/// Both arguments are checked for null before any field is set, so a constructed wrapper
		/// always has a target and a logger.
		/// </summary>
		internal CallLoggerForConcurrentParametricModelExtractor(IConcurrentParametricModelExtractor __value, ILogger logger)
		{
			ThrowIf.Argument.IsNull(__value, nameof(__value));
			ThrowIf.Argument.IsNull(logger, nameof(logger));
			this._logger = logger;
			this.__item0 = __value;
		}

		public IReadOnlyList<string> ExtractPlanarSketchesNames(CancellationToken cancellationToken, byte[] byteArray, IReadOnlyDictionary<string, string> variablesValues)
		{
			// The logged name is the wrapped implementation's method name, not this wrapper's, so
			// log entries read as if the extractor itself were called.
			string __methodName = "Galmeria.ParametricModeling.ConcurrentParametricModelExtractor.ExtractPlanarSketchesNames";
			var __sb = new StringBuilder();
			__sb.Append($"System.Threading.CancellationToken {nameof(cancellationToken)} = {cancellationToken} ");
			// Interpolation calls ToString, which for a byte array gives only the type name, so
			// the bytes themselves are never written to the log.
			__sb.Append($"byte[] {nameof(byteArray)} = {byteArray} ");
			__sb.Append($"System.Collections.Generic.IReadOnlyDictionary<string, string> {nameof(variablesValues)} = {variablesValues} ");
			_logger.Debug("{MethodName} is called {Arguments}", __methodName, __sb.ToString());
			// Timing starts after the call message is logged, so building and writing that message
			// is not counted in the reported milliseconds.
			var __stopwatch = Stopwatch.StartNew();
			try
			{
				var __result = this.__item0.ExtractPlanarSketchesNames(cancellationToken, byteArray, variablesValues);
				__stopwatch.Stop();
				// Reached only on success; on failure the stopwatch is left running and no elapsed
				// time is logged.
				_logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", __methodName, __result, __stopwatch.ElapsedMilliseconds);
				return __result;
			}
			catch (Exception __exception)
			{
				_logger.Warning("{MethodName} throws {@Exception}", __methodName, __exception);
				// A bare throw rethrows the same exception with its original stack trace, after it
				// has been logged once as a warning.
				throw;
			}
		}

		/// <summary>
		/// Same logging, timing and rethrow sequence as ExtractPlanarSketchesNames, forwarding to
		/// the inner ExtractConnectionPoints.
		/// </summary>
		public IReadOnlyDictionary<string, ConnectionPointInfo> ExtractConnectionPoints(CancellationToken cancellationToken, byte[] byteArray, IReadOnlyDictionary<string, string> variablesValues)
		{
			string __methodName = "Galmeria.ParametricModeling.ConcurrentParametricModelExtractor.ExtractConnectionPoints";
			var __sb = new StringBuilder();
			__sb.Append($"System.Threading.CancellationToken {nameof(cancellationToken)} = {cancellationToken} ");
			__sb.Append($"byte[] {nameof(byteArray)} = {byteArray} ");
			__sb.Append($"System.Collections.Generic.IReadOnlyDictionary<string, string> {nameof(variablesValues)} = {variablesValues} ");
			_logger.Debug("{MethodName} is called {Arguments}", __methodName, __sb.ToString());
			var __stopwatch = Stopwatch.StartNew();
			try
			{
				var __result = this.__item0.ExtractConnectionPoints(cancellationToken, byteArray, variablesValues);
				__stopwatch.Stop();
				_logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", __methodName, __result, __stopwatch.ElapsedMilliseconds);
				return __result;
			}
			catch (Exception __exception)
			{
				_logger.Warning("{MethodName} throws {@Exception}", __methodName, __exception);
				throw;
			}
		}

		public Area ExtractSurfaceArea(CancellationToken cancellationToken, byte[] byteArray, IReadOnlyDictionary<string, string> variablesValues)
		{
			string __methodName = "Galmeria.ParametricModeling.ConcurrentParametricModelExtractor.ExtractSurfaceArea";
			var __sb = new StringBuilder();
			__sb.Append($"System.Threading.CancellationToken {nameof(cancellationToken)} = {cancellationToken} ");
			__sb.Append($"byte[] {nameof(byteArray)} = {byteArray} ");
			__sb.Append($"System.Collections.Generic.IReadOnlyDictionary<string, string> {nameof(variablesValues)} = {variablesValues} ");
			_logger.Debug("{MethodName} is called {Arguments}", __methodName, __sb.ToString());
			var __stopwatch = Stopwatch.StartNew();
			try
			{
				var __result = this.__item0.ExtractSurfaceArea(cancellationToken, byteArray, variablesValues);
				__stopwatch.Stop();
				_logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", __methodName, __result, __stopwatch.ElapsedMilliseconds);
				return __result;
			}
			catch (Exception __exception)
			{
				_logger.Warning("{MethodName} throws {@Exception}", __methodName, __exception);
				throw;
			}
		}

		/// <summary>
		/// The only operation with four arguments; the color is logged between the byte array and
		/// the variable values, in the order they are passed on.
		/// </summary>
		public IReadOnlyList<ShellEntity> ConvertToMeshes(CancellationToken cancellationToken, byte[] byteArray, Color color, IReadOnlyDictionary<string, string> variablesValues)
		{
			string __methodName = "Galmeria.ParametricModeling.ConcurrentParametricModelExtractor.ConvertToMeshes";
			var __sb = new StringBuilder();
			__sb.Append($"System.Threading.CancellationToken {nameof(cancellationToken)} = {cancellationToken} ");
			__sb.Append($"byte[] {nameof(byteArray)} = {byteArray} ");
			__sb.Append($"Galmeria.CommonValueObjects.Color {nameof(color)} = {color} ");
			__sb.Append($"System.Collections.Generic.IReadOnlyDictionary<string, string> {nameof(variablesValues)} = {variablesValues} ");
			_logger.Debug("{MethodName} is called {Arguments}", __methodName, __sb.ToString());
			var __stopwatch = Stopwatch.StartNew();
			try
			{
				var __result = this.__item0.ConvertToMeshes(cancellationToken, byteArray, color, variablesValues);
				__stopwatch.Stop();
				_logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", __methodName, __result, __stopwatch.ElapsedMilliseconds);
				return __result;
			}
			catch (Exception __exception)
			{
				_logger.Warning("{MethodName} throws {@Exception}", __methodName, __exception);
				throw;
			}
		}
	}
}
