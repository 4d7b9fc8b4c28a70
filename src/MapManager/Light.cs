/*
 * Holds a light's colour, intensity and range; the colour is fixed after construction while
 * intensity and range can change, and Radius, 1 by default, is separate from Range and only feeds
 * Max, the same value on every axis.
 */
using Microsoft.Xna.Framework;

namespace Natur.MapManager
{
    /// <summary>
    /// A light that colours the structures' vertices when lights are baked.
    /// </summary>
    public class Light : SelectableObject, IOriented, IRadial
    {
        #region Constructors

        public Light( Vector3 newPosition, Vector3 newForward, Vector3 newUp, Color newColor, float newIntensity, float newRange )
            : base( ObjectType.Light, newPosition, newForward, newUp )
        {
            Color = newColor;
            Intensity = newIntensity;
            Range = newRange;
            Radius = 1f;
        }

        #endregion Constructors

        #region Public Properties

        public Color Color { get; private set; }
        public float Intensity { get; set; }
        public float Range { get; set; }
        public float Radius { get; set; }
        public Vector3 Max { get { return new Vector3( Radius ); } }

        #endregion Public Properties
    }
}
