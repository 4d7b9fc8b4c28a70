/*
 * A concrete paletted structure that passes every constructor argument straight to
 * PalettedStructure. It adds an animation flag, a pinned flag and the entity it is pinned to.
 */
using Microsoft.Xna.Framework;

namespace Natur.MapManager
{
    /// <summary>
    /// A structure that only moves when it is edited or animated.
    /// </summary>
    public class StaticStructure : PalettedStructure, IAnimatable, IPinnable
    {
        #region Constructors

        public StaticStructure( Vector3 newPosition, Vector3 newForward, Vector3 newUp, float newW, float newH, float newD,
            int newStartVertex, int newVertexCount, int newStartIndex, int newIndexCount, Vector2 newTexStart, Vector2 newTexDimension )
            : base( newPosition, newForward, newUp, newW, newH, newD, newStartVertex, newVertexCount, newStartIndex, newIndexCount, newTexStart, newTexDimension )
        {
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Starts false, as IsPinned does, and Pin starts null.
        /// </summary>
        public bool IsAnimated { get; set; }
        /// <summary>
        /// The entity this structure is pinned to, stored as given; IsPinned is a separate flag.
        /// </summary>
        public MapEntity Pin { get; set; }
        public bool IsPinned { get; set; }

        #endregion Public Properties
    }
}
