using System;
using System.Collections.Generic;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Events;

namespace Grassland.Infrastructure.Event
{
    /// <summary>An item of T was saved or changed; lists of T refresh.</summary>
    public class RefreshEvent<T> : CompositePresentationEvent<T>
    {
    }

    /// <summary>An item of T was picked (confirmed) in a list opened for selection.</summary>
    public class ItemConfirmEvent<T> : CompositePresentationEvent<T>
    {
    }

    /// <summary>Several items of T were picked in a list opened for selection.</summary>
    public class ItemsConfirmEvent<T> : CompositePresentationEvent<IEnumerable<T>>
    {
    }

    /// <summary>A selection of T was cancelled.</summary>
    public class ItemCancelEvent<T> : CompositePresentationEvent<T>
    {
    }

    /// <summary>An item of T was deleted.</summary>
    public class ItemDeletedEvent<T> : CompositePresentationEvent<T>
    {
    }

    /// <summary>The seed (workflow data) of an item of T changed.</summary>
    public class SeedUpdate<T> : CompositePresentationEvent<T>
    {
    }

    /// <summary>The logged-on user changed (log on, log off, switch).</summary>
    public class UserChangeEvent : CompositePresentationEvent<string>
    {
    }

    /// <summary>The data/action panes were arranged; payload unused.</summary>
    public class PaneViewUpdate : CompositePresentationEvent<object>
    {
    }

    /// <summary>The side menu must be rebuilt.</summary>
    public class RefreshMenuEvent : CompositePresentationEvent<object>
    {
    }

    /// <summary>Asks the document manager to generate the document the view data names.</summary>
    public class GrasslandDocumentEvent : CompositePresentationEvent<DocumentViewData>
    {
    }

    /// <summary>A generated document, with the request it answers, to be shown.</summary>
    public class ShowTemplatedDocumentEvent : CompositePresentationEvent<Tuple<DocumentGenerationData, DocumentViewData>>
    {
    }

    /// <summary>Shows a view (or the view type, resolved) full screen on the monitor numbered Item2.</summary>
    public class ShowFullScreenEvent : CompositePresentationEvent<Tuple<object, int>>
    {
    }

    /// <summary>Shows a view in a window of its own.</summary>
    public class ShowWindowEvent : CompositePresentationEvent<object>
    {
    }

    /// <summary>Shows (true) or hides the outlook bar.</summary>
    public class OutlookBarShowEvent : CompositePresentationEvent<bool>
    {
    }

    /// <summary>Shows (true) or minimises the ribbon.</summary>
    public class RibbonShowMenuEvent : CompositePresentationEvent<bool>
    {
    }

    /// <summary>Clears the error drawing canvas.</summary>
    public class RestartDrawingEvent : CompositePresentationEvent<bool>
    {
    }

    /// <summary>Takes back the last stroke or text of the error drawing canvas.</summary>
    public class UndoDrawingCanvasEvent : CompositePresentationEvent<string>
    {
    }

    /// <summary>Asks for the online resources of a context ("default" for none).</summary>
    public class ContextualOnlineResourcesRequest : CompositePresentationEvent<string>
    {
    }
}

namespace Grassland.Infrastructure.Navigation
{
    /// <summary>Asks the shell to log the user off.</summary>
    public class LogOffApplicationEvent : CompositePresentationEvent<object>
    {
    }

    /// <summary>Switches the shell between the focused (ribbon minimised) and the normal view.</summary>
    public class ToggleFocusViewEvent : CompositePresentationEvent<object>
    {
    }
}
