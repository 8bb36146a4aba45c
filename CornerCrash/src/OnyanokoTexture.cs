/*
 * Loads and holds walking frames for the character kinds that share this frame layout. It keeps
 * one instance per image directory in a dictionary, so each directory is loaded once. Frames come
 * either from a fullset.gif sheet cut into 3 columns and 4 rows or from twelve separate files, in
 * the same order as TEXTURE. Every instance also gets a hit icon from the shared icon directory as
 * a thirteenth texture.
 */
using System;
using System.Collections.Generic;
using Belvedex;
using Belvedex.Draw;
using System.Drawing;

namespace CornerCrash
{
    class OnyanokoTexture : CharacterTexture
    {
        public enum TEXTURE
        {
            BOTTOM,
            BOTTOM2,
            BOTTOM1,
            LEFT,
            LEFT2,
            LEFT1,
            TOP,
            TOP2,
            TOP1,
            RIGHT,
            RIGHT2,
            RIGHT1,
            HITICON,
            MAX,
        }

        private const string icondir = "charimg/icon";

        #region singleton(各キャラ画像クラスをディレクトリ名でハッシュ化して管理できるように独自拡張)
        protected static Dictionary<string, OnyanokoTexture> instance = null;
        public static OnyanokoTexture getInstance(string imgdir)
        {
            // The dictionary is created on first use.
            if(instance == null)
            {
                instance = new Dictionary<string, OnyanokoTexture>();
            }

            if(instance.ContainsKey(imgdir))
            {
                return instance[imgdir];
            }
            else
            {
                // A directory not seen before is created and loaded before it is returned. Later
                // calls with the same string reuse it, but a differently written path to the same
                // folder gets its own instance.
                instance[imgdir] = new OnyanokoTexture();
                instance[imgdir].Load(imgdir);
                return instance[imgdir];
            }
        }
        #endregion

        public static bool IsChangeDirection(OnyanokoTexture.TEXTURE now, int past, string imgdir)
        {
            // Looks the directory up directly, so getInstance must already have been called with
            // the same imgdir string, or the lookup fails.
            return instance[imgdir].IsChangeDirection((int)now, past);
        }

        #region load
        protected void Load(string imgdir)
        {
            textureList = new GlTexture[(int)TEXTURE.MAX];
            for (int i = 0; i < (int)TEXTURE.MAX; i++)
            {
                textureList[i] = new GlTexture();
            }

            if (Util.IsExist(imgdir + "/fullset.gif"))
            {
                this.LoadFromBMP(imgdir);
            }
            else
            {
                this.LoadFromFile(imgdir);
            }

            // HITICON is loaded on both paths; the sheet loop fills only indexes 0 to 11.
            textureList[(int)TEXTURE.HITICON].Load(icondir + "/hit.gif");
        }

        protected void LoadFromFile(string imgdir)
        {
            // top

            textureList[(int)TEXTURE.TOP].Load(imgdir + "/top.gif");
            textureList[(int)TEXTURE.TOP1].Load(imgdir + "/top1.gif");
            textureList[(int)TEXTURE.TOP2].Load(imgdir + "/top2.gif");

            // bottom
            textureList[(int)TEXTURE.BOTTOM].Load(imgdir + "/bottom.gif");
            textureList[(int)TEXTURE.BOTTOM1].Load(imgdir + "/bottom1.gif");
            textureList[(int)TEXTURE.BOTTOM2].Load(imgdir + "/bottom2.gif");


            // left
            textureList[(int)TEXTURE.LEFT].Load(imgdir + "/left.gif");
            textureList[(int)TEXTURE.LEFT1].Load(imgdir + "/left1.gif");
            textureList[(int)TEXTURE.LEFT2].Load(imgdir + "/left2.gif");

            // right

            textureList[(int)TEXTURE.RIGHT].Load(imgdir + "/right.gif");
            textureList[(int)TEXTURE.RIGHT1].Load(imgdir + "/right1.gif");
            textureList[(int)TEXTURE.RIGHT2].Load(imgdir + "/right2.gif");

        }

        protected void LoadFromBMP(string imgdir)
        {
            Bitmap fullBitmap = Util.LoadBmp(imgdir + "/fullset.gif");
            // Frame size is the sheet size divided by 3 and by 4 with integer division, so
            // leftover edge pixels are dropped.
            int col_part = fullBitmap.Width / 3;
            int row_part = fullBitmap.Height / 4;
            Bitmap bmp = null;
            Graphics g = null;
            Rectangle cloneRect = new Rectangle(0, 0, col_part, row_part);
            for (int i = 0; i < 4; ++i)
            {
                for (int j = 0; j < 3; ++j)
                {
                    bmp = new Bitmap(col_part, row_part);
                    g = Graphics.FromImage(bmp);
                    g.DrawImage(fullBitmap, cloneRect, j * col_part, i * row_part, col_part, row_part, System.Drawing.GraphicsUnit.Pixel);
                    // Row i, column j goes to index i*3+j; row 3 column 2 gives 11, which is
                    // RIGHT1.
                    textureList[i * 3 + j].SetBitmap(bmp);
                    bmp.Dispose();
                    g.Dispose();
                }
            }
            fullBitmap.Dispose();
            // Forces a full garbage collection once the sheet and the temporary bitmaps are
            // disposed.
            GC.Collect(GC.MaxGeneration);
        }
        #endregion
    }
}
