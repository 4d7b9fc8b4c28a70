/*
 * Stores three half sizes for a structure of any ObjectType: Max packs them into one vector and
 * Average gives their mean, so half sizes 1, 2 and 3 give Max (1, 2, 3) and Average 2.
 */
using Microsoft.Xna.Framework;

namespace Natur.MapManager
{
    /// <summary>
    /// An oriented item measured by its half sizes along its own axes.
    /// </summary>
    public class DimensionedStructure : SelectableObject, IOriented, IDimensioned
    {
        #region Constructors

        public DimensionedStructure( ObjectType newType, Vector3 newPosition, Vector3 newForward, Vector3 newUp, float newW, float newH, float newD )
            : base( newType, newPosition, newForward, newUp )
        {
            WRadius = newW;
            HRadius = newH;
            DRadius = newD;
        }

        #endregion Constructors

        #region Public Properties

        public float WRadius { get; set; }
        public float HRadius { get; set; }
        public float DRadius { get; set; }
        public float Average { get { return ( WRadius + HRadius + DRadius ) / 3; } }
        public Vector3 Max { get { return new Vector3( WRadius, HRadius, DRadius ); } }

        #endregion Public Properties
    }
}
