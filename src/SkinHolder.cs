using System.Drawing;

namespace StopWatch
{
    /// <summary>
    /// Holds the screen positions of the stopwatch and timer controls for one skin. Any point that
    /// is not set stays at (0,0), the top-left corner.
    /// </summary>
    class SkinHolder
    {
        public string ScreenRatio = "";
        public string Resolution = "";
        //Stopwatch
        //Main Time Numbers
        public Point StopwatchMainTime = new Point();
        //Full Time Numbers
        public Point StopwatchFullTime = new Point();
        //Left hand split output
        public Point StopwatchLhandSplit = new Point();
        //Right hand split output
        public Point StopwatchRhandSplit = new Point();
        //Stopwatch Start button
        public Point StopwatchStartButton = new Point();
        //Stopwatch Stop button
        public Point StopwatchStopButton = new Point();
        //Main Timer output numbers
        public Point TimerMainTime = new Point();
        //Start button
        public Point TimerStartButton = new Point();
        //Stop button
        public Point TimerStopButton = new Point();
        //Plus Hours button
        public Point TimerPlusH = new Point();
        //Plus Minutes button
        public Point TimerPlusM = new Point();
        //Plus Seconds button
        public Point TimerPlusS = new Point();
        //Minus Hours button
        public Point TimerMinH = new Point();
        //Minus Minutes button
        public Point TimerMinM = new Point();
        //Minus Seconds button
        public Point TimerMinS = new Point();
        //Alarm file button
        public Point TimerAlarmSettings = new Point();

    }
}
