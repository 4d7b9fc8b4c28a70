/*
 * Keeps a list of animated objects and a list of frames sorted by time, where each frame's States
 * list runs parallel to the object list, so adding or removing an object adds or removes one state
 * at the same index in every frame. Update moves PlayPosition by Speed in the PlayMode direction
 * while active, and GetState turns a time into one object's state by blending the frames around
 * it. Objects must implement IObject to be animated; IOriented ones also give their orientation,
 * and IAnimatable ones are flagged while they belong to the animation. The handler passed to the
 * constructor is attached to the frame list's FlagEvent.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Natur.MapManager
{
    /// <summary>
    /// Moves its animated objects through frames sorted by time. Every frame holds one state per animated object, in the same order.
    /// </summary>
    public class Animation : MapEntity, IActivatable, IUpdatable
    {
        #region Constructors

        /// <summary>
        /// Plays forward at speed 1.
        /// </summary>
        public Animation( float newDuration, ThrowFlag newOnChange )
            : this( newDuration, 1f, PlayMode.Forward, newOnChange )
        {
        }

        public Animation( float newDuration, float newSpeed, PlayMode newPlayMode, ThrowFlag newOnChange )
            : base( ObjectType.Animation )
        {
            Duration = newDuration;
            Speed = newSpeed;
            PlayMode = newPlayMode;
            lstFrames.FlagEvent += newOnChange;
            Reset();
        }

        #endregion Constructors

        #region Public Methods

        public void Activate()
        {
            isActive = true;
        }

        public void Deactivate()
        {
            isActive = false;
        }

        /// <summary>
        /// Rewinds to the start of the play direction; it stays active or inactive.
        /// </summary>
        public void Reset()
        {
            // Backward play starts at Duration because Update counts the position down towards 0.
            PlayPosition = PlayMode == PlayMode.Forward ? 0f : Duration;
        }

        /// <summary>
        /// Plays on by Speed; at the end it wraps with Repeat, or else stops there and deactivates.
        /// </summary>
        public ActionType? Update( float tSeconds )
        {
            if( !isActive )
            {
                return null;
            }
            // Example: forward play at Speed 2 over a 0.1 s step adds 0.2 to the position;
            // backward play subtracts it.
            float newPosition = PlayPosition + ( PlayMode == PlayMode.Forward ? 1f : -1f ) * Speed * tSeconds;
            if( newPosition > Duration || newPosition < 0f )
            {
                if( Repeat && Duration > 0f )
                {
                    // Wraps into the range 0 to Duration: with Duration 4, a position of 9 becomes
                    // 1 and -1 becomes 3; a zero Duration never gets here, which keeps the
                    // division valid.
                    newPosition -= Duration * (float)System.Math.Floor( newPosition / Duration );
                }
                else
                {
                    // Without Repeat, or with a zero Duration, play stops exactly at the end it
                    // passed and goes inactive, yet this step still reports an Animation action.
                    newPosition = MathHelper.Clamp( newPosition, 0f, Duration );
                    Deactivate();
                }
            }
            PlayPosition = newPosition;
            return ActionType.Animation;
        }

        /// <summary>
        /// Animates the objects that can be placed and are not yet animated; each frame gets their current state.
        /// </summary>
        public void AddObject( params MapEntity[] newObjects )
        {
            for( int i = 0; i < newObjects.Length; i++ )
            {
                // Entities that are not IObject and objects already animated are skipped without
                // notice.
                if( newObjects[i] is IObject && !lstObjects.Contains( newObjects[i] ) )
                {
                    lstObjects.Add( newObjects[i] );
                    if( newObjects[i] is IAnimatable )
                    {
                        ( (IAnimatable)newObjects[i] ).IsAnimated = true;
                    }
                    for( int j = 0; j < lstFrames.Count; j++ )
                    {
                        // Appends at the same index in every frame, so the new object holds its
                        // present pose in all existing frames.
                        lstFrames[j].States.Add( CurrentState( newObjects[i] ) );
                    }
                }
            }
        }

        public void RemoveObject( params MapEntity[] removeObjects )
        {
            for( int i = 0; i < removeObjects.Length; i++ )
            {
                // The index is taken before removal so that the same position is removed from each
                // frame's States.
                int index = lstObjects.IndexOf( removeObjects[i] );
                if( index != -1 )
                {
                    lstObjects.RemoveAt( index );
                    for( int j = 0; j < lstFrames.Count; j++ )
                    {
                        lstFrames[j].States.RemoveAt( index );
                    }
                    if( removeObjects[i] is IAnimatable )
                    {
                        ( (IAnimatable)removeObjects[i] ).IsAnimated = false;
                    }
                }
            }
        }

        public void ClearObjects()
        {
            // Passes a copy because RemoveObject changes the list while it runs.
            RemoveObject( lstObjects.ToArray() );
        }

        public int GetStateIndex( MapEntity searchObject )
        {
            // This is also the index into each frame's States, or -1 for an object that is not
            // animated.
            return lstObjects.IndexOf( searchObject );
        }

        /// <summary>
        /// Adds a frame at the time that holds the current state of every animated object.
        /// </summary>
        public void AddFrame( float newTimePosition )
        {
            AnimationFrame newFrame = new AnimationFrame( newTimePosition );
            for( int i = 0; i < lstObjects.Count; i++ )
            {
                newFrame.States.Add( CurrentState( lstObjects[i] ) );
            }
            lstFrames.Add( newFrame );
            // Re-sorts after every add; List.Sort is not stable, so frames at equal times keep no
            // fixed order.
            SortFrames();
        }

        /// <summary>
        /// Deletes the frames whose time lies in [begin, end].
        /// </summary>
        public void DeleteRange( float begin, float end )
        {
            // Runs backwards so that RemoveAt does not shift frames not yet checked.
            for( int i = lstFrames.Count - 1; i >= 0; i-- )
            {
                if( lstFrames[i].TimePosition >= begin && lstFrames[i].TimePosition <= end )
                {
                    lstFrames.RemoveAt( i );
                }
            }
        }

        /// <summary>
        /// Writes current states into frames: with autoState, every animated object's into the frame at the play position
        /// (made if missing); otherwise the selected animated objects' into the selected frames.
        /// </summary>
        public void BakeState( bool autoState, MapEntity[] selected )
        {
            List<MapEntity> lstSelected = new List<MapEntity>( selected );
            List<AnimationFrame> lstTargets = new List<AnimationFrame>();
            if( autoState )
            {
                // Needs exact float equality; a frame at a nearby time does not count.
                AnimationFrame found = lstFrames.Find( frame => frame.TimePosition == PlayPosition );
                if( found == null )
                {
                    AddFrame( PlayPosition );
                    // AddFrame does not return the new frame, so it is found again by its time.
                    found = lstFrames.Find( frame => frame.TimePosition == PlayPosition );
                }
                lstTargets.Add( found );
            }
            else
            {
                // selected can hold both frames and objects: the frames choose the targets and the
                // objects choose which states are overwritten.
                lstTargets.AddRange( lstFrames.FindAll( frame => lstSelected.Contains( frame ) ) );
            }
            for( int i = 0; i < lstTargets.Count; i++ )
            {
                for( int j = 0; j < lstObjects.Count; j++ )
                {
                    if( autoState || lstSelected.Contains( lstObjects[j] ) )
                    {
                        lstTargets[i].States[j] = CurrentState( lstObjects[j] );
                    }
                }
            }
        }

        /// <summary>
        /// The object's state at a time, between the frames around it; with no frame, its current state.
        /// </summary>
        public ObjectState GetState( int objectIndex, float time )
        {
            // With no frames, objectIndex must still be valid in the object list.
            if( lstFrames.Count == 0 )
            {
                return CurrentState( lstObjects[objectIndex] );
            }
            // The frames are sorted, so this is the first frame at or after the time.
            int next = lstFrames.FindIndex( frame => frame.TimePosition >= time );
            if( next == -1 )
            {
                // Past the last frame the last state holds; before the first frame (next is 0) the
                // first state holds.
                return lstFrames[lstFrames.Count - 1].States[objectIndex];
            }
            if( next == 0 || lstFrames[next].TimePosition == time )
            {
                return lstFrames[next].States[objectIndex];
            }
            AnimationFrame before = lstFrames[next - 1];
            AnimationFrame after = lstFrames[next];
            // Example: frames at 1 and 3 with time 2.5 give amount 0.75.
            float amount = ( time - before.TimePosition ) / ( after.TimePosition - before.TimePosition );
            ObjectState from = before.States[objectIndex];
            ObjectState to = after.States[objectIndex];
            // Orientation is blended by slerp between the rotations built from Forward and Up, so
            // it stays a proper rotation, while position is blended linearly.
            Matrix turn = Matrix.CreateFromQuaternion( Quaternion.Slerp(
                Quaternion.CreateFromRotationMatrix( Matrix.CreateWorld( Vector3.Zero, from.Forward, from.Up ) ),
                Quaternion.CreateFromRotationMatrix( Matrix.CreateWorld( Vector3.Zero, to.Forward, to.Up ) ), amount ) );
            return new ObjectState( Vector3.Lerp( from.Position, to.Position, amount ), turn.Forward, turn.Up );
        }

        #endregion Public Methods

        #region Public Properties

        public bool IsActive
        {
            get { return isActive; }
        }

        public float PlayPosition { get; set; }
        public float Duration { get; set; }
        public float Speed { get; private set; }
        public PlayMode PlayMode { get; set; }
        public bool Repeat { get; set; }

        public MapEntity[] AnimatedObjects
        {
            get { return lstObjects.ToArray(); }
        }

        public AnimationFrame[] Frames
        {
            // Returns a copy; the setter replaces all frames and re-sorts them, and each new
            // frame's States must match the object count and order.
            get { return lstFrames.ToArray(); }
            set
            {
                lstFrames.Clear();
                lstFrames.AddRange( value );
                SortFrames();
            }
        }

        #endregion Public Properties

        #region Private Methods

        private static ObjectState CurrentState( MapEntity fromObject )
        {
            // Objects that are not IOriented get Vector3.Forward and Vector3.Up.
            ObjectState output = new ObjectState( ( (IObject)fromObject ).Position, Vector3.Forward, Vector3.Up );
            if( fromObject is IOriented )
            {
                output.Forward = ( (IOriented)fromObject ).Forward;
                output.Up = ( (IOriented)fromObject ).Up;
            }
            return output;
        }

        private void SortFrames()
        {
            lstFrames.Sort( ( first, second ) => first.TimePosition.CompareTo( second.TimePosition ) );
        }

        #endregion Private Methods

        #region Private Fields

        private bool isActive;
        private List<MapEntity> lstObjects = new List<MapEntity>();
        private FlagList<AnimationFrame> lstFrames = new FlagList<AnimationFrame>();

        #endregion Private Fields
    }
}
