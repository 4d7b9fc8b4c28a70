using Microsoft.Xna.Framework;

namespace Natur.MapManager
{
    /// <summary>
    /// For items that can be turned on or off.
    /// </summary>
    public interface IActivatable
    {
        bool IsActive
        {
            get;
        }

        void Activate();
        void Deactivate();
        void Reset();
    }

    /// <summary>
    /// For items that can be animated.
    /// </summary>
    public interface IAnimatable
    {
        bool IsAnimated
        {
            get;
            set;
        }
    }

    /// <summary>
    /// For items that can collide with other items in the game world.
    /// </summary>
    public interface ICollidable 
    {
        /// <summary>
        /// Together with CollisionBound, this says what kind of bound the object holds.
        /// CollisionBound is typed as object, so callers must cast it to match.
        /// </summary>
        BoundType BoundType
        {
            get;
        }
        object CollisionBound
        {
            get;
        }
        float Elasticity
        {
            get;
            set;
        }
        float Friction
        {
            get;
            set;
        }
    }

    /// <summary>
    /// For items that have a calculated boundry.
    /// </summary>
    public interface IDimensioned
    {
        /// <summary>
        /// Separate half-extents along width, height and depth.
        /// </summary>
        float WRadius
        {
            get;
            set;
        }
        float HRadius
        {
            get;
            set;
        }
        float DRadius
        {
            get;
            set;
        }
        float Average
        {
            get;
        }
        /// <summary>
        /// IRadial also declares Max. A class implementing both interfaces meets both with one
        /// member unless it implements them explicitly.
        /// </summary>
        Vector3 Max
        {
            get;
        }
    }

    /// <summary>
    /// For items that have a non-zero velocity.
    /// </summary>
    public interface IDynamic : IUpdatable
    {
        /// <summary>
        /// IDynamic extends IUpdatable, so every dynamic item must also supply Update.
        /// </summary>
        Vector3 Velocity
        {
            get;
            set;
        }
        Matrix WorldVelocity
        {
            get;
        }

        void ApplyForce( Vector3 newForce );
        void ClearForces();
        void Shove( Vector3 shiftPosition );
    }

    /// <summary>
    /// For any object with positional information.
    /// </summary>
    public interface IObject
    {
        Vector3 Position
        {
            get;
            set;
        }
    }

    /// <summary>
    /// For objects who's rotation can be determined by the "front" direction.
    /// </summary>
    public interface IOriented
    {
        /// <summary>
        /// Only Forward and Up can be set; the other four directions and World are read-only.
        /// </summary>
        Vector3 Forward
        {
            get;
            set;
        }
        Vector3 Backward
        {
            get;
        }
        Vector3 Up
        {
            get;
            set;
        }
        Vector3 Down
        {
            get;
        }
        Vector3 Left
        {
            get;
        }
        Vector3 Right
        {
            get;
        }
        Matrix World
        {
            get;
        }
    }

    /// <summary>
    /// Objects with texture coordinates.
    /// </summary>
    public interface IPaletted
    {
        Vector2 TexStart
        {
            get;
            set;
        }
        Vector2 TexDimension
        {
            get;
            set;
        }
    }

    /// <summary>
    /// For an array of attached objects.
    /// </summary>
    public interface IPin
    {
        /// <summary>
        /// Pinned is read-only as an array. Changes go through AddPinned, RemovePinned and
        /// ClearPinned.
        /// </summary>
        MapEntity[] Pinned
        {
            get;
        }

        void AddPinned( MapEntity newPinnable );
        void RemovePinned( MapEntity removePinnable );
        void ClearPinned();
    }

    /// <summary>
    /// To allow attachment to other map items.
    /// </summary>
    public interface IPinnable
    {
        MapEntity Pin
        {
            get;
            set;
        }
        bool IsPinned
        {
            get;
            set;
        }
    }

    /// <summary>
    /// For items that have a calculated radius.
    /// </summary>
    public interface IRadial
    {
        float Radius
        {
            get;
            set;
        }
        Vector3 Max
        {
            get;
        }
    }

    /// <summary>
    /// Things that need an update method.
    /// </summary>
    public interface IUpdatable
    {
        /// <summary>
        /// Returns null when the update produces no action. ProximityTrigger, for example, returns
        /// null unless it fires.
        /// </summary>
        ActionType? Update( float tSeconds );
    }

    /// <summary>
    /// Things that contain indexable index and vertex arrays.
    /// </summary>
    public interface IVertexed
    {
        /// <summary>
        /// These give the start and length of this item's range within vertex and index arrays.
        /// </summary>
        int StartVertex
        {
            get;
            set;
        }
        int VertexCount
        {
            get;
            set;
        }
        int StartIndex
        {
            get;
            set;
        }
        int IndexCount
        {
            get;
            set;
        }
    }

    /// <summary>
    /// The delegate used for detecting changes to a list.
    /// </summary>
    /// <param name="sender">The list that has changed.</param>
    /// <param name="eventArgs">How the list has changed.</param>
    public delegate void ThrowFlag( object sender, FlagArg eventArgs );
}
