/*
 * Runs a countdown on top of a Stopwatch: Start begins only when TimerTime is positive, and a
 * thread-pool timer then calls timerCheck every 200 ms, first after 100 ms. When TimeRemaining
 * reaches zero or below, TimesUp is raised on that pool thread, and with Repeat set the countdown
 * is stopped, reset and started again. TimeRemaining is worked out from the stopwatch state and
 * the pause and alarmed flags. Set TimerTime before calling Start.
 */
using System;
using System.Threading;
using Performance;
using System.Runtime.InteropServices;

namespace StopWatch
{
    class Timer
    {

        private Stopwatch stopwatch = new Stopwatch();
        /// <summary>
        /// Set only when Start actually begins a countdown and cleared by Stop, so SetToZero and
        /// timerCheck can tell whether one is running.
        /// </summary>
        public bool STARTED = false;                //global to determine previous state
        private TimeSpan currentTime = new TimeSpan(); //Current stopwatch time
        private TimeSpan timerTime = new TimeSpan();   //Totaltime allowed to count
        private TimeSpan timeRemaining = new TimeSpan();
        /// <summary>
        /// When the countdown is not paused, this makes TimeRemaining report zero; Reset clears it.
        /// </summary>
        private bool alarmed = false;
        /// <summary>
        /// Set by Stop so TimeRemaining keeps the time left at that moment instead of jumping back
        /// to the full TimerTime.
        /// </summary>
        private bool pause = false;
        private bool repeat = false;

        IntPtr hwnd = IntPtr.Zero;          //Main window handle


        private System.Threading.Timer tickThread;

        [DllImport("coredll.dll", EntryPoint = "SetForegroundWindow", SetLastError = true)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
        public event EventHandler TimesUp;

        public Timer()
        {
            stopwatch.Calibrate();
        }
        public void Start()
        {
            // A zero or negative TimerTime makes Start do nothing, so STARTED stays false and no
            // ticks are scheduled.
            if (this.timerTime.TotalSeconds > 0)
            {
                STARTED = true;
                pause = false;
                stopwatch.Start();
                tickThread = new System.Threading.Timer(new TimerCallback(timerCheck), null, 100, 200);
            }
        }
        public void Stop()
        {
            STARTED = false;
            pause = true;
            stopwatch.Stop();
            // The user and a tick reaching zero may both call Stop, so only the first disposes the tick timer.
            System.Threading.Timer tick = Interlocked.Exchange(ref this.tickThread, null);
            if (tick != null)
            {
                tick.Dispose();
            }
        }
        public void Reset()
        {
            stopwatch.Reset();
            pause = false;
            alarmed = false;
        }
        public void SetToZero()
        {
            if (STARTED) //stop if started
            {
                this.Stop();
            }
            this.Reset();
            timerTime = TimeSpan.Zero;
        }
        private void timerCheck(object o)
        {
            // A tick queued before Stop is ignored, and the alarmed flag keeps later ticks from raising TimesUp again for the same run.
            if (STARTED && TimeRemaining.TotalSeconds <= 0 && !alarmed)
            {
                if (repeat)
                {
                    this.Stop();
                    OnTimesUp();
                    alarmed = true;
                    this.Reset();
                    this.Start();
                    return;
                }
                alarmed = true;
                this.Stop();
                OnTimesUp();
            }
        }
        public TimeSpan TimeRemaining
        {
            get
            {
                // The checks run in order: running uses the live split, paused uses the elapsed
                // time, alarmed gives zero, and anything else gives the full TimerTime. For
                // example, a 60 s timer stopped when the stopwatch reports 45 s elapsed returns 15
                // s.
                if (this.stopwatch.STARTED)
                {
                    // This goes negative once the countdown overruns, and timerCheck counts any
                    // value at or below zero as finished.
                    timeRemaining = this.timerTime - stopwatch.GetSplitTimeSpan();
                }
                else if (this.pause)
                {
                    timeRemaining = timerTime - stopwatch.GetElapsedTimeSpan();

                }
                else if (this.alarmed)
                {
                    timeRemaining = TimeSpan.Zero;
                }
                else
                {
                    timeRemaining = this.timerTime;
                }
                return timeRemaining;
            }
        }
        public TimeSpan TimerTime
        {
            get
            {
                return this.timerTime;
            }
            set
            {
                this.timerTime = value;
            }
        }
        public bool Repeat
        {
            get
            {
                return repeat;
            }
            set
            {
                repeat = value;
            }
        }

        protected virtual void OnTimesUp()
        {
            if (TimesUp != null)
            {
                this.TimesUp(this, new EventArgs());
            }
        }
    }

}
