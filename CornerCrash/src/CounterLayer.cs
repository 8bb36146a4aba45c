/*
 * Draws a hit-count panel: a fixed header label and, below it, one line per shown character type
 * with its hit count and back-hit count, read live from GameEventMng on each frame. Drawing
 * happens only in the MAIN and EVENT states. RefCounterInit must run for the current stage before
 * DrawLayer, because DrawLayer throws when the key record is missing or was set for another stage.
 */
using Belvedex.System;
using System;
using System.Reflection;

using Belvedex.Draw;

namespace CornerCrash
{
    class CounterLayer : BaseLayer
    {
        /// <summary>
        /// Screen position of the header label; DrawLayer offsets each counter line below it.
        /// </summary>
        private enum DrawPos
        {
            x = 16,
            y = 40,
        } // enum

        // テクスチャ
        private Textures texture;

        // フォント
        private FontRepository fontrp;
        private FontLoader fontldr;
        private Int32 fontwidth;

        // フォント表示桁数
        private Int32 fontcount;

        // カウンター
        Boolean[] IsDispcharTypes = {
            false,	                        // 0：番兵
			false,				// 1：プレイヤー
			true,				// 2：ゾンビ
			true,				// 3：のらねこ
			true,				// 4：あおねこ
			true,				// 5：くろすけ
			false,				// 6：おまわりさん（犬）
			true,				// 7：おまわりさん（上）
            false,				// 8：鵜					
        };

        // スクリーン
        private Screen2DGl screen;

        // カウンター参照
        DataRecord counterrec;

        // 描画するカウンターの参照先ステージ
        private Int32 nowstage;

        public CounterLayer(Screen2DGl pscreen)
        {
            screen = pscreen;

            // フォント
            fontwidth = 16;
            SmartFontLoader fontLoader = new SmartFontLoader();
            // fontwidth is spliced into the definition string, so changing that field changes what
            // is loaded as well as the line spacing in DrawLayer.
            this.fontldr = fontLoader.LoadDefFile("mem:msgothic.ttc, " + fontwidth + ", 0, 0");
            // Each call of the factory returns a new GlTexture for the repository.
            this.fontrp = new FontRepository(() => { return new GlTexture(); });
            this.fontrp.SetLoader(fontldr, 0);

            // ２桁
            fontcount = 2;

            // テクスチャ
            this.texture = new Textures();

            // 表示カウンタ参照
            nowstage = 0;
        } // CounterLayer()


        // カウンタ参照初期化
        public void RefCounterInit(Int32 stage)
        {
            nowstage = stage;
            // Only the first call builds the record; later calls just move nowstage and keep the
            // key set taken from HitCounters.DefKeys at that time.
            if (counterrec == null)
            {
                counterrec = new DataRecord();
                HitCounters hitcounters = GameEventMng.getInstance().HitCounters;
                foreach (var key in hitcounters.DefKeys)
                {
                    // The values stay 0 and are never read here; DrawLayer uses the record only
                    // for its key list.
                    counterrec[key, TypeCode.Int32] = 0;
                } // foreach
            } // if
        } // RefCounterInit() 

        // 描画
        public override void DrawLayer()
        {
            if (GameState.getInstance().State != GameState.Mode.MAIN && GameState.getInstance().State != GameState.Mode.EVENT)
            {
                return;
            } // if

            if (counterrec == null)
            {
                throw new CornerCrashException(this, MethodInfo.GetCurrentMethod(), "カウンターへの参照が設定されていません。");
            }

            // Catches a RefCounterInit call missed on stage change: the stage given there must
            // equal GameState's stage.
            if (nowstage != GameState.getInstance().stage)
            {
                throw new CornerCrashException(this, MethodInfo.GetCurrentMethod(), "参照先のカウンターが現在のステージと異なります。");
            }

            if (texture == null)
            {
                return;
            }

            // フォント設定
            texture = fontrp.GetTexture("ぶつかった回数", 0);

            // フォント表示
            screen.Blt(texture, (Int32)DrawPos.x, (Int32)DrawPos.y);

            // Each label texture is built anew every frame and released right after drawing.
            texture.Release();

            String keyname = "";
            int cnt = 0;

            // キャラクタ参照ループ
            for (int i = 0; i < counterrec.defkeys.Count; i++)
            {
                keyname = counterrec.defkeys[i];
                // 描画するか否かの判定
                if (IsDispcharTypes[CharTypeString.getinstance().getIndex(keyname)] == false)
                {
                    continue;
                }
                // フォント設定
                texture = fontrp.GetTexture(String.Format(CharTypeDispString.getinstance()[keyname] + "（{0," + fontcount +  "}回、後ろから{1," + fontcount + "}回）", GameEventMng.getInstance().RefHitCounters(keyname), GameEventMng.getInstance().RefBackHitCounters(keyname)), 0);

                // フォント表示
                screen.Blt(texture, (Int32)DrawPos.x, (Int32)DrawPos.y + (Int32)(fontwidth * (cnt+1) * 1.5));

                texture.Release();

                cnt++;
            } // for


        } // DrawLayer()

        public override BaseLayer.LayerType Type
        {
            get { return BaseLayer.LayerType.COUNTER; }
        }


    } // class CounterLayer
}
