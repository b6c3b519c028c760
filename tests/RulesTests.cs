/*
 * Checks the pieces the window relies on, without opening a window. These are the performance
 * stopwatch keeping time across Stop and Start, the countdown timer's start and alarm rules, and
 * the state file's round trip.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Xunit;

namespace StopWatch.Tests
{
    /// <summary>
    /// The rules that the window's pages rest on.
    /// </summary>
    public class RulesTests
    {
        [Fact]
        public void PerformanceStopwatchGoesOnAfterStopAndResetsToZero()
        {
            Performance.Stopwatch stopwatch = new Performance.Stopwatch();
            stopwatch.Calibrate();
            stopwatch.Start();
            Thread.Sleep(200);
            stopwatch.Stop();
            TimeSpan first = stopwatch.GetElapsedTimeSpan();
            Thread.Sleep(200);
            // While stopped, the elapsed time does not change as time passes.
            Assert.Equal(first, stopwatch.GetElapsedTimeSpan());
            stopwatch.Start();
            Thread.Sleep(200);
            // Running again, the split is the first run plus about 200 ms, so the count went on
            // instead of starting over.
            Assert.InRange(stopwatch.GetSplitTimeSpan().TotalMilliseconds, first.TotalMilliseconds + 190, first.TotalMilliseconds + 400);
            stopwatch.Stop();
            // Two runs of about 200 ms each, with the sleep between them left out.
            Assert.InRange(stopwatch.GetElapsedTimeSpan().TotalMilliseconds, 390, 600);
            stopwatch.Reset();
            Assert.Equal(TimeSpan.Zero, stopwatch.GetElapsedTimeSpan());
        }

        [Fact]
        public void TimerStartOnZeroTimeStaysStopped()
        {
            Timer timer = new Timer();
            timer.Start();
            // With nothing to count down, Start leaves the timer stopped.
            Assert.False(timer.STARTED);
        }

        [Fact]
        public void TimerRaisesTimesUpOnce()
        {
            Timer timer = new Timer();
            int alarms = 0;
            timer.TimesUp += delegate { alarms++; };
            timer.TimerTime = TimeSpan.FromMilliseconds(300);
            timer.Start();
            Thread.Sleep(1200);
            // 1200 ms is four times the 300 ms set, yet the alarm came only once, and the timer is
            // stopped after it.
            Assert.Equal(1, alarms);
            Assert.False(timer.STARTED);

            // a tick queued before the user stops at zero neither throws nor alarms
            timer.SetToZero();
            timer.TimerTime = TimeSpan.FromMilliseconds(1);
            timer.Start();
            Thread.Sleep(20);
            // After this Stop, the private timerCheck is found by name and called with null as its
            // one argument. Renaming it breaks this test.
            timer.Stop();
            typeof(Timer).GetMethod("timerCheck", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(timer, new object[] { null });
            Assert.Equal(1, alarms);
        }

        [Fact]
        public void SaveRestoreRoundTrip()
        {
            string file = Path.GetTempFileName();
            StopWatchState state = new StopWatchState();
            state.microseconds = 1500123.4;
            SaveRestore.Save(state, file);
            StopWatchState restored = SaveRestore.Restore(file);
            // microseconds comes back as the same double. A new state's latestsplit is -1 and its
            // split list is empty.
            Assert.Equal(1500123.4, restored.microseconds);
            Assert.Equal(-1, restored.latestsplit);
            Assert.Empty(restored.splitTimes);

            // a split keeps its part of a millisecond
            state.splitTimes.Add(TimeSpan.FromTicks(10006000));
            SaveRestore.Save(state, file);
            // 10006000 ticks is 1000.6 ms, so losing the fraction of a millisecond would show
            // here.
            Assert.Equal(TimeSpan.FromTicks(10006000), SaveRestore.Restore(file).splitTimes[0]);
            File.Delete(file);
        }
    }
}
