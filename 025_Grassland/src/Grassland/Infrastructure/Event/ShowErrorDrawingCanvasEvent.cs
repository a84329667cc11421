/*
 * Declares a Prism publish/subscribe event whose payload pairs a Boolean with a DrawingMode.
 */
using Microsoft.Practices.Prism.Events;

using System;


namespace Grassland.Infrastructure.Event
{
    public class ShowErrorDrawingCanvasEvent
        : CompositePresentationEvent<Tuple<Boolean, DrawingMode>>
    {
    }
}
