/*
 * Three selection grid modes: selection, manual input and free text.
 */
namespace ObsaLin.Applications
{
    public enum SelectionGridMode
    {
        Selection,
        ManualInput,
        FreeText
    }
}
