/*
 * Holds a fixed table of 65 lead entries, each a point array with a validity flag.
 */
using Xamarin.Forms;

namespace Cyrinor.uicontrols
{
    public class FiducialPoint
    {
        /// <summary>
        /// Every slot starts with Points null and IsValid false until something fills it.
        /// </summary>
        public LeadPoint[] LeadPoints = new LeadPoint[65];

        public FiducialPoint()
        {
        }

        public struct LeadPoint
        {
            public Point[] Points;
            public bool IsValid;
        }
    }
}
