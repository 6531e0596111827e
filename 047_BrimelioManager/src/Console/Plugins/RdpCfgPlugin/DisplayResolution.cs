/*
 * Holds a width and height pair as public fields and gives it value equality, so two resolutions
 * with the same dimensions compare and hash alike.
 */
using System;

namespace Brimelio.Manager.Console.Plugins.RdpCfgPlugin
{    
    public class DisplayResolution
    {
        public int width;
        public int height;

        public DisplayResolution(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Equality requires both width and height to match.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (width == ((DisplayResolution)obj).width && height == ((DisplayResolution)obj).height) ? true : false;
        }

        /// <summary>
        /// The hash is computed from width and height, matching Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return unchecked((width * 397) ^ height);
        }
    }
}
