/*
 * A lazily created singleton that loads and holds the twelve walking frames of one character kind
 * from a fixed image directory. If a fullset.gif sheet exists, it is cut into a grid of 3 columns
 * and 4 rows; otherwise each frame is loaded from its own file. The TEXTURE order matches the
 * sheet, with each group of three forming one row. So the rows are bottom, left, top and right,
 * and the columns are the base frame, frame 2 and frame 1.
 */
using System;
using Belvedex;
using Belvedex.Draw;
using System.Drawing;

namespace CornerCrash
{
    class KaisyainTexture : CharacterTexture
    {
        /// <summary>
        /// Index of each frame in textureList; MAX is the frame count and sizes the array.
        /// </summary>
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
            MAX,
        }

        private const string icondir = "charimg/icon";

        #region singleton
        protected static KaisyainTexture instance = null;
        public static KaisyainTexture getInstance()
        {
            string imgdir = "charimg/kaisyain";

            if ( instance != null )
            {
                return instance;
            }

            instance = new KaisyainTexture();
            instance.Load(imgdir);
            return instance;
        }
        #endregion

        public static bool IsChangeDirection(KaisyainTexture.TEXTURE now, int past)
        {
            // Uses the static instance, which only getInstance creates, so getInstance must have
            // run first.
            return instance.IsChangeDirection((int)now, past);
        }

        #region load
        protected void Load( string imgdir )
        {
            textureList = new GlTexture[(int)TEXTURE.MAX];
            for ( int i = 0; i < (int)TEXTURE.MAX; i++ )
            {
                textureList[i] = new GlTexture();
            }

            // When both exist, the sheet is used instead of the individual files.
            if ( Util.IsExist( imgdir + "/fullset.gif" ) )
            {
                this.LoadFromBMP( imgdir );
            }
            else
            {
                this.LoadFromFile( imgdir );
            }
        }

        protected void LoadFromFile( string imgdir )
        {
            // top

            textureList[ (int)TEXTURE.TOP ].Load( imgdir + "/top.gif" );
            textureList[ (int)TEXTURE.TOP1 ].Load( imgdir + "/top1.gif" );
            textureList[ (int)TEXTURE.TOP2 ].Load( imgdir + "/top2.gif" );

            // bottom
            textureList[ (int)TEXTURE.BOTTOM ].Load( imgdir + "/bottom.gif" );
            textureList[ (int)TEXTURE.BOTTOM1 ].Load( imgdir + "/bottom1.gif" );
            textureList[ (int)TEXTURE.BOTTOM2 ].Load( imgdir + "/bottom2.gif" );


            // left
            textureList[ (int)TEXTURE.LEFT ].Load( imgdir + "/left.gif" );
            textureList[ (int)TEXTURE.LEFT1 ].Load( imgdir + "/left1.gif" );
            textureList[ (int)TEXTURE.LEFT2 ].Load( imgdir + "/left2.gif" );

            // right

            textureList[ (int)TEXTURE.RIGHT ].Load( imgdir + "/right.gif" );
            textureList[ (int)TEXTURE.RIGHT1 ].Load( imgdir + "/right1.gif" );
            textureList[ (int)TEXTURE.RIGHT2 ].Load( imgdir + "/right2.gif" );

        }

        protected void LoadFromBMP( string imgdir )
        {
            Bitmap fullBitmap = Util.LoadBmp( imgdir + "/fullset.gif" );
            // Uses integer division, so a sheet 100 pixels wide gives 33-pixel columns and its
            // last pixel column is never used.
            int col_part = fullBitmap.Width / 3;
            int row_part = fullBitmap.Height / 4;
            Bitmap bmp = null;
            Graphics g = null;
            Rectangle cloneRect = new Rectangle( 0, 0, col_part, row_part );
            for ( int i = 0; i < 4; ++i )
            {
                for ( int j = 0; j < 3; ++j )
                {
                    bmp = new Bitmap( col_part, row_part );
                    g = Graphics.FromImage( bmp );
                    g.DrawImage( fullBitmap, cloneRect, j * col_part, i * row_part, col_part, row_part, System.Drawing.GraphicsUnit.Pixel );
                    // Row i, column j maps to index i*3+j; for example, row 2 column 1 is index 7,
                    // which is TOP2.
                    textureList[ i * 3 + j ].SetBitmap( bmp );
                    bmp.Dispose();
                    g.Dispose();
                }
            }
            fullBitmap.Dispose();
            // Forces a full garbage collection after the temporary bitmaps are disposed.
            GC.Collect( GC.MaxGeneration );
        }
        #endregion
    }
}
