namespace Natur.MapManager
{
    /// <summary>
    /// The type of boundry for collision.
    /// </summary>
    public enum BoundType
    {
        /// <summary>
        /// Static structures are saved with Null; only interactive structures carry a Box or Sphere
        /// shape.
        /// </summary>
        Null,
        Box,
        Plane,
        Sphere
    }

    /// <summary>
    /// Activation types for triggers.
    /// </summary>
    public enum ActionType
    {
        Activate,
        Animation,
        Deactivate,
        Reset,
        Spawn,
        Trigger,
        Vertexed
    }

    /// <summary>
    /// The transformation direction of an animation.
    /// </summary>
    public enum PlayMode
    {
        /// <summary>
        /// Saved as an int in AnimationData, so reordering these members changes what saved data
        /// means.
        /// </summary>
        Forward,
        Backward
    }
    
    /// <summary>
    /// Various types of Sectors.
    /// </summary>
    public enum SectorFlag
    {
        ModifiedVertices
    }

    /// <summary>
    /// How a FlagList has changed.
    /// </summary>
    public enum FlagArg
    {
        Add,
        Clear,
        Remove
    }

    /// <summary>
    /// The type of map item.
    /// </summary>
    public enum ObjectType
    {
        /// <summary>
        /// Empty marks the temporary box from Map.GetDimensionedStructure.
        /// </summary>
        Empty,
        Animation,
        Bound,
        Frame,
        Light,
        Location,
        Pinned,
        Relay,
        Spawn,
        Structure,
        Trigger
    }

    /// <summary>
    /// The type of layer.
    /// </summary>
    public enum LayerType
    {
        /// <summary>
        /// SelectObject also picks relays and spawns on the Location layer.
        /// </summary>
        Bound,
        Construction,
        Light,
        Location
    }

    /// <summary>
    /// Types of update to an object.
    /// </summary>
    public enum UpdateType
    {
        Null,
        Increase,
        Decrease,
        Clear
    }
}
