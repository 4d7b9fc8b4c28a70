/*
 * Reports the result of a collision test as a hit flag plus arrays of surface vectors, hit
 * distances, elasticities and frictions. The constructor stores each array reference as given,
 * without copying it.
 */
using Microsoft.Xna.Framework;

namespace Natur.MapManager {
    /// <summary>
    /// Information regarding collisions.
    /// </summary>
    public struct CollisionData {

        #region Constructors

        public CollisionData( bool isCollision, Vector3[] newWorldSurfaces, float?[] newHitDistances, float[] newElasticities, float[] newFrictions ) {
            Collision = isCollision;
            WorldSurfaces = newWorldSurfaces;
            HitDistances = newHitDistances;
            Elasticities = newElasticities;
            Frictions = newFrictions;
        }
        #endregion Constructors

        #region Public Fields

        public bool Collision;
        /// <summary>
        /// The entries are nullable, so a surface can be listed without a measured distance.
        /// </summary>
        public float?[] HitDistances;
        public float[] Elasticities;
        public float[] Frictions;
        public Vector3[] WorldSurfaces;

        #endregion Public Fields
    }
}
