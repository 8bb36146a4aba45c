/*
 * Base for computer-controlled characters. On top of Character it adds a random source, a vision
 * width, a turn flag, a wait counter and a reference to the player. Movement choices go through
 * ChasePlayer, which asks MonitoringPlayer about directions in a fixed order. Here
 * MonitoringPlayer never finds the player, so a subclass must override it for chasing to take
 * effect. ConvDirectionStatic turns a numeric move choice into a direction.
 */
using System;

using Belvedex;
using Belvedex.Draw;
using Belvedex.Ytl;
using Belvedex.Input;

namespace CornerCrash
{
    class ComCharacter : Character
    {
        private enum speedMode
        {
            DEFAULT = 0
        }

        #region	member
        protected Random movernd;

        protected bool isturn;
        protected Character player;

        protected GlTexture[] textureList;
        protected int visionw;

        protected int movewait;
        #endregion

        #region 	basic operations
        protected ComCharacter()
            : base()
        {
            beforeDirection = 0;

            player = null;
            textureList = null;
            // Vision width starts at 112 in both constructors.
            visionw = 112;
        }

        //**************************************
        //  this is constructor
        // 	@param pscreen resourceScreen class.
        // 	@param pmap	Mapclass
        public ComCharacter(Screen2DGl pscreen, BGMap pMap)
            : base(pscreen, pMap)
        {
            mx = my = 0;/* this charactor exist start 0 0*/

            backmvstate = BackMoveSt.NoMove;
            // setMapPosition replaces this generator with one seeded from the position.
            movernd = new Random();
            sprite.enable = true;
            visionw = 112;
            isturn = false;
            movewait = 0;
        }

        public override void setMapPosition(int sx, int sy)
        {
            // Converts a chip column and row into pixels.
            x = sx * BGMap.MAPCHIP_WIDTH;
            y = sy * BGMap.MAPCHIP_HEIGHT;

            // The seed is column times chip width plus row, so the same starting cell always gives
            // the same move sequence. With 32-pixel chips, cell (3, 2) seeds 98.
            movernd = new Random(sx * BGMap.MAPCHIP_WIDTH + sy);
        }

        #endregion

        #region Controled Command

        protected virtual NowDirection ConvDirection(int move)
        {
            return ComCharacter.ConvDirectionStatic(move);
        }

        public static NowDirection ConvDirectionStatic(int move)
        {
            // Values 0 to 3 give the four directions, 4 means stand still, and any other value
            // gives VOID.
            switch (move)
            {
                case 0:
                    return NowDirection.TOP;
                case 1:
                    return NowDirection.BOTTOM;
                case 2:
                    return NowDirection.LEFT;
                case 3:
                    return NowDirection.RIGHT;
                case 4:
                    return NowDirection.NOTHING;
                default:
                    return NowDirection.VOID;
            }
        }

        protected virtual int MonitoringPlayer(NowDirection Direction)
        {
            // A negative result means the player is not seen in that direction; callers treat 0 or
            // more as seen.
            return -1;
        }

        protected virtual NowDirection ChasePlayer()
        {
            // The current direction wins if the player is seen that way. Otherwise the first of
            // top, bottom, left and right that sees the player is chosen, and if none does, the
            // current direction is kept.
            if (MonitoringPlayer(nowdirect) >= 0) return nowdirect;
            else if (MonitoringPlayer(NowDirection.TOP) >= 0) return NowDirection.TOP;
            else if (MonitoringPlayer(NowDirection.BOTTOM) >= 0) return NowDirection.BOTTOM;
            else if (MonitoringPlayer(NowDirection.LEFT) >= 0) return NowDirection.LEFT;
            else if (MonitoringPlayer(NowDirection.RIGHT) >= 0) return NowDirection.RIGHT;

            return nowdirect;
        }
        #endregion
        #region destructor
        public override void Dispose()
        {
            base.Dispose();

            if (textureList != null)
            {
                textureList = null;
            }
        }
        #endregion

    }
}
