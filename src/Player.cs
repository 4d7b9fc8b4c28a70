using System;
using Microsoft.Xna.Framework;
using Natur.MapManager;

namespace Natur
{
    /// <summary>
    /// The one who looks at the map: the editor's free camera (Float, Fly) and, in simulation, a body under
    /// gravity (Walk, Run, Slide) that the map's bounds stop, slide and bounce. Input is gathered each frame,
    /// Update makes a tentative move, ChangeUpdate answers the map's collisions and CommitUpdate keeps the move.
    /// </summary>
    public class Player
    {
        #region Constructors

        // newName, newID: who this is (the editor uses neither). newPosition, newForward, newUp: the eye and where it looks.
        // newWalkSpeed: Walk, in units a second. newMovementType: the mode it starts in. newFloatSpeed, newFlySpeed: the
        // editor's Float and Fly, in tenths of a unit a second. newBaseFriction: its own friction, times each surface's.
        // newTurnSpeed, newLookSpeed: turning and looking up or down, in tenths of a radian a second for an amount of 1.
        // newJumpSpeed: the upward speed of a jump, in units a second. newRunSpeed: Run, in units a second.
        public Player( string newName, int newID, Vector3 newPosition, Vector3 newForward, Vector3 newUp, float newWalkSpeed,
            MoveType newMovementType, float newFloatSpeed, float newFlySpeed, float newBaseFriction, float newTurnSpeed,
            float newLookSpeed, float newJumpSpeed, float newRunSpeed )
        {
            // Position goes through its setter so nextPosition and both velocities start matching
            // it; the editor pose is then saved from it.
            Up = newUp;
            Forward = newForward;
            Position = newPosition;
            editorPosition = position;
            editorForward = forward;
            walkSpeed = newWalkSpeed;
            moveType = restoreType = newMovementType;
            floatSpeed = newFloatSpeed;
            flySpeed = newFlySpeed;
            BaseFriction = newBaseFriction;
            turnSpeed = newTurnSpeed;
            lookSpeed = newLookSpeed;
            jumpSpeed = newJumpSpeed;
            runSpeed = newRunSpeed;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Sets the local bounding sphere of one movement type (the index is the MoveType's value).
        /// </summary>
        public void SetBound( int index, BoundingSphere localSphere )
        {
            // The index must be below the number of MoveType values; the sphere counts only after
            // UpdateDimensions.
            aryBounds[index] = localSphere;
        }

        /// <summary>
        /// Gives each movement type its sphere; a type without one of its own gets all the set spheres merged.
        /// </summary>
        public void UpdateDimensions()
        {
            // With spheres set only for Walk and Fly, every other type gets one sphere enclosing
            // both; with none set, every type gets a zero sphere at the origin.
            BoundingSphere? merged = null;
            foreach( BoundingSphere? sphere in aryBounds )
                if( sphere != null )
                    merged = merged == null ? sphere : BoundingSphere.CreateMerged( merged.Value, sphere.Value );
            for( int i = 0; i < aryBounds.Length; i++ )
                aryDimensions[i] = aryBounds[i] ?? merged ?? new BoundingSphere( Vector3.Zero, 0f );
        }

        public void RestoreMovementType()
        {
            MovementType = restoreType;
        }

        // Amounts for this frame: 1 is a held key; Update scales them by the speeds and the time.
        public void Stride( float amount ) { stride += amount; }
        public void Strafe( float amount ) { strafe += amount; }
        public void Fly( float amount ) { fly += amount; }
        public void Turn( float amount ) { turn += amount; }
        public void LookVertical( float amount ) { look += amount; }

        /// <summary>
        /// Leaps up, only from the ground and only as a body.
        /// </summary>
        public void Jump()
        {
            // Replaces the upward speed rather than adding to it: rising at 2 or falling at 3,
            // with jumpSpeed 5 it becomes 5 either way.
            if( onGround && IsBody( moveType ) )
            {
                velocity += up * ( jumpSpeed - Vector3.Dot( velocity, up ) );
                onGround = false;
            }
        }

        /// <summary>
        /// Turns, then makes the tentative move of this frame from the gathered input.
        /// </summary>
        public void Update( float tSeconds )
        {
            // Turn(1) turns left: a positive angle about up swings (0,0,-1) toward -X. With
            // turnSpeed 10, an amount of 1 for 1 s turns 1 radian.
            forward = Vector3.Transform( forward, Quaternion.CreateFromAxisAngle( up, turn * turnSpeed * TENTH * tSeconds ) );
            // Pitch is the angle above the horizon; the clamp keeps the Asin input within [-1, 1]
            // when rounding pushes the dot past it.
            float pitch = (float)Math.Asin( MathHelper.Clamp( Vector3.Dot( forward, up ), -1f, 1f ) );
            // The limit of 1.48 rad, about 85°, keeps forward off up and down, so forward × up in
            // Right() stays non-zero after looking.
            float newPitch = MathHelper.Clamp( pitch + look * lookSpeed * TENTH * tSeconds, -MAX_PITCH, MAX_PITCH );
            forward = Vector3.Normalize( Vector3.Transform( forward, Quaternion.CreateFromAxisAngle( Right(), newPitch - pitch ) ) );

            Vector3 flat = FlatForward();
            // Several calls may add up in a frame; turn and look are not clamped, so a large mouse
            // move turns faster than a key.
            stride = MathHelper.Clamp( stride, -1f, 1f );
            strafe = MathHelper.Clamp( strafe, -1f, 1f );
            fly = MathHelper.Clamp( fly, -1f, 1f );

            if( IsBody( moveType ) )
            {
                // Feet on the ground walk or run; sliding and the air keep the speed they have
                if( onGround && moveType != MoveType.Slide )
                {
                    // Strafe 1 goes along -(flat × up), to the left; Limit keeps diagonals at unit
                    // length: stride 1 and strafe 1 give 1.41, cut to 1.
                    Vector3 walk = Limit( flat * stride - Vector3.Cross( flat, up ) * strafe );
                    // Swaps the horizontal velocity for the walk velocity and keeps the vertical
                    // part, so with no key held the body stops at once.
                    velocity += walk * ( moveType == MoveType.Run ? runSpeed : walkSpeed ) - ( velocity - up * Vector3.Dot( velocity, up ) );
                }
                // Gravity acts on the ground too; one 1/60 s frame adds about 0.16 downward, below
                // REST_SPEED, so resting on a floor does not bounce.
                nextVelocity = velocity - up * GRAVITY * tSeconds;
            }
            else
            {
                // Float ignores Fly and follows the full forward, so it climbs when looking up;
                // Fly adds up and down.
                Vector3 move = forward * stride - Right() * strafe + ( moveType == MoveType.Float ? Vector3.Zero : up * fly );
                // Speeds are in tenths: floatSpeed 50 moves 5 units a second. Nothing carries
                // over, so releasing the keys stops at once.
                nextVelocity = Limit( move ) * ( moveType == MoveType.Float ? floatSpeed : flySpeed ) * TENTH;
            }

            nextPosition = position + nextVelocity * tSeconds;
            // Both are rebuilt by this frame's ChangeUpdate calls, so they must be cleared here,
            // before the sectors report.
            pushed = Vector3.Zero;
            onGround = false;
            stride = strafe = fly = turn = look = 0f;
        }

        /// <summary>
        /// Answers one sector's collisions: each surface is a bound's outward face in world space, and its hit distance
        /// is how deep the tentative sphere is in that face. Pushes out, bounces with the elasticity and rubs with the friction.
        /// </summary>
        public void ChangeUpdate( CollisionData newCollision )
        {
            for( int i = 0; i < newCollision.WorldSurfaces.Length; i++ )
            {
                // A face with no hit distance is skipped entirely, ground test included.
                if( newCollision.HitDistances[i] == null )
                    continue;

                Vector3 normal = Vector3.Normalize( newCollision.WorldSurfaces[i] );
                // Takes off what earlier faces and sectors already pushed along this normal, so
                // one floor reported twice pushes once: a hit of 0.3 after a push of 0.3 leaves 0.
                float depth = newCollision.HitDistances[i].Value - Vector3.Dot( pushed, normal );
                if( depth > 0f )
                {
                    nextPosition += normal * depth;
                    pushed += normal * depth;
                }

                float into = Vector3.Dot( nextVelocity, normal );
                if( into < 0f )
                {
                    Vector3 along = nextVelocity - normal * into;
                    // Up to REST_SPEED (1) into the face there is no bounce; falling at 4 onto
                    // elasticity 0.5 comes back at 2.
                    float bounce = -into > REST_SPEED ? -into * newCollision.Elasticities[i] : 0f;
                    // Friction scales with the whole change of normal speed: from -4 to 2 is 6, so
                    // friction 0.5 and BaseFriction 1 take 3 off the sliding speed.
                    float rub = newCollision.Frictions[i] * BaseFriction * ( bounce - into );
                    float alongSpeed = along.Length();
                    // The sliding speed drops by rub but never reverses: 2 with rub 3 becomes 0.
                    along *= alongSpeed > rub ? ( alongSpeed - rub ) / alongSpeed : 0f;
                    nextVelocity = along + normal * bounce;
                }

                // 0.7 is the cosine of about 45.6°, so faces tilted less than that from up count
                // as floor, whether they pushed or not.
                if( Vector3.Dot( normal, up ) > FLOOR_SLOPE )
                    onGround = true;
            }
        }

        /// <summary>
        /// Call after every ChangeUpdate of the frame; until then Position gives the old place
        /// while Velocity already gives the new speed.
        /// </summary>
        public void CommitUpdate()
        {
            position = nextPosition;
            velocity = nextVelocity;
        }

        #endregion Public Methods

        #region Public Properties

        /// <summary>
        /// The world sphere of the current movement type, where the tentative move puts it.
        /// </summary>
        public BoundingSphere Bound
        {
            get
            {
                // Indexed by the MoveType value; before UpdateDimensions every entry is a zero
                // sphere at the origin.
                BoundingSphere local = aryDimensions[(int)moveType];
                return new BoundingSphere( Vector3.Transform( local.Center, Matrix.CreateWorld( nextPosition, FlatForward(), up ) ), local.Radius );
            }
        }

        public float BaseFriction { get; private set; }

        public Vector3 Forward
        {
            get { return forward; }
            set
            {
                forward = Vector3.Normalize( value );
                turn = look = 0f;
            }
        }

        public Matrix LookAt
        {
            get { return Matrix.CreateLookAt( position, position + forward, up ); }
        }

        /// <summary>
        /// Entering the simulation starts still; leaving it puts the camera back where the editor left it.
        /// </summary>
        public MoveType MovementType
        {
            get { return moveType; }
            set
            {
                // Slide is never the restore type: entering it remembers the mode it came from, so
                // Run, Slide, RestoreMovementType goes back to Run.
                if( value != MoveType.Slide )
                    restoreType = value;
                else if( moveType != MoveType.Slide )
                    restoreType = moveType;

                // Only a switch between editor camera and body saves or restores the editor pose
                // and stops the motion; Walk to Run, or Float to Fly, keeps both.
                if( IsBody( value ) != IsBody( moveType ) )
                {
                    if( IsBody( value ) )
                    {
                        editorPosition = position;
                        editorForward = forward;
                    }
                    else
                    {
                        position = nextPosition = editorPosition;
                        forward = editorForward;
                    }
                    velocity = nextVelocity = Vector3.Zero;
                    onGround = false;
                }
                moveType = value;
            }
        }

        public Vector3 Position
        {
            get { return position; }
            set
            {
                position = nextPosition = value;
                velocity = nextVelocity = Vector3.Zero;
                stride = strafe = fly = 0f;
            }
        }

        public Vector3 Up
        {
            get { return up; }
            set { up = Vector3.Normalize( value ); }
        }

        public Vector3 Velocity
        {
            get { return nextVelocity; }
        }

        #endregion Public Properties

        #region Private Methods

        private Vector3 FlatForward()
        {
            return Vector3.Normalize( forward - up * Vector3.Dot( forward, up ) );
        }

        private Vector3 Right()
        {
            return Vector3.Normalize( Vector3.Cross( forward, up ) );
        }

        private static bool IsBody( MoveType type )
        {
            return type == MoveType.Walk || type == MoveType.Run || type == MoveType.Slide;
        }

        private static Vector3 Limit( Vector3 direction )
        {
            // Only shortens: (1,0,1) becomes length 1; (0.5,0,0) is left as it is.
            return direction.LengthSquared() > 1f ? Vector3.Normalize( direction ) : direction;
        }

        #endregion Private Methods

        #region Private Fields

        private const float TENTH = 0.1f;
        private const float GRAVITY = 9.81f;
        private const float MAX_PITCH = 1.48f;
        private const float REST_SPEED = 1f;
        private const float FLOOR_SLOPE = 0.7f;

        /// <summary>
        /// One slot per MoveType, indexed by (int)moveType, so the values must run from 0 without
        /// gaps.
        /// </summary>
        private BoundingSphere?[] aryBounds = new BoundingSphere?[Enum.GetValues( typeof( MoveType ) ).Length];
        private BoundingSphere[] aryDimensions = new BoundingSphere[Enum.GetValues( typeof( MoveType ) ).Length];
        private MoveType moveType;
        private MoveType restoreType;
        private Vector3 position;
        private Vector3 nextPosition;
        private Vector3 velocity;
        private Vector3 nextVelocity;
        private Vector3 pushed;
        private Vector3 forward;
        private Vector3 up;
        private Vector3 editorPosition;
        private Vector3 editorForward;
        private bool onGround;
        private float stride, strafe, fly, turn, look;
        private float walkSpeed, runSpeed, floatSpeed, flySpeed, turnSpeed, lookSpeed, jumpSpeed;

        #endregion Private Fields
    }
}
