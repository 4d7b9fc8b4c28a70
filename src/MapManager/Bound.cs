/*
 * Base of the collision volumes: it gives every bound a default elasticity of 0.1 and friction of
 * 0.5, and each subclass reports its own BoundType and a CollisionBound object; a ladder flag and
 * a pin target ride along.
 */
using Microsoft.Xna.Framework;

namespace Natur.MapManager
{
    /// <summary>
    /// A collision volume of the map, with the elasticity and friction of its surface.
    /// </summary>
    public abstract class Bound : SelectableObject, ICollidable, IPinnable
    {
        #region Constructors

        protected Bound( Vector3 newPosition, Vector3 newForward, Vector3 newUp )
            : base( ObjectType.Bound, newPosition, newForward, newUp )
        {
            Elasticity = 0.1f;
            Friction = 0.5f;
        }

        #endregion Constructors

        #region Public Properties

        public abstract BoundType BoundType { get; }
        public abstract object CollisionBound { get; }
        public float Elasticity { get; set; }
        public float Friction { get; set; }
        public bool IsLadder { get; set; }
        public MapEntity Pin { get; set; }
        public bool IsPinned { get; set; }

        #endregion Public Properties
    }
}
