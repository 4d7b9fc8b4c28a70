/*
 * Groups map entities by holding them in a private list that can be added to, removed from or
 * cleared. Pinned hands out a copy, so callers reading it cannot change the group. The group is
 * itself pinnable, through its own Pin and IsPinned.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Natur.MapManager
{
    /// <summary>
    /// A group of pinned items that are edited together; its own pose does not move them, the map moves each one.
    /// </summary>
    public class PinnedStructure : SelectableObject, IOriented, IPin, IPinnable
    {
        #region Constructors

        /// <summary>
        /// Starts at the origin with default axes.
        /// </summary>
        public PinnedStructure()
            : base( ObjectType.Pinned, Vector3.Zero, Vector3.Forward, Vector3.Up )
        {
        }

        #endregion Constructors

        #region Public Methods

        public void AddPinned( MapEntity newPinnable )
        {
            // List.Add does not check for duplicates, so adding an entity twice lists it twice.
            lstPinned.Add( newPinnable );
        }

        public void RemovePinned( MapEntity removePinnable )
        {
            // Removes only the first match, and does nothing if the entity is absent.
            lstPinned.Remove( removePinnable );
        }

        public void ClearPinned()
        {
            lstPinned.Clear();
        }

        #endregion Public Methods

        #region Public Properties

        public MapEntity[] Pinned
        {
            // ToArray builds a new array on each read, a snapshot of the list at that moment.
            get { return lstPinned.ToArray(); }
        }

        public MapEntity Pin { get; set; }
        public bool IsPinned { get; set; }

        #endregion Public Properties

        #region Private Fields

        private List<MapEntity> lstPinned = new List<MapEntity>();

        #endregion Private Fields
    }
}
