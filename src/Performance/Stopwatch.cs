using System;

namespace Performance
{
    /// <summary>
    /// A high-resolution stopwatch on the machine's performance counter. The time counted goes on
    /// over each Stop and Start until Reset.
    /// </summary>
    public class Stopwatch
    {
        public bool STARTED = false;    //true while running
        private long startCount = 0;    //counter at the last Start
        private long elapsedCount = 0;  //counts up to the last Stop
        private long overhead = 0;      //cost of reading the counter, measured by Calibrate

        /// <summary>
        /// Measures what reading the counter costs, so that Stop leaves it out of the time.
        /// </summary>
        public void Calibrate()
        {
            long total = 0;
            for (int i = 0; i < 1000; i++)
            {
                long first = System.Diagnostics.Stopwatch.GetTimestamp();
                total += System.Diagnostics.Stopwatch.GetTimestamp() - first;
            }
            this.overhead = total / 1000;
        }
        /// <summary>
        /// Starts counting, going on from the time counted so far.
        /// </summary>
        public void Start()
        {
            this.startCount = System.Diagnostics.Stopwatch.GetTimestamp();
            this.STARTED = true;
        }
        /// <summary>
        /// Stops and adds this run to the time counted.
        /// </summary>
        public void Stop()
        {
            this.elapsedCount += this.Running();
            this.STARTED = false;
        }
        /// <summary>
        /// Back to zero, stopped.
        /// </summary>
        public void Reset()
        {
            this.STARTED = false;
            this.elapsedCount = 0;
        }
        /// <summary>
        /// The time counted so far, read while running.
        /// </summary>
        public TimeSpan GetSplitTimeSpan()
        {
            return ToTimeSpan(this.elapsedCount + this.Running());
        }
        /// <summary>
        /// The time counted up to the last Stop.
        /// </summary>
        public TimeSpan GetElapsedTimeSpan()
        {
            return ToTimeSpan(this.elapsedCount);
        }
        /// <summary>
        /// Counts since the last Start, less the cost of reading the counter; zero when stopped.
        /// </summary>
        private long Running()
        {
            if (!this.STARTED)
            {
                return 0;
            }
            return Math.Max(0, System.Diagnostics.Stopwatch.GetTimestamp() - this.startCount - this.overhead);
        }
        private static TimeSpan ToTimeSpan(long count)
        {
            return TimeSpan.FromTicks((long)(count * ((double)TimeSpan.TicksPerSecond / System.Diagnostics.Stopwatch.Frequency)));
        }
    }
}
