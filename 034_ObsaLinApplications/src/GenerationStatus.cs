/*
 * Five stages for generation, from pending through ready to saved.
 */
namespace ObsaLin.Applications
{
    public enum GenerationStatus
    {
        Pending,
        Generating,
        Ready,
        Saving,
        Saved
    }
}
