/*
 * Counts down a trigger's remaining uses each time a command activates it, as long as the trigger
 * is active. When the count reaches zero and Occurences is non-zero, it refills the count and
 * switches off. CommandIndex defaults to 0 unless a constructor is given one.
 */
namespace Natur.MapManager
{
    public class CommandTrigger : Trigger
    {
        #region Constructors

        public CommandTrigger()
        {
            CommandIndex = 0;
        }

        public CommandTrigger( MapEntity newTarget )
            : base( newTarget )
        {
            CommandIndex = 0;
        }

        public CommandTrigger( MapEntity newTarget, int newCommand )
            : base( newTarget )
        {
            CommandIndex = newCommand;
        }

        public CommandTrigger( MapEntity newTarget, int newCommand, int newOccurrences )
            : base( newTarget, newOccurrences )
        {
            CommandIndex = newCommand;
        }

        #endregion Constructors

        #region Public Methods

        public void ActivateCommand()
        {
            if( IsActive )
            {
                remaining--;
                // With Occurences at 0 this test never passes, so the trigger is not switched off
                // here. For example, with remaining at 1 and Occurences at 3, the call drops
                // remaining to 0, refills it to 3 and deactivates the trigger.
                if( remaining == 0 && Occurences != 0 )
                {
                    Reset();
                    this.isActive = false;
                }
            }
        }

        /// <summary>
        /// This restores only the use count and does not reactivate the trigger.
        /// </summary>
        public override void Reset()
        {
            remaining = Occurences;
        }

        #endregion Public Methods

        #region Public Fields

        public int CommandIndex;

        #endregion Public Fields
    }
}
