/*
 * Two rounding choices: normal rounding, or rounding named FiveSen.
 */
namespace ObsaLin.Applications
{
    public enum RoundingType
    {
        Normal,
        FiveSen
    }
}
