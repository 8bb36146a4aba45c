/*
 * A lazily created singleton that shows one event image with an opening and closing animation.
 * openWindow(filename) loads the image and resets the height. Each later openWindow() call grows
 * the visible band by 10 pixels until it reaches the full window height, then sets IsOpenComp.
 * Each closeWindow() call shrinks the band by 10 and releases the image at zero. Screen must be
 * set before either animation call draws.
 */
using Belvedex.Draw;

namespace CornerCrash
{
    class EventImageWindow
    {
        Screen2DGl screen;
        GlTexture texture;
        Rect rect;

        /// <summary>
        /// 窓が開ききったか
        /// </summary>
        private bool openwindow_comp;

        /// <summary>
        /// 窓の高さ
        /// </summary>
        private int nowheight;

        private static EventImageWindow instance;

        private EventImageWindow()
        {
            texture = new GlTexture();
            rect = new Rect();
            this.openwindow_comp = false;
            this.nowheight = 0;
        }

        public static EventImageWindow getInstance()
        {
            if (EventImageWindow.instance != null)
            {
                return EventImageWindow.instance;
            }

            EventImageWindow.instance = new EventImageWindow();
            return EventImageWindow.instance;
        }

        public void openWindow(string filename)
        {
            if (texture.Loaded)
            {
                texture.Release();
            }

            texture.Load(filename);
            this.nowheight = 0;
            this.openwindow_comp = false;
        }

        public void openWindow()
        {
            // Does nothing until an image has been loaded.
            if (!texture.Loaded) return;

            if (!openwindow_comp)
            {
                nowheight += 10;
            }
            // Caps the height so the last step lands exactly on the full height.
            if (nowheight > CornerCrashDefine.EVENT_WINDOW_HEIGHT)
            {
                nowheight = CornerCrashDefine.EVENT_WINDOW_HEIGHT;
            }
            // The visible band is centered vertically. If the full height were 200 and nowheight
            // 50, source rows 75 to 125 are drawn at screen y 100 + 75 = 175.
            rect.SetRect(0, (CornerCrashDefine.EVENT_WINDOW_HEIGHT - nowheight) / 2, CornerCrashDefine.EVENT_WINDOW_WIDTH, (CornerCrashDefine.EVENT_WINDOW_HEIGHT - nowheight) / 2 + nowheight);
            screen.Blt(texture, 0, 100 + (CornerCrashDefine.EVENT_WINDOW_HEIGHT - nowheight) / 2, rect);

            if (nowheight == CornerCrashDefine.EVENT_WINDOW_HEIGHT)
            {
                openwindow_comp = true;
            }
        }

        public void closeWindow()
        {
            if (!texture.Loaded) return;

            nowheight -= 10;

            if (nowheight < 0)
            {
                nowheight = 0;
            }
            rect.SetRect(0, (CornerCrashDefine.EVENT_WINDOW_HEIGHT - nowheight) / 2, CornerCrashDefine.EVENT_WINDOW_WIDTH, (CornerCrashDefine.EVENT_WINDOW_HEIGHT - nowheight) / 2 + nowheight);
            screen.Blt(texture, 0, 100 + (CornerCrashDefine.EVENT_WINDOW_HEIGHT - nowheight) / 2, rect);

            // At zero height the texture is released, so further openWindow() or closeWindow()
            // calls do nothing until a new image is loaded.
            if (nowheight == 0)
            {
                this.openwindow_comp = false;
                this.nowheight = 0;
                texture.Release();
            }
        }

        public bool IsOpenComp
        {
            get
            {
                return openwindow_comp;
            }
        }

        public Screen2DGl Screen
        {
            set
            {
                screen = value;
            }
        }
    }
}
