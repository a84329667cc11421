// Stand-in for Aviad.WPF.Controls: 034's InvoiceLineVM imports the Aviad.WPF.Extensions namespace but
// uses nothing from it; this internal marker only makes the namespace exist.
namespace Aviad.WPF.Extensions
{
    internal static class NamespaceMarker
    {
    }
}
