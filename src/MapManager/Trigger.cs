/*
 * Holds a trigger's single target, its occurrence count and an active flag, while subclasses
 * decide how Reset restores the count. The constructors chain down to the three-argument one. So
 * with no arguments the target is null and occurrences are 0, and every trigger starts active.
 */
namespace Natur.MapManager
{
    /// <summary>
    /// The base of the triggers: when one fires, the sector activates its target. Occurences of 0 means unlimited.
    /// </summary>
    public abstract class Trigger : MapEntity, IActivatable
    {
        #region Constructors

        protected Trigger()
            : this( null )
        {
        }

        protected Trigger( MapEntity newTarget )
            : this( newTarget, 0 )
        {
        }

        protected Trigger( MapEntity newTarget, int newOccurrences )
            : base( ObjectType.Trigger )
        {
            targetObject = newTarget;
            Occurences = newOccurrences;
            // Occurences keeps the set value, and remaining is a second copy. Setting Occurences
            // later does not update remaining.
            remaining = newOccurrences;
            isActive = true;
        }

        #endregion Constructors

        #region Public Methods

        public void Activate()
        {
            // Only sets the flag; remaining is untouched.
            isActive = true;
        }

        public void Deactivate()
        {
            isActive = false;
        }

        public void AddTarget( MapEntity newTarget )
        {
            // Replaces any earlier target rather than adding one.
            targetObject = newTarget;
        }

        /// <summary>
        /// Restores the trigger's count without changing whether it is active.
        /// </summary>
        public abstract void Reset();

        #endregion Public Methods

        #region Public Properties

        public bool IsActive
        {
            get { return isActive; }
        }

        public int Occurences { get; set; }

        public MapEntity TargetObject
        {
            get { return targetObject; }
        }

        #endregion Public Properties

        #region Protected Fields

        /// <summary>
        /// Protected, so subclasses can change the flag, count and target directly.
        /// </summary>
        protected bool isActive;
        protected int remaining;
        protected MapEntity targetObject;

        #endregion Protected Fields
    }
}
