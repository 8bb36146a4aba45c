using System.Windows.Forms;

namespace Belvedex.Input {
    /// <summary>
    /// The mouse, read from the process-wide input state.
    /// </summary>
    public class MouseInput {
        public enum Button {
            LEFT_BTN,
        }

        int seen;
        bool leftLeave;

        public MouseInput() {
            InputState.Register();
            seen = InputState.LeftReleases;
        }

        /// <summary>
        /// The form reads the same process-wide mouse.
        /// </summary>
        public MouseInput(Form form) : this() {
        }

        public void Update() {
            leftLeave = InputState.LeftReleases != seen;
            seen = InputState.LeftReleases;
        }

        public bool IsLeave(Button button) {
            return leftLeave;
        }
    }
}
