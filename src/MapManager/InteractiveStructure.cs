using Microsoft.Xna.Framework;

namespace Natur.MapManager
{
    /// <summary>
    /// A structure that moves under its sector's gravity while active, and returns to its baked pose on Reset.
    /// </summary>
    public class InteractiveStructure : PalettedStructure, IActivatable, IDynamic, ICollidable
    {
        #region Constructors

        public InteractiveStructure( Vector3 newPosition, Vector3 newForward, Vector3 newUp, float newW, float newH, float newD,
            int newStartVertex, int newVertexCount, int newStartIndex, int newIndexCount, Vector2 newTexStart, Vector2 newTexDimension,
            BoundType newBoundType )
            : base( newPosition, newForward, newUp, newW, newH, newD, newStartVertex, newVertexCount, newStartIndex, newIndexCount, newTexStart, newTexDimension )
        {
            // BakeState records the construction pose, so Reset returns here until BakeState is
            // called again. Elasticity and Friction start at zero.
            BoundType = newBoundType;
            BakeState();
        }

        #endregion Constructors

        #region Public Methods

        public void Activate()
        {
            IsActive = true;
        }

        public void Deactivate()
        {
            IsActive = false;
        }

        /// <summary>
        /// Returns to the baked pose, at rest.
        /// </summary>
        public void Reset()
        {
            Position = bakedState.Position;
            Forward = bakedState.Forward;
            Up = bakedState.Up;
            // Velocity and pending forces are cleared, so motion after reactivation starts from
            // rest.
            Velocity = Vector3.Zero;
            ClearForces();
        }

        /// <summary>
        /// Makes the current pose the one that Reset returns to.
        /// </summary>
        public void BakeState()
        {
            bakedState = new ObjectState( Position, Forward, Up );
        }

        /// <summary>
        /// Adds a change of position over this step, such as the sector's gravity (acceleration times the step squared).
        /// </summary>
        public void ApplyForce( Vector3 newForce )
        {
            // Forces add up until the next Update or ClearForces.
            forces += newForce;
        }

        public void ClearForces()
        {
            forces = Vector3.Zero;
            shift = Vector3.Zero;
        }

        public void Shove( Vector3 shiftPosition )
        {
            // Shift goes straight into one step's move and never into Velocity, so a shove lasts
            // one step.
            shift += shiftPosition;
        }

        /// <summary>
        /// Moves by the velocity over the step; WorldVelocity then holds the move for the vertices.
        /// </summary>
        public ActionType? Update( float tSeconds )
        {
            Vector3 move = Vector3.Zero;
            // The step check keeps forces / tSeconds from dividing by zero.
            if( IsActive && tSeconds > 0 )
            {
                // Forces hold a displacement (acceleration times step squared), so dividing by the
                // step gives the velocity change: gravity 60 over 0.5 s is 15 down, adding 30 to
                // Velocity.
                Velocity += forces / tSeconds;
                move = Velocity * tSeconds + shift;
                Position += move;
            }
            // Cleared even when inactive, so forces applied meanwhile don't carry over.
            ClearForces();
            // Sector.Update moves the vertices by this matrix; with no move it is the identity.
            WorldVelocity = Matrix.CreateTranslation( move );
            return null;
        }

        #endregion Public Methods

        #region Public Properties

        public bool IsActive { get; private set; }
        public Vector3 Velocity { get; set; }
        public Matrix WorldVelocity { get; private set; }
        public BoundType BoundType { get; private set; }
        public float Elasticity { get; set; }
        public float Friction { get; set; }

        public object CollisionBound
        {
            get
            {
                // Half sizes 1, 2 and 3 give a world-space sphere of radius 2; any other type gets
                // the box in its own space.
                if( BoundType == BoundType.Sphere )
                {
                    return new BoundingSphere( Position, Average );
                }
                return new BoundingBox( -Max, Max );
            }
        }

        #endregion Public Properties

        #region Private Fields

        private ObjectState bakedState;
        private Vector3 forces = Vector3.Zero;
        private Vector3 shift = Vector3.Zero;

        #endregion Private Fields
    }
}
