/*
 * Base for structures drawn from a range of shared vertex and index data and a rectangle of a
 * texture palette. It stores those two ranges and the texture rectangle beside the dimensioned
 * pose it passes up.
 */
using Microsoft.Xna.Framework;

namespace Natur.MapManager
{
    /// <summary>
    /// A structure whose vertices and indices lie in its sector's buffers, textured by a tile of the palette.
    /// </summary>
    public abstract class PalettedStructure : DimensionedStructure, IVertexed, IPaletted
    {
        #region Constructors

        /// <summary>
        /// Every subclass is tagged ObjectType.Structure. The pose and the three sizes go to the
        /// base unchanged.
        /// </summary>
        protected PalettedStructure( Vector3 newPosition, Vector3 newForward, Vector3 newUp, float newW, float newH, float newD,
            int newStartVertex, int newVertexCount, int newStartIndex, int newIndexCount, Vector2 newTexStart, Vector2 newTexDimension )
            : base( ObjectType.Structure, newPosition, newForward, newUp, newW, newH, newD )
        {
            StartVertex = newStartVertex;
            VertexCount = newVertexCount;
            StartIndex = newStartIndex;
            IndexCount = newIndexCount;
            TexStart = newTexStart;
            TexDimension = newTexDimension;
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Each start is paired with a count, giving an offset and a length.
        /// </summary>
        public int StartVertex { get; set; }
        public int VertexCount { get; set; }
        public int StartIndex { get; set; }
        public int IndexCount { get; set; }
        /// <summary>
        /// The tile's corner and size, stored as given.
        /// </summary>
        public Vector2 TexStart { get; set; }
        public Vector2 TexDimension { get; set; }

        #endregion Public Properties
    }
}
