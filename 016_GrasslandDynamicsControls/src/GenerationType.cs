namespace Grassland.Dynamics.Controls
{
    /// <summary>Whether a generated field edits its property or only shows it.</summary>
    public enum GenerationType
    {
        Edit,
        Display
    }

    /// <summary>Where a generated display puts its value (numbers right, enumerations centred).</summary>
    public enum DynamicDisplayAlignment
    {
        Left,
        Right,
        Center
    }
}
