using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

namespace Belvedex.Input {
    /// <summary>
    /// The one keyboard and mouse state of the process, fed from the window messages.
    /// A press counts as held for at least MinHold ms, as a finger would hold it, so a press
    /// and release that arrive together are still seen by the next snapshot.
    /// </summary>
    static class InputState {
        const int WM_KEYDOWN = 0x100;
        const int WM_KEYUP = 0x101;
        const int WM_LBUTTONDOWN = 0x201;
        const int WM_LBUTTONUP = 0x202;
        const long MinHold = 100;

        static readonly Stopwatch clock = Stopwatch.StartNew();
        static readonly Dictionary<int, bool> down = new Dictionary<int, bool>();
        static readonly Dictionary<int, long> pressedAt = new Dictionary<int, long>();
        static bool registered;

        class MessageFilter : IMessageFilter {
            public bool PreFilterMessage(ref Message m) {
                switch (m.Msg) {
                    case WM_KEYDOWN: SetKey((int)m.WParam & 0xFFFF, true); break;
                    case WM_KEYUP: SetKey((int)m.WParam & 0xFFFF, false); break;
                    case WM_LBUTTONDOWN: SetKey((int)Keys.LButton, true); break;
                    case WM_LBUTTONUP: SetKey((int)Keys.LButton, false); break;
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

        /// <summary>
        /// The mouse's left button is the key Keys.LButton.
        /// </summary>
        public static void SetKey(int keycode, bool isdown) {
            bool d;
            if (isdown && !(down.TryGetValue(keycode, out d) && d)) {
                pressedAt[keycode] = clock.ElapsedMilliseconds;
            }
            down[keycode] = isdown;
        }

        public static bool IsDown(int keycode) {
            bool d;
            long at;
            if (down.TryGetValue(keycode, out d) && d) {
                return true;
            }
            return pressedAt.TryGetValue(keycode, out at) && clock.ElapsedMilliseconds - at < MinHold;
        }
    }
}
