/*
 * Fires a trigger action each time a countdown of Delay seconds runs out, counting down the
 * remaining uses while active. Once the uses run out and Occurences is non-zero, it refills both
 * counters through Reset and switches off. Otherwise the countdown restarts from Delay.
 */
namespace Natur.MapManager
{
    public class TimedTrigger : Trigger, IUpdatable
    {
        #region Constructors

        public TimedTrigger()
        {
            // The countdown also stays at 0 here, so the first active Update fires at once.
            Delay = 0.0f;
        }

        public TimedTrigger( MapEntity newTarget )
            : base( newTarget )
        {
            Delay = 0.0f;
        }

        public TimedTrigger( MapEntity newTarget, float newDelay )
            : base( newTarget )
        {
            Delay = newDelay;
            currentDelay = newDelay;
        }

        public TimedTrigger( MapEntity newTarget, float newDelay, int newOccurrences )
            : base( newTarget, newOccurrences )
        {
            Delay = newDelay;
            currentDelay = newDelay;
        }

        #endregion Constructors

        #region Public Methods

        public override void Reset()
        {
            remaining = Occurences;
            // This restores both the use count and the countdown but does not reactivate the
            // trigger.
            currentDelay = this.Delay;
        }

        public ActionType? Update( float tSeconds )
        {
            ActionType? output = null;
            if( this.isActive && targetObject != null )
            {
                // For example, with Delay at 2 and updates of 0.5 seconds, the fourth update
                // brings the countdown to 0 and fires.
                currentDelay -= tSeconds;
                if( currentDelay <= 0.0f )
                {
                    remaining--;
                    // The test uses <=, so a count that has already gone below zero also ends the
                    // trigger.
                    if( remaining <= 0 && Occurences != 0 )
                    {
                        Reset();
                        this.isActive = false;
                    }
                    else
                    {
                        // The restart takes the full Delay, so any time that overshot zero in this
                        // update is dropped.
                        currentDelay = Delay;
                    }
                    output = ActionType.Trigger;
                }
            }
            return output;
        }

        #endregion Public Methods

        #region Public Fields

        public float Delay;

        #endregion Public Fields

        #region Private Fields

        /// <summary>
        /// This holds the seconds left before the next firing and is refilled from Delay.
        /// </summary>
        private float currentDelay = 0.0f;

        #endregion Private Fields
    }
}
