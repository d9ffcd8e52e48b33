/*
 * Decorates a repository loader so that LoadData and RepositoryName pass straight through to it.
 * Each call is logged as a Debug entry line, then as a Debug exit line with the result and elapsed
 * milliseconds, or as a Warning with the exception before it is rethrown. The constructor takes
 * the loader already typed, so no cast is needed and one field holds the target.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Galmeria.Interceptors;
using Galmeria.ServerUtils.ProgramRepository.Families;
using Prisarix.Common.Logging;
namespace Galmeria.ServerUtils.ProgramRepository.Products
{
	[DebuggerStepThrough]
	[InterceptorProxyClass]
	internal sealed class CallLoggerForConcurrentDwgViewTemplatesProductLoader : IConcurrentRepositoryLoader
	{
		private readonly IConcurrentRepositoryLoader __item0;
		private readonly ILogger _logger;
		internal CallLoggerForConcurrentDwgViewTemplatesProductLoader(IConcurrentRepositoryLoader __value, ILogger logger)
		{
			Guard.ThrowIf.Argument.IsNull(__value, "__value");
			Guard.ThrowIf.Argument.IsNull(logger, "logger");
			_logger = logger;
			__item0=__value;
		}
		public LoadedData LoadData(string repositoryPath)
		{
			string __methodName="Galmeria.ServerUtils.ProgramRepository.Products.ConcurrentDwgViewTemplatesProductLoader.LoadData";
			var __argumentString = new StringBuilder();
			// The path is interpolated as it is; a null path prints as nothing after the equals
			// sign, and the loader still receives it unchanged.
			__argumentString.Append($"string repositoryPath = {repositoryPath} ");
			_logger.Debug("{MethodName} is called {Arguments}", __methodName, __argumentString.ToString());
			var __sw = Stopwatch.StartNew();
			try {
			    var __result = __item0.LoadData(repositoryPath);
			    __sw.Stop();
			    _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", __methodName, __result, __sw.ElapsedMilliseconds);
			    return __result;
			}
			catch (Exception exc) {
			    // The exception is logged and then rethrown with throw;, so the caller sees the
			    // same failure and stack trace.
			    _logger.Warning("{MethodName} throws {@Exception}", __methodName, exc);
			    throw;
			}
		}
		public string RepositoryName
		{
			get
			{
			// The property read is logged and timed like a method call, under its
			// get_RepositoryName accessor name.
			string __methodName="Galmeria.ServerUtils.ProgramRepository.Products.ConcurrentDwgViewTemplatesProductLoader.get_RepositoryName";
			var __argumentString = new StringBuilder();
			_logger.Debug("{MethodName} is called {Arguments}", __methodName, __argumentString.ToString());
			var __sw = Stopwatch.StartNew();
			try {
			    var __result = __item0.RepositoryName;
			    __sw.Stop();
			    _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", __methodName, __result, __sw.ElapsedMilliseconds);
			    return __result;
			}
			catch (Exception exc) {
			    _logger.Warning("{MethodName} throws {@Exception}", __methodName, exc);
			    throw;
			}
		}
		}
	}
}
