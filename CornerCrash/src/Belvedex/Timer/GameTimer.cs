/*
 * Time is basetime plus the stopwatch's elapsed milliseconds. Pause folds the elapsed time into
 * basetime and stops the watch, while Reset zeroes basetime and starts it again.
 */
using System.Diagnostics;

namespace Belvedex.Timer {
    /// <summary>
    /// Milliseconds counted from Reset until Pause.
    /// </summary>
    public class GameTimer {
        readonly Stopwatch watch = new Stopwatch();
        int basetime;

        public int Time {
            get { return basetime + (int)watch.ElapsedMilliseconds; }
            set {
                basetime = value;
                // Setting Time keeps the watch's running or stopped state.
                if (watch.IsRunning) {
                    watch.Restart();
                } else {
                    watch.Reset();
                }
            }
        }

        public void Reset() {
            basetime = 0;
            watch.Restart();
        }

        public void Pause() {
            basetime = Time;
            watch.Reset();
        }
    }
}
