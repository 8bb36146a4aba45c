using System.Diagnostics;
using System.Threading;

namespace Belvedex.Timer {
    /// <summary>
    /// Paces frames at Fps. ToBeSkip is set when a frame comes more than one frame late; two
    /// frames in a row are never skipped.
    /// </summary>
    public class FpsTimer {
        readonly Stopwatch watch = Stopwatch.StartNew();
        long next = -1;
        bool skip;

        public int Fps { get; set; } = 60;

        public bool ToBeSkip {
            get { return skip; }
        }

        public void WaitFrame() {
            long interval = 1000 / Fps;
            long now = watch.ElapsedMilliseconds;
            if (next < 0) {
                next = now;
            }
            if (now < next) {
                Thread.Sleep((int)(next - now));
                skip = false;
                next += interval;
            } else {
                skip = !skip && now - next >= interval;
                next = now + interval;
            }
        }
    }
}
