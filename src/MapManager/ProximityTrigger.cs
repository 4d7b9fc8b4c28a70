/*
 * Fires a trigger action when the Location reports ToggleIn, counting one use for each firing
 * while the trigger is active. When the count runs out and Occurences is non-zero, it refills the
 * count and switches off. The constructors without a Location leave it null, so Update does
 * nothing until one is assigned.
 */
namespace Natur.MapManager
{
    public class ProximityTrigger : Trigger, IUpdatable
    {
        #region Constructors

        public ProximityTrigger()
        {
            this.Location = null;
        }

        public ProximityTrigger( MapEntity newTarget )
            : base( newTarget )
        {
            this.Location = null;
        }

        public ProximityTrigger( MapEntity newTarget, Location newLocation )
            : base( newTarget )
        {
            this.Location = newLocation;
        }

        public ProximityTrigger( MapEntity newTarget, Location newLocation, int newOccurrences )
            : base( newTarget, newOccurrences )
        {
            this.Location = newLocation;
        }

        #endregion Constructors

        #region Public Methods

        public override void Reset()
        {
            remaining = Occurences;
        }

        public ActionType? Update( float tSeconds )
        {
            ActionType? output = null;
            // A null Location or target, or an inactive trigger, makes Update return null, meaning
            // no action.
            if( isActive && Location != null && targetObject != null )
            {
                if( Location.ToggleIn )
                {
                    remaining--;
                    // Occurences at 0 never meets this condition, so the trigger keeps firing
                    // every time ToggleIn is true.
                    if( remaining == 0 && Occurences != 0 )
                    {
                        Reset();
                        this.isActive = false;
                    }
                    // Trigger is still returned on the call that deactivates, so the last use is
                    // reported.
                    output = ActionType.Trigger;
                }
            }
            return output;
        }

        #endregion Public Methods

        #region Public Fields

        public Location Location;

        #endregion Public Fields
    }
}
