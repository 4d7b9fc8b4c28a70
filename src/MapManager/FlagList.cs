using System.Collections.Generic;

namespace Natur.MapManager
{
    /// <summary>
    /// An overridden generic list containing an event for calling by changes to the list.
    /// </summary>
    /// <typeparam name="T">The type of object expected in the list.</typeparam>
    public class FlagList<T> : List<T>
    {
        #region Constructors

        public FlagList()
            : base()
        {
        }

        public FlagList( int capacity )
            : base( capacity )
        {
        }

        /// <summary>
        /// Copying the list's contents raises no event, and subscribers of the source list are not
        /// carried over.
        /// </summary>
        public FlagList( FlagList<T> newList )
            : base( newList )
        {
        }

        public FlagList( T[] newArray )
            : base( newArray )
        {
        }

        #endregion Constructors

        #region Public Events

        /// <summary>
        /// Event to subscribe objects to for updates.
        /// </summary>
        public event ThrowFlag FlagEvent;

        #endregion Public Events

        #region Protected Methods

        /// <summary>
        /// Throws the event to subscribers.
        /// </summary>
        protected virtual void OnFlag( FlagArg eventArgs )
        {
            // Without this check, raising with no subscribers would throw NullReferenceException.
            if( FlagEvent != null )
            {
                FlagEvent( this, eventArgs );
            }
        }

        #endregion Protected Methods

        #region Public Methods

        /// <summary>
        /// Adds an item to the end of the list and calls the FlagEvent.
        /// </summary>
        public new void Add( T entity )
        {
            base.Add( entity );
            // The flag is raised after the change, so handlers see the updated contents.
            this.OnFlag( FlagArg.Add );
        }

        /// <summary>
        /// Clears the list and calls the FlagEvent.
        /// </summary>
        public new void Clear()
        {
            base.Clear();
            this.OnFlag( FlagArg.Clear );
        }

        /// <summary>
        /// Removes the first instance of the item searched for in the list and calls the FlagEvent.
        /// </summary>
        public new void Remove( T entity )
        {
            // The flag is raised even when the item was not found and nothing was removed.
            base.Remove( entity );
            this.OnFlag( FlagArg.Remove );
        }

        /// <summary>
        /// Removes the item at the indicated index and calls the FlagEvent.
        /// </summary>
        public new void RemoveAt( int index )
        {
            // An invalid index throws before the flag is raised.
            base.RemoveAt( index );
            this.OnFlag( FlagArg.Remove );
        }

        #endregion Public Methods
    }
}
