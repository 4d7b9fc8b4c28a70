namespace Natur.MapManager
{
    /// <summary>
    /// Any item of a map, identified by an ID that is unique among the map's entities.
    /// </summary>
    public class MapEntity
    {
        #region Constructors

        public MapEntity()
            : this( ObjectType.Empty )
        {
        }

        public MapEntity( ObjectType newType )
        {
            Type = newType;
            // IDs come from one counter shared by every entity, so the first entity made gets 0,
            // the next 1, and so on.
            ID = nextID++;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Replaces the ID with a loaded one; IDs made later stay above it.
        /// </summary>
        public void OverrideID( int newID )
        {
            ID = newID;
            // The counter only moves up. Loading ID 7 while it stands at 3 makes the next new
            // entity 8.
            if( newID >= nextID )
            {
                nextID = newID + 1;
            }
        }

        #endregion Public Methods

        #region Public Properties

        public ObjectType Type { get; private set; }

        public int ID { get; private set; }

        #endregion Public Properties

        #region Private Fields

        private static int nextID = 0;

        #endregion Private Fields
    }
}
