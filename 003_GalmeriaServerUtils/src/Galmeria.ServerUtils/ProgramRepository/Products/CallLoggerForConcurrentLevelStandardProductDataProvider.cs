/*
 * Gives call logging to an object that implements both IConcurrentProgramProductProvider and
 * IConcurrentSpecificStandardProductDataProvider, keeping it in two readonly fields of those
 * types. GetProducts, AddIfContainsFamily and the FamilyFacadeType getter each follow the same
 * steps: write a Debug entry line with any arguments, time the forwarded call, and write a Debug
 * exit line with the result. If the call throws, they write a Warning and rethrow. The only other
 * state is the logger.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Galmeria.Interceptors;
using Prisarix.Collections.WriteProtected.Constant.List;
using Prisarix.Common.Logging;
namespace Galmeria.ServerUtils.ProgramRepository.Products
{
	[DebuggerStepThrough]
	[InterceptorProxyClass]
	internal sealed class CallLoggerForConcurrentLevelStandardProductDataProvider : IConcurrentSpecificStandardProductDataProvider, IConcurrentProgramProductProvider
	{
		private readonly IConcurrentProgramProductProvider __item0;
		private readonly IConcurrentSpecificStandardProductDataProvider __item1;
		private readonly ILogger _logger;
		/// <summary>
		/// Both arguments are checked for null before anything is stored, so a half-built wrapper
		/// cannot exist.
		/// </summary>
		internal CallLoggerForConcurrentLevelStandardProductDataProvider(object __value, ILogger logger)
		{
			Guard.ThrowIf.Argument.IsNull(__value, "__value");
			Guard.ThrowIf.Argument.IsNull(logger, "logger");
			_logger = logger;
			// If the value implements only one of the two interfaces, the cast throws an
			// InvalidCastException and construction fails.
			__item0=(IConcurrentProgramProductProvider)__value;
			__item1=(IConcurrentSpecificStandardProductDataProvider)__value;
		}
		public ConstantList<Galmeria.ModelsRepository.BasicData.IProgramProductData> GetProducts()
		{
			// The logged name is a fixed string under the target class name, so a renamed method
			// keeps its old name in the logs unless this string is edited too.
			string __methodName="Galmeria.ServerUtils.ProgramRepository.Products.ConcurrentLevelStandardProductDataProvider.GetProducts";
			var __argumentString = new StringBuilder();
			_logger.Debug("{MethodName} is called {Arguments}", __methodName, __argumentString.ToString());
			var __sw = Stopwatch.StartNew();
			try {
			    var __result = __item0.GetProducts();
			    __sw.Stop();
			    // The stopwatch is stopped before this line, so writing the log entry is not
			    // counted in ElapsedTime.
			    _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", __methodName, __result, __sw.ElapsedMilliseconds);
			    return __result;
			}
			catch (Exception exc) {
			    _logger.Warning("{MethodName} throws {@Exception}", __methodName, exc);
			    throw;
			}
		}
		public bool AddIfContainsFamily(Galmeria.ModelsRepository.Products.IReadOnlyProduct product)
		{
			string __methodName="Galmeria.ServerUtils.ProgramRepository.Products.ConcurrentLevelStandardProductDataProvider.AddIfContainsFamily";
			var __argumentString = new StringBuilder();
			__argumentString.Append($"Galmeria.ModelsRepository.Products.IReadOnlyProduct product = {product} ");
			_logger.Debug("{MethodName} is called {Arguments}", __methodName, __argumentString.ToString());
			var __sw = Stopwatch.StartNew();
			try {
			    var __result = __item1.AddIfContainsFamily(product);
			    __sw.Stop();
			    _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", __methodName, __result, __sw.ElapsedMilliseconds);
			    return __result;
			}
			catch (Exception exc) {
			    _logger.Warning("{MethodName} throws {@Exception}", __methodName, exc);
			    throw;
			}
		}
		public Type FamilyFacadeType
		{
			get
			{
			string __methodName="Galmeria.ServerUtils.ProgramRepository.Products.ConcurrentLevelStandardProductDataProvider.get_FamilyFacadeType";
			var __argumentString = new StringBuilder();
			_logger.Debug("{MethodName} is called {Arguments}", __methodName, __argumentString.ToString());
			var __sw = Stopwatch.StartNew();
			try {
			    var __result = __item1.FamilyFacadeType;
			    __sw.Stop();
			    _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", __methodName, __result, __sw.ElapsedMilliseconds);
			    return __result;
			}
			catch (Exception exc) {
			    // No elapsed time is logged here because the stopwatch is left running; the
			    // exception is rethrown without being wrapped.
			    _logger.Warning("{MethodName} throws {@Exception}", __methodName, exc);
			    throw;
			}
		}
		}
	}
}
