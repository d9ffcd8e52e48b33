// ATTENTION!!! CODE GENERATED AND SHOULD NOT BE CHANGED!!!

using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using Prisarix.Scaffolding;

namespace Galmeria.ParametricModeling
{
/// <summary>
/// Forwards cache calls and disposal to one wrapped object. Each TryGetValue or Add holds a blocker
/// scope for its whole duration, and disposal waits until all open scopes close before disposing
/// the inner object.
/// </summary>
[global::System.Diagnostics.DebuggerStepThrough]
[global::Galmeria.Interceptors.InterceptorProxyClass]
sealed class GuardFromConcurrentDisposeForConcurrentParametricGraphicRecordsCache : global::System.IAsyncDisposable, global::Galmeria.ParametricModeling.IConcurrentParametricGraphicRecordsCache
{
	readonly global::System.IAsyncDisposable __item0;
	readonly global::Galmeria.ParametricModeling.IConcurrentParametricGraphicRecordsCache __item1;
	readonly global::Prisarix.Scaffolding.DisposeBlockerScopeManager _disposeBlockerScopeManager;
	internal GuardFromConcurrentDisposeForConcurrentParametricGraphicRecordsCache(object __value)
	{
		global::Guard.ThrowIf.Argument.IsNull(__value);
		_disposeBlockerScopeManager=new global::Prisarix.Scaffolding.DisposeBlockerScopeManager();
		__item0=(global::System.IAsyncDisposable)__value;
		__item1=(global::Galmeria.ParametricModeling.IConcurrentParametricGraphicRecordsCache)__value;
	}
	public async global::System.Threading.Tasks.ValueTask DisposeAsync()
	{
		// When TryMarkDisposed returns false, the method returns at once, without waiting for
		// scopes and without disposing the inner object a second time.
		if(_disposeBlockerScopeManager.TryMarkDisposed()==false)
		{
			return;
		}
		// Waiting first and disposing second keeps the inner cache alive under any call that began
		// before disposal.
		await _disposeBlockerScopeManager.WaitForAllScopesToCompleteAsync().ConfigureAwait(false);
		await __item0.DisposeAsync().ConfigureAwait(false);
	}
	public bool TryGetValue(global::Galmeria.ParametricModeling.ParametricGraphicKey key, [global::System.Diagnostics.CodeAnalysis.MaybeNullWhen(false)] out global::Galmeria.ParametricModeling.ParametricGraphicValue value)
	{
		// The using declaration releases the scope when the method exits, after the inner call and
		// its out assignment have finished.
		using var disposeBlockerScope = _disposeBlockerScopeManager.BeginDisposeBlockerScopeOrThrow();
		return __item1.TryGetValue(key, out value);
	}
	public void Add(global::Galmeria.ParametricModeling.ParametricGraphicKey key, global::Galmeria.ParametricModeling.ParametricGraphicValue value)
	{
		using var disposeBlockerScope = _disposeBlockerScopeManager.BeginDisposeBlockerScopeOrThrow();
		__item1.Add(key, value);
	}
}

}
