/*
 * A spherical location with the default axes, whose area follows its position.
 */
using Microsoft.Xna.Framework;

namespace Natur.MapManager
{
    /// <summary>
    /// A sphere location.
    /// </summary>
    public class LocationSphere : Location, IRadial
    {
        #region Constructors

        public LocationSphere( Vector3 newPosition, float newRadius )
            : base( newPosition, Vector3.Forward, Vector3.Up )
        {
            Radius = newRadius;
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Unlike the box, this uses Position, so moving the location moves the sphere.
        /// </summary>
        public override object Bounds { get { return new BoundingSphere( Position, Radius ); } }
        public float Radius { get; set; }
        /// <summary>
        /// Radius 3 gives (3,3,3).
        /// </summary>
        public Vector3 Max { get { return new Vector3( Radius ); } }

        #endregion Public Properties
    }
}
