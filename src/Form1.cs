/*
 * Builds a two-page window, a stopwatch and a countdown timer, from the positions in the skin. A
 * 100 ms refresh tick keeps both pages current by reading the performance stopwatch, the saved
 * split list and the timer's remaining time. The stopwatch time shown is the time restored from
 * the state file plus what the performance stopwatch has counted since then. The split list lives
 * in the same state object, so closing the window writes both back to that file. Button clicks
 * only change state, and the labels change on the next refresh.
 */
using System;
using System.Drawing;
using System.IO;
using System.Media;
using System.Windows.Forms;

namespace StopWatch
{
    /// <summary>
    /// The main window: a stopwatch page and a countdown timer page, laid out from one skin.
    /// </summary>
    public class Form1 : Form
    {
        /// <summary>
        /// Positions for each named control. Each control is given the name of its point, and the
        /// tests find controls by those names.
        /// </summary>
        private SkinHolder skin = new SkinHolder()
        {
            StopwatchMainTime = new Point(5, 10),
            StopwatchFullTime = new Point(5, 60),
            StopwatchLhandSplit = new Point(5, 100),
            StopwatchRhandSplit = new Point(120, 100),
            StopwatchStartButton = new Point(5, 150),
            StopwatchStopButton = new Point(120, 150),
            TimerMainTime = new Point(5, 10),
            TimerPlusH = new Point(5, 60),
            TimerPlusM = new Point(80, 60),
            TimerPlusS = new Point(155, 60),
            TimerMinH = new Point(5, 90),
            TimerMinM = new Point(80, 90),
            TimerMinS = new Point(155, 90),
            TimerStartButton = new Point(5, 130),
            TimerStopButton = new Point(80, 130),
            TimerAlarmSettings = new Point(155, 130)
        };
        private Performance.Stopwatch stopwatch = new Performance.Stopwatch();
        /// <summary>
        /// Holds the split list and the saved time. It is replaced whole on restore and on reset,
        /// so code must reach it through this field each time.
        /// </summary>
        private StopWatchState state = new StopWatchState();
        /// <summary>
        /// Added to every stopwatch reading, because after a restart the performance stopwatch
        /// counts again from zero.
        /// </summary>
        private TimeSpan restored = TimeSpan.Zero;  //time brought back from the saved file
        /// <summary>
        /// Internal so the tests can attach to TimesUp and read STARTED.
        /// </summary>
        internal Timer timer = new Timer();
        private string alarmFile = null;            //chosen .wav file, null for the system beep
        /// <summary>
        /// Kept beside the program. The tests delete this same path so that each one starts without
        /// saved state.
        /// </summary>
        private string stateFile = Path.Combine(Application.StartupPath, "StopWatch.xml");
        /// <summary>
        /// Labels that refresh_Tick rewrites on every tick.
        /// </summary>
        private Control stopwatchMainTime, stopwatchFullTime, stopwatchLhandSplit, stopwatchRhandSplit, timerMainTime;

        public Form1()
        {
            this.Text = "StopWatch";
            this.ClientSize = new Size(240, 300);
            TabControl tabs = new TabControl();
            tabs.Dock = DockStyle.Fill;
            TabPage watchPage = new TabPage("Stopwatch");
            TabPage timerPage = new TabPage("Timer");
            tabs.TabPages.Add(watchPage);
            tabs.TabPages.Add(timerPage);
            this.Controls.Add(tabs);

            //Stopwatch page
            this.stopwatchMainTime = this.Add(watchPage, new Label(), "StopwatchMainTime", this.skin.StopwatchMainTime, "", null);
            // The timer label takes this same Font object further down.
            this.stopwatchMainTime.Font = new Font(FontFamily.GenericSansSerif, 24);
            this.stopwatchFullTime = this.Add(watchPage, new Label(), "StopwatchFullTime", this.skin.StopwatchFullTime, "", null);
            this.stopwatchLhandSplit = this.Add(watchPage, new Label(), "StopwatchLhandSplit", this.skin.StopwatchLhandSplit, "", null);
            this.stopwatchRhandSplit = this.Add(watchPage, new Label(), "StopwatchRhandSplit", this.skin.StopwatchRhandSplit, "", null);
            // One Start button both starts and, while running, takes a split. One Stop button both
            // stops and, while stopped, resets.
            this.Add(watchPage, new Button(), "StopwatchStartButton", this.skin.StopwatchStartButton, "Start", new EventHandler(this.stopwatchStart_Click));
            this.Add(watchPage, new Button(), "StopwatchStopButton", this.skin.StopwatchStopButton, "Stop", new EventHandler(this.stopwatchStop_Click));

            //Timer page
            this.timerMainTime = this.Add(timerPage, new Label(), "TimerMainTime", this.skin.TimerMainTime, "", null);
            this.timerMainTime.Font = this.stopwatchMainTime.Font;
            // Each Tag is the step that timerChange_Click adds, negative for the minus buttons. A
            // button wired to that handler without a TimeSpan Tag would throw there when the cast
            // unboxes it.
            this.Add(timerPage, new Button(), "TimerPlusH", this.skin.TimerPlusH, "+H", new EventHandler(this.timerChange_Click)).Tag = TimeSpan.FromHours(1);
            this.Add(timerPage, new Button(), "TimerPlusM", this.skin.TimerPlusM, "+M", new EventHandler(this.timerChange_Click)).Tag = TimeSpan.FromMinutes(1);
            this.Add(timerPage, new Button(), "TimerPlusS", this.skin.TimerPlusS, "+S", new EventHandler(this.timerChange_Click)).Tag = TimeSpan.FromSeconds(1);
            this.Add(timerPage, new Button(), "TimerMinH", this.skin.TimerMinH, "-H", new EventHandler(this.timerChange_Click)).Tag = TimeSpan.FromHours(-1);
            this.Add(timerPage, new Button(), "TimerMinM", this.skin.TimerMinM, "-M", new EventHandler(this.timerChange_Click)).Tag = TimeSpan.FromMinutes(-1);
            this.Add(timerPage, new Button(), "TimerMinS", this.skin.TimerMinS, "-S", new EventHandler(this.timerChange_Click)).Tag = TimeSpan.FromSeconds(-1);
            this.Add(timerPage, new Button(), "TimerStartButton", this.skin.TimerStartButton, "Start", new EventHandler(this.timerStart_Click));
            this.Add(timerPage, new Button(), "TimerStopButton", this.skin.TimerStopButton, "Stop", new EventHandler(this.timerStop_Click));
            this.Add(timerPage, new Button(), "TimerAlarmSettings", this.skin.TimerAlarmSettings, "Alarm", new EventHandler(this.timerAlarm_Click));
            // Placed at a fixed point rather than from the skin. Its name is what the tests look
            // up.
            CheckBox repeat = (CheckBox)this.Add(timerPage, new CheckBox(), "TimerRepeat", new Point(5, 170), "Repeat", null);
            repeat.CheckedChanged += new EventHandler(this.timerRepeat_CheckedChanged);
            this.timer.TimesUp += new EventHandler(this.timer_TimesUp);

            // Measured once, before any Start, so every run of the stopwatch leaves out the cost
            // of reading the counter.
            this.stopwatch.Calibrate();
            if (File.Exists(this.stateFile))
            {
                this.state = SaveRestore.Restore(this.stateFile);
                // The file holds microseconds and a tick is a tenth of one, so 1500123.4 becomes
                // 15001234 ticks, or 1.5001234 seconds. The stopwatch itself stays stopped at
                // zero.
                this.restored = TimeSpan.FromTicks((long)Math.Round(this.state.microseconds * 10));
            }
            this.FormClosed += new FormClosedEventHandler(this.Form1_FormClosed);
            // Written out in full because plain Timer in this file is the countdown type with
            // TimesUp. This one ticks on the window's thread, so refresh_Tick may set label text
            // directly.
            System.Windows.Forms.Timer refresh = new System.Windows.Forms.Timer();
            refresh.Interval = 100;
            refresh.Tick += new EventHandler(this.refresh_Tick);
            refresh.Start();
        }

        /// <summary>
        /// Adds a control, named after its skin point, at that point on a page.
        /// </summary>
        private Control Add(Control page, Control control, string name, Point at, string text, EventHandler click)
        {
            control.Name = name;
            control.Text = text;
            control.Location = at;
            // Labels start empty and only get text on the first refresh, so AutoSize lets each
            // control size itself to its text.
            control.AutoSize = true;
            if (click != null)
            {
                control.Click += click;
            }
            page.Controls.Add(control);
            // Returned so callers can set a Font, a Tag or an event handler on it.
            return control;
        }

        /// <summary>
        /// Formats a time as hours:minutes:seconds, to the millisecond when full is set.
        /// </summary>
        private static string Format(TimeSpan time, bool full)
        {
            // TotalHours is cast to int so the hours go on past a day instead of wrapping: 25
            // hours 3 minutes shows as 25:03:00. Seconds and milliseconds are cut off, not
            // rounded, so 58.8 seconds shows as 58.
            string text = string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
            return full ? text + string.Format(".{0:000}", time.Milliseconds) : text;
        }

        /// <summary>
        /// The stopwatch time shown: the restored time and what the stopwatch has counted since.
        /// </summary>
        private TimeSpan StopwatchTime
        {
            get
            {
                // While running, the split time reads the counter live. While stopped, the elapsed
                // time stays fixed, so a stopped display does not drift.
                return this.restored + (this.stopwatch.STARTED ? this.stopwatch.GetSplitTimeSpan() : this.stopwatch.GetElapsedTimeSpan());
            }
        }

        private void refresh_Tick(object sender, EventArgs e)
        {
            TimeSpan time = this.StopwatchTime;
            this.stopwatchMainTime.Text = Format(time, false);
            this.stopwatchFullTime.Text = Format(time, true);
            int count = this.state.splitTimes.Count;
            if (count == 0)
            {
                this.stopwatchLhandSplit.Text = "";
                this.stopwatchRhandSplit.Text = "";
            }
            else
            {
                // The left label shows the latest split as a total, and the right one shows the
                // lap since the split before it, or since zero for the first. Splits at 0.3 s and
                // 0.5 s give 00:00:00.500 and 00:00:00.200.
                TimeSpan latest = (TimeSpan)this.state.splitTimes[count - 1];
                TimeSpan before = count > 1 ? (TimeSpan)this.state.splitTimes[count - 2] : TimeSpan.Zero;
                this.stopwatchLhandSplit.Text = Format(latest, true);
                this.stopwatchRhandSplit.Text = Format(latest - before, true);
            }
            this.timerMainTime.Text = Format(this.timer.TimeRemaining, false);
        }

        private void stopwatchStart_Click(object sender, EventArgs e)
        {
            if (!this.stopwatch.STARTED)
            {
                this.stopwatch.Start();
            }
            else //take a split
            {
                // The split includes the restored time, so splits taken after a restart go on from
                // the saved total.
                TimeSpan split = this.StopwatchTime;
                this.state.splitTimes.Add(split);
                // latestsplit keeps the same split in microseconds, the unit of the saved time.
                this.state.latestsplit = split.TotalMilliseconds * 1000;
            }
        }

        private void stopwatchStop_Click(object sender, EventArgs e)
        {
            if (this.stopwatch.STARTED)
            {
                this.stopwatch.Stop();
            }
            else //reset
            {
                // Clears the restored time and the whole state, splits included, so the next Start
                // begins at zero.
                this.stopwatch.Reset();
                this.restored = TimeSpan.Zero;
                this.state = new StopWatchState();
            }
        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Saved whether running or stopped. In both cases the next window opens with the
            // stopwatch stopped at this time.
            this.state.microseconds = this.StopwatchTime.TotalMilliseconds * 1000;
            SaveRestore.Save(this.state, this.stateFile);
        }

        /// <summary>
        /// Plus and minus buttons: each Tag holds the time to add, and the timer never goes below zero.
        /// </summary>
        private void timerChange_Click(object sender, EventArgs e)
        {
            // Example: at 30 seconds, minus one minute gives -30 seconds, which the clamp turns
            // into zero.
            TimeSpan time = this.timer.TimerTime + (TimeSpan)((Control)sender).Tag;
            this.timer.TimerTime = time < TimeSpan.Zero ? TimeSpan.Zero : time;
        }

        private void timerStart_Click(object sender, EventArgs e)
        {
            // Start while running is ignored, so the count in progress is not restarted.
            if (!this.timer.STARTED)
            {
                this.timer.Start();
            }
        }

        private void timerStop_Click(object sender, EventArgs e)
        {
            // A first Stop pauses. A Stop while already stopped sets the timer to zero.
            if (this.timer.STARTED) //pause
            {
                this.timer.Stop();
            }
            else
            {
                this.timer.SetToZero();
            }
        }

        private void timerAlarm_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Wave files (*.wav)|*.wav";
            // Cancel leaves the previous choice in place, and once a file is chosen the beep does
            // not come back while this window is open.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                this.alarmFile = dialog.FileName;
            }
        }

        private void timerRepeat_CheckedChanged(object sender, EventArgs e)
        {
            this.timer.Repeat = ((CheckBox)sender).Checked;
        }

        /// <summary>
        /// TimesUp comes on a thread-pool thread, so the alarm runs on the window's own thread.
        /// </summary>
        private void timer_TimesUp(object sender, EventArgs e)
        {
            // BeginInvoke posts the call and returns at once, so the timer's thread does not wait
            // on the sound. It needs the window handle, which exists once the window has been
            // shown.
            this.BeginInvoke(new MethodInvoker(this.Alarm));
        }

        private void Alarm()
        {
            if (this.alarmFile == null)
            {
                SystemSounds.Beep.Play();
            }
            else
            {
                // Play does not wait for the sound to end.
                new SoundPlayer(this.alarmFile).Play();
            }
            // Brings the window forward when the alarm sounds.
            this.Activate();
        }
    }
}
