using System.Collections.Generic;
using System.Windows.Forms;

namespace Belvedex.Input {
    /// <summary>
    /// Key values as the keyboard source reports them.
    /// </summary>
    public enum KeyCode {
        Z = (int)Keys.Z,
    }

    /// <summary>
    /// Buttons made of keys: 1 up, 2 down, 3 left, 4 right, 5 space; AddKey adds more.
    /// Update takes this instance's snapshot of the keyboard.
    /// </summary>
    public class Key1 {
        readonly Dictionary<int, List<int>> buttons = new Dictionary<int, List<int>>();
        readonly HashSet<int> press = new HashSet<int>();
        readonly HashSet<int> pull = new HashSet<int>();

        public Key1() {
            InputState.Register();
            AddKey(1, 0, (int)Keys.Up);
            AddKey(2, 0, (int)Keys.Down);
            AddKey(3, 0, (int)Keys.Left);
            AddKey(4, 0, (int)Keys.Right);
            AddKey(5, 0, (int)Keys.Space);
        }

        /// <summary>
        /// Device 0 is the keyboard, the only device here.
        /// </summary>
        public void AddKey(int button, int device, int keycode) {
            if (!buttons.ContainsKey(button)) {
                buttons[button] = new List<int>();
            }
            buttons[button].Add(keycode);
        }

        public void Update() {
            pull.Clear();
            foreach (KeyValuePair<int, List<int>> button in buttons) {
                bool now = false;
                foreach (int keycode in button.Value) {
                    now |= InputState.IsDown(keycode);
                }
                if (now && !press.Contains(button.Key)) {
                    pull.Add(button.Key);
                }
                if (now) {
                    press.Add(button.Key);
                } else {
                    press.Remove(button.Key);
                }
            }
        }

        public bool IsPress(int button) {
            return press.Contains(button);
        }

        public bool IsPull(int button) {
            return pull.Contains(button);
        }
    }
}
