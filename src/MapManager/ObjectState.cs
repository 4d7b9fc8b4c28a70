/*
 * A value-type snapshot of where an animated object is and how it faces, as a position with
 * forward and up vectors. Assigning or storing it copies all three vectors rather than sharing
 * them.
 */
using Microsoft.Xna.Framework;

namespace Natur.MapManager
{
    /// <summary>
    /// The state of an object hosting an animation.
    /// </summary>
    public struct ObjectState
    {
        #region Constructors

        public ObjectState( Vector3 newPos, Vector3 newForward, Vector3 newUp )
        {
            Position = newPos;
            Forward = newForward;
            Up = newUp;
        }

        #endregion Constructors

        #region Public Fields

        public Vector3 Position;
        public Vector3 Forward;
        public Vector3 Up;

        #endregion Public Fields
    }
}
