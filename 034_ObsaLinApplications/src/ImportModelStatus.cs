/*
 * Defines four import result states with explicit integer values 0 to 3.
 */
namespace ObsaLin.Applications
{
    public enum ImportModelStatus
    {
        Processed=0,
        ParseError=1,
        Error=2,
        Imported=3
    }
}
