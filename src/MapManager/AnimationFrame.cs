/*
 * Holds one animation keyframe: a time position plus a list of object states, each a position with
 * forward and up vectors. Both Clone methods rebuild every state into a fresh array and wrap it in
 * a new frame. Changing the copy's list therefore leaves the original's list alone. The second
 * overload also lets the copy sit at a different time.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Natur.MapManager
{
    public class AnimationFrame : MapEntity
    {
        #region Constructors

        public AnimationFrame( float newTimePosition )
            : base( ObjectType.Frame )
        {
            TimePosition = newTimePosition;
            // The list starts empty, with room reserved for a single state.
            States = new List<ObjectState>( 1 );
        }

        public AnimationFrame( float newTimePosition, ObjectState[] newStates )
            : base( ObjectType.Frame )
        {
            TimePosition = newTimePosition;
            // The list copies the array's elements, so later changes to the array do not reach the
            // frame.
            States = new List<ObjectState>( newStates );
        }

        #endregion Constructors

        #region Public Methods

        public AnimationFrame Clone()
        {
            ObjectState[] copyStates = new ObjectState[States.Count];
            for( int index = 0; index < copyStates.Length; index++ )
            {
                // Each state is rebuilt from its three vectors, so the copy holds its own entries.
                copyStates[index] = new ObjectState( States[index].Position, States[index].Forward, States[index].Up );
            }
            return new AnimationFrame( TimePosition, copyStates );
        }

        /// <summary>
        /// This works like Clone(), but the copy takes newTimePosition instead of this frame's
        /// time.
        /// </summary>
        public AnimationFrame Clone( float newTimePosition )
        {
            ObjectState[] copyStates = new ObjectState[States.Count];
            for( int index = 0; index < copyStates.Length; index++ )
            {
                copyStates[index] = new ObjectState( States[index].Position, States[index].Forward, States[index].Up );
            }
            return new AnimationFrame( newTimePosition, copyStates );
        }

        #endregion Public Methods

        #region Public Fields

        public float TimePosition;
        public List<ObjectState> States;
        #endregion Public Fields
    }
}
