/*
 * Wraps an IConcurrentProgramRepositoriesImportHelper and forwards each of its three calls
 * unchanged, adding logging around each one. On entry it writes a debug entry with the method name
 * and the argument values. On success it writes a debug entry with the return value and the
 * elapsed milliseconds. On an exception it writes a warning with the exception and rethrows it.
 * Its only state is the inner helper and the logger, so apart from logging it behaves exactly like
 * the object it wraps.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Galmeria.Interceptors;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Products;
using Prisarix.Common.Guard;
using Prisarix.Common.Logging;

namespace Galmeria.ServerUtils.ProgramRepository;

[DebuggerStepThrough]
[InterceptorProxyClass]
internal sealed class CallLoggerForConcurrentProgramRepositoriesImportHelper : IConcurrentProgramRepositoriesImportHelper
{
	/// <summary>
	/// The wrapped implementation; every public method forwards to it with the same arguments.
	/// </summary>
	private readonly IConcurrentProgramRepositoriesImportHelper __item0;
	private readonly ILogger _logger;
	
	internal CallLoggerForConcurrentProgramRepositoriesImportHelper(
		IConcurrentProgramRepositoriesImportHelper __value,
		ILogger logger)
	{
		// Both dependencies are required, so a null inner helper or logger fails at construction
		// rather than on the first call.
		ThrowIf.Argument.IsNull(__value);
		ThrowIf.Argument.IsNull(logger);
	
		_logger = logger;
		__item0 = __value;
	}
	
	public bool TryImportProgramFamily(FamilyFacadeId facadeId, ICloningRepositoryAccess cloningAccess)
	{
		// The fixed name refers to the wrapped class, not this proxy, so log entries read as if
		// the implementation logged them.
		var __methodName = "Galmeria.ServerUtils.ProgramRepository.ConcurrentProgramRepositoriesImportHelper.TryImportProgramFamily";

		var __argumentValuesBuilder = new StringBuilder();
		// Each argument is rendered through string interpolation, which uses the value's ToString,
		// and each entry ends with a space.
		__argumentValuesBuilder.Append($"Galmeria.ModelsRepository.DataProvider.FamilyFacadeId facadeId = {facadeId} ");
		__argumentValuesBuilder.Append($"Galmeria.ModelsRepository.Connection.ICloningRepositoryAccess cloningAccess = {cloningAccess} ");
		
		_logger.Debug("{MethodName} is called {Arguments}", __methodName, __argumentValuesBuilder.ToString());
	
		// Timing starts after the entry log is built and written, so argument formatting is not
		// counted in the elapsed time.
		var __stopwatch = Stopwatch.StartNew();
		
		try
		{
			var __returnValue = __item0.TryImportProgramFamily(facadeId, cloningAccess);
			// The stopwatch is stopped before logging, so the reported time covers only the inner
			// call; when the call throws, no elapsed time is reported.
			__stopwatch.Stop();
			_logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", __methodName, __returnValue, __stopwatch.ElapsedMilliseconds);
			return __returnValue;
		}
		catch (Exception __exception)
		{
			_logger.Warning("{MethodName} throws {@Exception}", __methodName, __exception);
			// A bare throw keeps the original stack trace, so callers see the same exception they
			// would get without this wrapper.
			throw;
		}
	}
	
	public bool TryCreateProductFromTemplate(ModelId modelId, ICloningRepositoryAccess cloningAccess)
	{
		var __methodName = "Galmeria.ServerUtils.ProgramRepository.ConcurrentProgramRepositoriesImportHelper.TryCreateProductFromTemplate";

		var __argumentValuesBuilder = new StringBuilder();
		__argumentValuesBuilder.Append($"Galmeria.ModelsRepository.DataProvider.ModelId modelId = {modelId} ");
		__argumentValuesBuilder.Append($"Galmeria.ModelsRepository.Connection.ICloningRepositoryAccess cloningAccess = {cloningAccess} ");
		
		_logger.Debug("{MethodName} is called {Arguments}", __methodName, __argumentValuesBuilder.ToString());
	
		var __stopwatch = Stopwatch.StartNew();
		
		try
		{
			var __returnValue = __item0.TryCreateProductFromTemplate(modelId, cloningAccess);
			__stopwatch.Stop();
			_logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", __methodName, __returnValue, __stopwatch.ElapsedMilliseconds);
			return __returnValue;
		}
		catch (Exception __exception)
		{
			_logger.Warning("{MethodName} throws {@Exception}", __methodName, __exception);
			throw;
		}
	}
	
	public bool TryGetOrImportProgramProduct(ModelId modelId, ICloningRepositoryAccess cloningAccess, [MaybeNullWhen(false)] out IProduct product)
	{
		var __methodName = "Galmeria.ServerUtils.ProgramRepository.ConcurrentProgramRepositoriesImportHelper.TryGetOrImportProgramProduct";

		var __argumentValuesBuilder = new StringBuilder();
		__argumentValuesBuilder.Append($"Galmeria.ModelsRepository.DataProvider.ModelId modelId = {modelId} ");
		__argumentValuesBuilder.Append($"Galmeria.ModelsRepository.Connection.ICloningRepositoryAccess cloningAccess = {cloningAccess} ");
		
		_logger.Debug("{MethodName} is called {Arguments}", __methodName, __argumentValuesBuilder.ToString());
	
		var __stopwatch = Stopwatch.StartNew();
		
		try
		{
			// The out product passes straight through from the inner call; only the boolean result
			// is logged, not the product.
			var __returnValue = __item0.TryGetOrImportProgramProduct(modelId, cloningAccess, out product);
			__stopwatch.Stop();
			_logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", __methodName, __returnValue, __stopwatch.ElapsedMilliseconds);
			return __returnValue;
		}
		catch (Exception __exception)
		{
			_logger.Warning("{MethodName} throws {@Exception}", __methodName, __exception);
			throw;
		}
	}
}
