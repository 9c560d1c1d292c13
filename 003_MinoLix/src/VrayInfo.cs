/*
 * Output width and height for a VRAY render task.
 */
namespace MinoLix
{
    public class VrayInfo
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
    }
}
