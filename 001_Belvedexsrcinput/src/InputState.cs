using System.Collections.Generic;
using System.Windows.Forms;

namespace Belvedex.Input {
    /// <summary>
    /// The one keyboard and mouse state of the process, fed from the window messages.
    /// Each key keeps a count of its presses, so a press and release between two snapshots is
    /// still seen by the next one.
    /// </summary>
    static class InputState {
        const int WM_KEYDOWN = 0x100;
        const int WM_KEYUP = 0x101;
        const int WM_LBUTTONUP = 0x202;

        static readonly Dictionary<int, bool> down = new Dictionary<int, bool>();
        static readonly Dictionary<int, int> presses = new Dictionary<int, int>();
        static int leftReleases;
        static bool registered;

        class MessageFilter : IMessageFilter {
            public bool PreFilterMessage(ref Message m) {
                switch (m.Msg) {
                    case WM_KEYDOWN: SetKey((int)m.WParam & 0xFFFF, true); break;
                    case WM_KEYUP: SetKey((int)m.WParam & 0xFFFF, false); break;
                    case WM_LBUTTONUP: ReleaseLeftButton(); break;
                }
                return false;
            }
        }

        /// <summary>
        /// Registers the message filter once for the whole process.
        /// </summary>
        public static void Register() {
            if (registered) {
                return;
            }
            registered = true;
            Application.AddMessageFilter(new MessageFilter());
        }

        public static void SetKey(int keycode, bool isdown) {
            if (isdown && !IsDown(keycode)) {
                presses[keycode] = Presses(keycode) + 1;
            }
            down[keycode] = isdown;
        }

        public static void ReleaseLeftButton() {
            leftReleases++;
        }

        public static bool IsDown(int keycode) {
            bool d;
            return down.TryGetValue(keycode, out d) && d;
        }

        public static int Presses(int keycode) {
            int n;
            return presses.TryGetValue(keycode, out n) ? n : 0;
        }

        public static int LeftReleases {
            get { return leftReleases; }
        }
    }
}
