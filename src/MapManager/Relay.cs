using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Natur.MapManager
{
    /// <summary>
    /// A waypoint of the map, linked both ways to other relays.
    /// </summary>
    public class Relay : SelectableObject, IRadial
    {
        #region Constructors

        public Relay( Vector3 newPosition )
            : base( ObjectType.Relay, newPosition, Vector3.Forward, Vector3.Up )
        {
            Radius = 1f;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Links this relay and another both ways, never to itself and never twice.
        /// </summary>
        public void LinkRelay( Relay newRelay )
        {
            // The Contains check ends the mutual call: A adds B and calls B.LinkRelay(A), B adds A
            // and calls back, and A, already holding B, stops.
            if( newRelay != this && !lstRelays.Contains( newRelay ) )
            {
                lstRelays.Add( newRelay );
                newRelay.LinkRelay( this );
            }
        }

        #endregion Public Methods

        #region Public Properties

        public Relay[] Relays
        {
            // A copy: changing the returned array never changes the links.
            get { return lstRelays.ToArray(); }
        }

        public float Radius { get; set; }
        public Vector3 Max { get { return new Vector3( Radius ); } }

        #endregion Public Properties

        #region Private Fields

        private List<Relay> lstRelays = new List<Relay>();

        #endregion Private Fields
    }
}
