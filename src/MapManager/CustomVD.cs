/*
 * Describes one vertex for custom vertex buffers as a position, a normal, a texture coordinate and
 * a light colour. The static constructor builds one shared VertexDeclaration. The explicit
 * IVertexType property hands that same declaration to the graphics API, so buffers of this struct
 * can describe their own layout.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Natur.MapManager
{
    /// <summary>
    /// The modified VertexDeclaration for custom vertex buffers.
    /// </summary>
    public struct CustomVD : IVertexType
    {
        #region Constructors

        public CustomVD( Vector3 newPosition, Vector3 newNormal, Vector2 newTexCoord,
            Color newLightColor )
        {
            vPosition = newPosition;
            vNormal = newNormal;
            texCoord = newTexCoord;
            lightColor = newLightColor;
        }

        #endregion Constructors

        #region Public Properties

        public Vector3 Position
        {
            get { return vPosition; }
            set { vPosition = value; }
        }

        public Vector3 Normal
        {
            get { return vNormal; }
            set { vNormal = value; }
        }

        public Vector2 TexCoord
        {
            get { return texCoord; }
            set { texCoord = value; }
        }

        public Color LightColor
        {
            get { return lightColor; }
            set { lightColor = value; }
        }

        #endregion Public Properties

        #region Interface VertexDeclearation

        /// <summary>
        /// This is implemented explicitly, so the member is reached through IVertexType, and every
        /// instance returns the single static declaration.
        /// </summary>
        VertexDeclaration IVertexType.VertexDeclaration
        {
            get { return VertexDeclaration; }
        }

        #endregion Interface VertexDeclearation

        #region Public Fields

        /// <summary>
        /// This is assigned once in the static constructor and shared by all vertices.
        /// </summary>
        public readonly static VertexDeclaration VertexDeclaration;

        #endregion Public Fields

        #region Private Fields

        /// <summary>
        /// The order of these fields must match the element offsets in the static constructor, or
        /// vertex data will be read at the wrong byte positions.
        /// </summary>
        private Vector3 vPosition;
        private Vector3 vNormal;
        private Vector2 texCoord;
        private Color lightColor;

        #endregion Private Fields

        #region Static Constructor

        static CustomVD()
        {
            // Offsets count 4-byte floats. Position takes 3 floats at byte 0, the normal starts at
            // byte 12, and the texture coordinate starts at byte 24. The 4-byte colour starts at
            // byte 32, which makes a 36-byte vertex.
            VertexElement[] declaration = new VertexElement[]
            {
                new VertexElement( 0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0 ),
                new VertexElement( 3 * 4, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0 ),
                new VertexElement( 6 * 4, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0 ),
                new VertexElement( 8 * 4, VertexElementFormat.Color, VertexElementUsage.Color, 0 )
            };
            VertexDeclaration = new VertexDeclaration( declaration );
        }

        #endregion Static Constructor
    }
}
