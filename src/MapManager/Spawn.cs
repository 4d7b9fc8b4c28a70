/*
 * A spawn point with the default axes that stores what to spawn, how many and the delay. It also
 * has a radius for its spherical extent.
 */
using Microsoft.Xna.Framework;

namespace Natur.MapManager
{
    /// <summary>
    /// A place where Count items of SpawnID appear, Delay seconds apart.
    /// </summary>
    public class Spawn : SelectableObject, IRadial
    {
        #region Constructors

        public Spawn( Vector3 newPosition, int newSpawnID, int newCount, float newDelay )
            : base( ObjectType.Spawn, newPosition, Vector3.Forward, Vector3.Up )
        {
            SpawnID = newSpawnID;
            Count = newCount;
            Delay = newDelay;
            // Every spawn starts at radius 2, which callers can change afterward.
            Radius = 2f;
        }

        #endregion Constructors

        #region Public Properties

        public int SpawnID { get; set; }
        public int Count { get; set; }
        public float Delay { get; set; }
        public float Radius { get; set; }
        /// <summary>
        /// Radius 2 gives (2,2,2).
        /// </summary>
        public Vector3 Max { get { return new Vector3( Radius ); } }

        #endregion Public Properties
    }
}
