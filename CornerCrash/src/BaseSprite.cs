/*
 * Draws one texture at an integer position on a Screen2DGl, but only while enable is set. The x
 * and y setters store the position and recompute an on-screen flag from the texture size and the
 * Util window dimensions. Draw(px,py) and Move both go through those setters before drawing.
 * Dispose releases the texture only if it reports itself loaded.
 */
using System;
using Belvedex.Draw;

namespace CornerCrash
{
	/// <summary>
	/// BaseSprite の概要の説明です。
	/// </summary>
	class BaseSprite : IDisposable
	{
        /// <summary>
        /// Top-left blit coordinates. Init writes them directly; other code should go through x/y
        /// so isonscreen is recomputed.
        /// </summary>
        private int _x;
        private int _y;
        private GlTexture texture;
        private Screen2DGl screen;
        
        /// <summary>
        /// Draw is a no-op until this is true, and Init resets it to false, so a new sprite stays
        /// hidden until enabled.
        /// </summary>
        public bool enable;

        /// <summary>
        /// Only the x/y setters recompute this, and only when a texture is set. Init resets it to
        /// false, and setTexture does not recompute it.
        /// </summary>
        private bool isonscreen;
        
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BaseSprite(Screen2DGl prmscreen,GlTexture prmtexture)
        {
            Init(prmscreen,prmtexture);
        }
        
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BaseSprite(Screen2DGl prmscreen)
        {
            Init(prmscreen,null);
        }
        
        /// <summary>
        /// 初期化処理。
        /// </summary>
        public void Init(Screen2DGl prmscreen,GlTexture prmtexture)
        {
            screen = prmscreen;
            texture = prmtexture;
            _x = 0;
            _y = 0;
            enable = false;
            
            isonscreen = false;
        }
        
        /// <summary>
        /// テクスチャを設定
        /// </summary>
        public void setTexture(GlTexture ptexture)
        {
            texture = ptexture;
        }

        /// <summary>
        /// 描画
        /// </summary>
        public void Draw()
        {
            if(enable){
                if(texture == null) {
                    // Thrown only for an enabled sprite; a disabled sprite with no texture
                    // silently draws nothing.
                    throw new CornerCrashException(this, System.Reflection.MethodBase.GetCurrentMethod(), 
                        "テクスチャーへの参照が設定されていません。" );
                }
                screen.Blt(texture,_x,_y);
            }
        }
        
        /// <summary>
        /// 座標を移動した後にスプライトを描画。
        /// </summary>
        public void Draw(int px,int py)
        {
            x = px;
            y = py;
            Draw();
        }
        
        public void Move(int px,int py)
        {
            // Relative move: Move(3,-2) from (10,10) sets (13,8) through the setters, then draws.
            x += px;
            y += py;
            Draw();
        }
        
        /// <summary>
        /// x座標プロパティ
        /// </summary>
        public int x
        {
            get {
                return _x;
            }
            set {
                _x = value;
                // Without a texture the on-screen flag keeps whatever value it had before.
                if(texture == null) return; 
                isonscreen = true;
                // The flag is computed from this axis alone. With width 32, any x from -32 up to
                // WINDOWSCREENWIDTH inclusive counts as on screen, so the result reflects
                // whichever of x or y was assigned last.
                if(_x < -texture.Width) isonscreen = false;
                if(_x > Util.WINDOWSCREENWIDTH) isonscreen = false;
            }
        }
        
        /// <summary>
        /// y座標プロパティ
        /// </summary>
        public int y
        {
            get {
                return _y;
            }
            set {
                _y = value;
                if(texture == null) return; 
                isonscreen = true;
                if(_y < -texture.Height) isonscreen = false;
                if(_y > Util.WINDOWSCREENHEIGHT) isonscreen = false;
            }
        }
        
        /// <summary>
        /// 横幅プロパティ
        /// </summary>
        public int width
        {
            get {
                // Both size properties report 0 when no texture is set.
                if(texture == null) return 0;
                return texture.Width;
            }
        }
        
        /// <summary>
        /// 縦幅プロパティ
        /// </summary>
        public int height
        {
            get {
                if(texture == null) return 0;
                return texture.Height;
            }
        }
        
        /// <summary>
        /// 画面内にあるならtrueを返す
        /// </summary>
        public bool IsOnscreen
        {
            get {
                return isonscreen;
            }
        }
        
        /// <summary>
        /// リソース解放処理
        /// </summary>
        public virtual void Dispose()
        {
            if(texture != null) {
                // An unloaded texture is neither disposed nor cleared, so the reference stays.
                if(texture.Loaded) {
                    texture.Dispose();
                    texture = null;
                }
            }
        }
    }
}
