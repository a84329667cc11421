// Stand-in for Blend's System.Windows.Interactivity. 017 ProductPhotosV and 026 WorkOrderAsyncV /
// WorkSheetAsyncV import the namespace, and no XAML or code uses a trigger, action or behaviour from
// it; this internal marker only makes the namespace exist.
namespace System.Windows.Interactivity
{
    internal static class NamespaceMarker
    {
    }
}
