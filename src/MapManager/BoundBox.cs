/*
 * Describes a box by its half sizes on each own axis; each read of CollisionBound builds a new
 * BoundingBox from -Max to Max, so it is centred on the origin and carries neither Position nor
 * orientation.
 */
using Microsoft.Xna.Framework;

namespace Natur.MapManager
{
    /// <summary>
    /// A box bound; its collision volume is the box in its own space.
    /// </summary>
    public class BoundBox : Bound, IOriented, IDimensioned
    {
        #region Constructors

        public BoundBox( Vector3 newPosition, Vector3 newForward, Vector3 newUp, float newW, float newH, float newD )
            : base( newPosition, newForward, newUp )
        {
            WRadius = newW;
            HRadius = newH;
            DRadius = newD;
        }

        #endregion Constructors

        #region Public Properties

        public override BoundType BoundType { get { return BoundType.Box; } }
        public override object CollisionBound { get { return new BoundingBox( -Max, Max ); } }
        public float WRadius { get; set; }
        public float HRadius { get; set; }
        public float DRadius { get; set; }
        /// <summary>
        /// Mean of the three half sizes, 2 for 1, 2 and 3.
        /// </summary>
        public float Average { get { return ( WRadius + HRadius + DRadius ) / 3; } }
        public Vector3 Max { get { return new Vector3( WRadius, HRadius, DRadius ); } }

        #endregion Public Properties
    }
}
