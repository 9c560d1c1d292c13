/*
 * Settings for an HRAY render task: output width and height, iteration limit and number of
 * indirect lighting bounces.
 */
namespace MinoLix
{
    public class HrayInfo
    {
        public int Width
        {
            get;
            set;
        }

        public int Height
        {
            get;
            set;
        }

        public int MaxItration
        {
            get;
            set;
        }

        public int IndirectLightingBounces
        {
            get;
            set;
        }
    }
}
