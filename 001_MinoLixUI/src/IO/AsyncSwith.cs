namespace MinoLix.Core.IO
{
    /// <summary>
    /// The switch a chunked reader's callback hands back: Stop ends the read, Pause holds it
    /// until cleared.
    /// </summary>
    public class AsyncSwith
    {
        public bool Stop { get; set; }
        public bool Pause { get; set; }

        public AsyncSwith(bool bStop, bool bPause)
        {
            Stop = bStop;
            Pause = bPause;
        }
    }
}
