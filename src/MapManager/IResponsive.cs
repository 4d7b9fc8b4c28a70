using Microsoft.Xna.Framework;

namespace Natur.MapManager
{
    //This interface imparts on objects an ability to 'react' to changes.
    public interface IResponsive
    {
        ObjectState PreviousState { get; set; }
        /// <summary>
        /// Exposed read-only, so only the implementing type changes it.
        /// </summary>
        Vector3 Velocity { get; }
    }

}
