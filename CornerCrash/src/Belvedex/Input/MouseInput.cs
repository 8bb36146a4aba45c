using System.Windows.Forms;

namespace Belvedex.Input {
    /// <summary>
    /// The mouse, read from the process-wide input state.
    /// </summary>
    public class MouseInput {
        public enum Button {
            LEFT_BTN,
        }

        bool leftDown;
        bool leftLeave;

        public MouseInput() {
            InputState.Register();
        }

        /// <summary>
        /// The form reads the same process-wide mouse.
        /// </summary>
        public MouseInput(Form form) : this() {
        }

        public void Update() {
            bool now = InputState.IsDown((int)Keys.LButton);
            leftLeave = leftDown && !now;
            leftDown = now;
        }

        /// <summary>
        /// True at the Update where the left button was released.
        /// </summary>
        public bool IsLeave(Button button) {
            return leftLeave;
        }
    }
}
