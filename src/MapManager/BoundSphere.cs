/*
 * A sphere bound with the default forward and up; each read of CollisionBound builds a new
 * BoundingSphere at the current Position with Radius, so it follows moves without being stored.
 */
using Microsoft.Xna.Framework;

namespace Natur.MapManager
{
    /// <summary>
    /// A sphere bound; its collision volume is the sphere in world space.
    /// </summary>
    public class BoundSphere : Bound, IRadial
    {
        #region Constructors

        public BoundSphere( Vector3 newPosition, float newRadius )
            : base( newPosition, Vector3.Forward, Vector3.Up )
        {
            Radius = newRadius;
        }

        #endregion Constructors

        #region Public Properties

        public override BoundType BoundType { get { return BoundType.Sphere; } }
        public override object CollisionBound { get { return new BoundingSphere( Position, Radius ); } }
        public float Radius { get; set; }
        /// <summary>
        /// Radius on every axis.
        /// </summary>
        public Vector3 Max { get { return new Vector3( Radius ); } }

        #endregion Public Properties
    }
}
