/*
 * Prism aggregator event type carrying one string payload; it adds no members.
 */
using Microsoft.Practices.Prism.Events;

namespace FileOrganizer.Applications
{
    public class FileDropEvent : CompositePresentationEvent<string>
    {

    }
}
