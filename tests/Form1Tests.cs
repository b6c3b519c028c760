/*
 * Opens the real window on a chosen page, presses its buttons by name and reads its labels after
 * letting the refresh tick run. Each check therefore sees the text a user would see. Every test
 * starts and ends without the state file, since the window restores from that file when built and
 * saves to it when closed. Tests run one at a time because they share that file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StopWatch.Tests
{
    /// <summary>
    /// Drives the main window as a user does: buttons clicked, labels read by their skin point's name.
    /// </summary>
    public class Form1Tests : IDisposable
    {
        /// <summary>
        /// Must be the same path the window uses, or saved state from one test would carry into the
        /// next.
        /// </summary>
        private static readonly string StateFile = Path.Combine(Application.StartupPath, "StopWatch.xml");

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test.
        /// </summary>
        public Form1Tests()
        {
            File.Delete(StateFile);
        }

        public void Dispose()
        {
            File.Delete(StateFile);
        }

        private static Form1 Open(int page)
        {
            Form1 form = new Form1();
            // Show creates the window handle that the alarm's BeginInvoke needs. The TabControl is
            // the form's first and only direct control. Picking the page matters because
            // PerformClick does nothing for a button that cannot be selected, and buttons on a
            // hidden page cannot be.
            form.Show();
            ((TabControl)form.Controls[0]).SelectedIndex = page;
            return form;
        }

        private static void Click(Form form, string name)
        {
            ((Button)form.Controls.Find(name, true)[0]).PerformClick();
        }

        /// <summary>
        /// Reads a label once the window's refresh has run.
        /// </summary>
        private static string Read(Form form, string name)
        {
            // 150 ms is longer than the 100 ms refresh interval, so at least one tick has had its
            // chance to run.
            Wait(150);
            return form.Controls.Find(name, true)[0].Text;
        }

        private static void Wait(int milliseconds)
        {
            // DoEvents lets the refresh timer and posted alarm calls run. A plain Sleep would
            // leave them queued.
            Stopwatch clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        [Fact]
        public void StopwatchStartsSplitsStopsAndResets()
        {
            Form1 form = Open(0);
            // Starts, takes a split after 300 ms, takes another after 200 ms more, then stops
            // straight away.
            Click(form, "StopwatchStartButton");
            Wait(300);
            Click(form, "StopwatchStartButton");
            Wait(200);
            Click(form, "StopwatchStartButton");
            Click(form, "StopwatchStopButton");
            string full = Read(form, "StopwatchFullTime");
            TimeSpan latest = TimeSpan.Parse(Read(form, "StopwatchLhandSplit"));
            TimeSpan lap = TimeSpan.Parse(Read(form, "StopwatchRhandSplit"));
            // The same text after another wait shows the stopwatch has stopped.
            Assert.Equal(full, Read(form, "StopwatchFullTime"));
            Assert.Equal(full.Substring(0, 8), Read(form, "StopwatchMainTime"));
            // The stop came right after the last split, so the total may pass it by at most 100
            // ms.
            Assert.InRange(TimeSpan.Parse(full), latest, latest + TimeSpan.FromMilliseconds(100));
            Assert.InRange(lap.TotalMilliseconds, 200, 400);
            // Latest minus lap is the first split, about 300 ms.
            Assert.InRange((latest - lap).TotalMilliseconds, 300, 500);

            // A second Stop while stopped resets both the time and the splits.
            Click(form, "StopwatchStopButton");
            Assert.Equal("00:00:00.000", Read(form, "StopwatchFullTime"));
            Assert.Equal("", Read(form, "StopwatchLhandSplit"));
            Assert.Equal("", Read(form, "StopwatchRhandSplit"));
            form.Close();
        }

        [Fact]
        public void StopwatchTimesComeBackAfterClosing()
        {
            Form1 form = Open(0);
            Click(form, "StopwatchStartButton");
            Wait(200);
            Click(form, "StopwatchStartButton");
            Click(form, "StopwatchStopButton");
            string full = Read(form, "StopwatchFullTime");
            string split = Read(form, "StopwatchLhandSplit");
            form.Close();

            // Reopening restores the time and splits from the file the first window wrote on
            // closing. The stopwatch comes back stopped, so repeated reads agree.
            form = Open(0);
            Assert.Equal(full, Read(form, "StopwatchFullTime"));
            Assert.Equal(split, Read(form, "StopwatchLhandSplit"));
            Assert.Equal(full, Read(form, "StopwatchFullTime"));
            Click(form, "StopwatchStartButton");
            Wait(200);
            // Starting again counts on from the restored total.
            Assert.InRange(TimeSpan.Parse(Read(form, "StopwatchFullTime")) - TimeSpan.Parse(full), TimeSpan.FromMilliseconds(200), TimeSpan.FromSeconds(1));
            form.Close();
        }

        [Fact]
        public void TimerButtonsSetTheTimeNeverBelowZero()
        {
            Form1 form = Open(1);
            Click(form, "TimerPlusH");
            Click(form, "TimerPlusM");
            Click(form, "TimerPlusS");
            Assert.Equal("01:01:01", Read(form, "TimerMainTime"));
            // Minus an hour and a second from 01:01:01 leaves 00:01:00.
            Click(form, "TimerMinH");
            Click(form, "TimerMinS");
            Assert.Equal("00:01:00", Read(form, "TimerMainTime"));
            Click(form, "TimerMinS");
            // After minus a second leaves 59 seconds, minus a minute would go negative, so the
            // time clamps to zero.
            Click(form, "TimerMinM");
            Assert.Equal("00:00:00", Read(form, "TimerMainTime"));
            form.Close();
        }

        [Fact]
        public void TimerStopPausesStartGoesOnStopZeroes()
        {
            Form1 form = Open(1);
            Click(form, "TimerPlusM");
            Click(form, "TimerStartButton");
            Wait(1200);
            Click(form, "TimerStopButton");
            // 60 s minus about 1.2 s is 58.8 s, and Format drops the fraction.
            Assert.Equal("00:00:58", Read(form, "TimerMainTime"));
            Wait(1000);
            // Paused, so a second later it still reads the same.
            Assert.Equal("00:00:58", Read(form, "TimerMainTime"));
            Click(form, "TimerStartButton");
            Wait(1000);
            // About 1.15 s more, counting the Read's own wait, leaves about 57.6 s, shown as 57.
            Assert.Equal("00:00:57", Read(form, "TimerMainTime"));
            Click(form, "TimerStopButton");
            // The first Stop pauses and the second zeroes.
            Click(form, "TimerStopButton");
            Assert.Equal("00:00:00", Read(form, "TimerMainTime"));
            form.Close();
        }

        [Fact]
        public void AlarmComesAgainWithRepeat()
        {
            Form1 form = Open(1);
            int alarms = 0;
            // Counts each raw TimesUp on the form's timer, alongside the window's own alarm
            // handler.
            form.timer.TimesUp += delegate { alarms++; };
            ((CheckBox)form.Controls.Find("TimerRepeat", true)[0]).Checked = true;
            Click(form, "TimerPlusS");
            Click(form, "TimerStartButton");
            // With one second set and Repeat on, 2.7 s leaves room for alarms near 1 s and 2 s but
            // not a third. The timer is expected to still be running.
            Wait(2700);
            Assert.Equal(2, alarms);
            Assert.True(form.timer.STARTED);
            Click(form, "TimerStopButton");
            form.Close();
        }
    }
}
