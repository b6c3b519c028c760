using System.Collections;

namespace StopWatch
{
    /// <summary>
    /// Container class for holding current StopWatch times
    /// </summary>
    public class StopWatchState
    {
        public double microseconds;
        public double latestsplit = -1;
        /// <summary>
        /// Items must be TimeSpan values, because Save casts each one.
        /// </summary>
        public ArrayList splitTimes = new ArrayList();
        public StopWatchState()
        {
        }
    }
}
