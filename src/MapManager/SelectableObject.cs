/*
 * Holds the pose of an editable map object: a free position plus forward and up directions kept at
 * unit length. Backward, Down, Right, Left and World are all derived from those two directions, so
 * callers set Forward and Up and read the rest.
 */
using Microsoft.Xna.Framework;

namespace Natur.MapManager
{
    /// <summary>
    /// An editable, physical map item with a position and an orientation; classes that are IOriented expose the orientation.
    /// </summary>
    public abstract class SelectableObject : MapEntity, IObject
    {
        #region Constructors

        protected SelectableObject( ObjectType newType, Vector3 newPosition, Vector3 newForward, Vector3 newUp )
            : base( newType )
        {
            Position = newPosition;
            Forward = newForward;
            Up = newUp;
        }

        #endregion Constructors

        #region Public Properties

        public Vector3 Position { get; set; }

        public Vector3 Forward
        {
            get { return forward; }
            // A zero vector cannot be normalized, so Normal keeps the previous direction instead.
            // For example, (0,0,-5) becomes (0,0,-1).
            set { forward = Normal( value, forward ); }
        }

        public Vector3 Up
        {
            get { return up; }
            set { up = Normal( value, up ); }
        }

        public Vector3 Backward
        {
            get { return -forward; }
        }

        public Vector3 Down
        {
            get { return -up; }
        }

        public Vector3 Right
        {
            // Forward crossed with Up: the defaults (0,0,-1) and (0,1,0) give (1,0,0). The result
            // is normalized because the two need not be perpendicular.
            get { return Vector3.Normalize( Vector3.Cross( forward, up ) ); }
        }

        public Vector3 Left
        {
            get { return -Right; }
        }

        public Matrix World
        {
            // Places local coordinates, such as a box's bounds, into the world at Position with
            // this orientation.
            get { return Matrix.CreateWorld( Position, forward, up ); }
        }

        #endregion Public Properties

        #region Private Methods

        private static Vector3 Normal( Vector3 newDirection, Vector3 oldDirection )
        {
            return newDirection == Vector3.Zero ? oldDirection : Vector3.Normalize( newDirection );
        }

        #endregion Private Methods

        #region Private Fields

        /// <summary>
        /// These defaults are the fallback for Normal, so a zero direction passed to the
        /// constructor leaves Vector3.Forward or Vector3.Up.
        /// </summary>
        private Vector3 forward = Vector3.Forward;
        private Vector3 up = Vector3.Up;

        #endregion Private Fields
    }
}
