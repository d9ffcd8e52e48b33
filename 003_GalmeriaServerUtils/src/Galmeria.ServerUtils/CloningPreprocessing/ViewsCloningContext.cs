/*
 * Holds the source and destination views of a clone and classifies them once, as unavailable,
 * different or the same.
 */
using System.Diagnostics.CodeAnalysis;
using Galmeria.ModelsRepository.Views;

namespace Galmeria.ServerUtils.CloningPreprocessing;

internal sealed class ViewsCloningContext
{
    public ViewsCloningContext(
        IReadOnlyProductView? sourceView,
        IProductView? destinationView)
    {
        SourceView = sourceView;
        DestinationView = destinationView;
        // This must run after both properties are assigned, because GetViewsStatus reads them.
        ViewsStatus = GetViewsStatus();
    }

    public IReadOnlyProductView? SourceView { get; }

    public IProductView? DestinationView { get; }

    public ViewsCloningContextStatus ViewsStatus { get; }

    /// <summary>
    /// ViewsAreSame is produced only when both views are non-null, so callers may use both views
    /// without null checks after this returns true.
    /// </summary>
    [MemberNotNullWhen(true, nameof(SourceView), nameof(DestinationView))]
    public bool AreViewsSameAndNotNull => ViewsStatus == ViewsCloningContextStatus.ViewsAreSame;

    private ViewsCloningContextStatus GetViewsStatus()
    {
        // A missing view is reported before any comparison, so the Id check never sees null.
        if (SourceView is null
            || DestinationView is null)
        {
            return ViewsCloningContextStatus.ViewsAreNotAvailable;
        }

        if (SourceView.Id != DestinationView.Id)
        {
            return ViewsCloningContextStatus.ViewsAreNotSame;
        }

        return ViewsCloningContextStatus.ViewsAreSame;
    }
}
