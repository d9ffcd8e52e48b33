using Galmeria.CadInterop.Jiging;

namespace Galmeria.CadPlatform.Jiging
{
    /// <summary>
    /// Представляет фабрику по созданию набора типов интерактивного ввода данных
    /// </summary>
    public readonly ref struct JigFactory
    {
        private readonly CadInterop.Jiging.JigFactory _jigFactory;
        private readonly IJigWrapper _jigWrapper;

        public JigFactory(CadInterop.Jiging.JigFactory jigFactory, IJigWrapper jigWrapper)
        {
            // Only the wrapper is null-checked. The interop factory is stored as given. Being a
            // ref struct, this cannot be boxed or kept in a class field.
            Guard.ThrowIf.Argument.IsNull(jigWrapper);

            _jigFactory = jigFactory;
            _jigWrapper = jigWrapper;
        }
    }
}
