using Microsoft.Xna.Framework;

namespace Natur.MapManager
{
    /// <summary>
    /// A logical area of the map that knows whether the player is inside it.
    /// </summary>
    public abstract class Location : SelectableObject
    {
        #region Constructors

        protected Location( Vector3 newPosition, Vector3 newForward, Vector3 newUp )
            : base( ObjectType.Location, newPosition, newForward, newUp )
        {
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// The area: a box in the location's own space, or a sphere in world space.
        /// </summary>
        public abstract object Bounds { get; }

        /// <summary>
        /// Each write moves the old value into wasInside, so set it exactly once per check; a
        /// second write in one check loses the change.
        /// </summary>
        public bool IsInside
        {
            get { return isInside; }
            set
            {
                wasInside = isInside;
                isInside = value;
            }
        }

        /// <summary>
        /// True only when the last check found the player inside after being outside.
        /// </summary>
        public bool ToggleIn
        {
            // Outside then inside gives true; the next inside check gives false.
            get { return isInside && !wasInside; }
        }

        #endregion Public Properties

        #region Private Fields

        private bool isInside = false;
        private bool wasInside = false;

        #endregion Private Fields
    }
}
