namespace Natur
{
    /// <summary>
    /// The behaviour mode of a character.
    /// </summary>
    public enum AIMode
    {
        Human,
        Searching
    }

    /// <summary>
    /// The type of collectable item.
    /// </summary>
    public enum ItemType
    {
        /// <summary>
        /// Values are implicit and numbered from zero in declaration order, so inserting a member
        /// shifts every later value.
        /// </summary>
        Circuit,
        Munitions,
        PowerCore,
        Remote,
        ScrapMetal,
        Wires
    }

    /// <summary>
    /// The way a character moves.
    /// </summary>
    public enum MoveType
    {
        Float,
        Fly,
        Run,
        Slide,
        Swim,
        Walk
    }
}
