/*
 * Notified per document when a view's properties update or when the set of view ids changes.
 */
namespace Galmeria.CadPlatform.Reactors.ViewReactors;

public interface IViewReactor
{
    void ViewUpdated(CadDocumentCookie documentCookie, ViewProps viewProps);

    void ViewsSetChanged(CadDocumentCookie documentCookie, IReadOnlySet<nuint> actualViewIds);
}
