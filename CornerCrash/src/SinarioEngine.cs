/*
 * Runs a scenario script: a single instance loads a UTF-8 text file from the sinario directory,
 * walks it character by character, executes bracketed tags through SinarioTag and appends the
 * other characters to a message buffer drawn in a window at the bottom of the screen. GenInstance
 * must be called once before getInstance; the constructor builds graphics, sound, font and input
 * objects, then calls Init and SectionInit so start.txt is loaded from its beginning. Start runs
 * the first fetch, and each Control call handles one frame: a space press or left-button release
 * sets fetch, and Exec then shows text one character per frame until Break or a full window stops
 * it. Two layer sets, fore and back, are composited into textures; a fade request blends the back
 * composite over the fore one and then swaps the two sets.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

using Belvedex.Draw;
using Belvedex.Ytl;
using Belvedex.System;
using Belvedex.Input;
using Belvedex.Sound;
using Belvedex.Math;
using Belvedex.Timer;

namespace CornerCrash
{
    class SinarioEngine
    {
        /// <summary>
        /// Root directory for scenario files; getSinario joins it with curSinario.file.
        /// </summary>
        private const string dirname = "sinario";
        /// <summary>
        /// The number of frames the text fetch waits; Init, Start and Control reset waittime to it.
        /// </summary>
        private const int waitmax = 6;

        // メッセージ文(セリフ)表示のためだけの変数
        private FpsLayer fpsLayer;
        /// <summary>
        /// Renders a string into a texture with the loader registered in slot 0; Control asks it
        /// for one texture per displayed line.
        /// </summary>
        private FontRepository fontrp;
        private FontLoader fontldr;
        private Key1 key;
        private MouseInput mouse;
        /// <summary>
        /// Holds only the line texture being drawn; Control replaces it for each line and releases
        /// it right after the blit.
        /// </summary>
        private Textures msgtexture;
        private GlTexture msgwintexture;
        private Sound soundplayer;
        private Sound bgmplayer;
        /// <summary>
        /// File name, without the bgm/ prefix, of the music last started by InBGM or PlayBGM;
        /// OutBGM and StopBGM set it to null, and ResumeLayer restarts it when it is not null.
        /// </summary>
        private string bgmname;

        // レイヤ関連
        private Screen2DGl screen;
        /// <summary>
        /// Texture of the composited fore layers; every change to forelayers is followed by Release
        /// and SetBitmap so the screen shows the new composite.
        /// </summary>
        private GlTexture forepage;
        /// <summary>
        /// Loaded only while a fade runs: the fade requests fill it from the back composite and
        /// DrawLayer releases it at full alpha, so its Loaded state is the fade-in-progress test
        /// used by TransWait, the fade requests, getBlendAlpha and DrawLayer.
        /// </summary>
        private GlTexture backpage;
        private ImageLayers forelayers;
        private ImageLayers backlayers;

        // フェードイン／フェードアウト用
        private GameTimer transTimer;
        /// <summary>
        /// Length of the current fade, compared with transTimer.Time by getBlendAlpha.
        /// </summary>
        private int transtime;
        // トランジション処理中：true, 処理停止：false
        private bool istranswait;
        // サウンド処理中：true, 処理停止：false
        private bool issoundwait;
        /// <summary>
        /// Reset to waitmax on each start and each accepted press, and counted down once per drawn
        /// frame in Control.
        /// </summary>
        private int waittime;

        // 自分自身のインスタンス
        private static SinarioEngine instance;

        // シナリオ情報
        private int curtxtpnt;
        /// <summary>
        /// Characters on the current display line; Exec wraps when it reaches the per-line limit,
        /// and a value of 0 marks a line start for the ';' rule.
        /// </summary>
        private int fontcnt;
        /// <summary>
        /// Number of newline characters in disptxt; Exec stops fetching once it reaches
        /// CornerCrashDefine.MSG_WINDOW_LINECNT, and Control drops one line before the next fetch.
        /// </summary>
        private int linecnt;

        // スタック
        private CurrentSinario curSinario;
        /// <summary>
        /// Records pushed by findSection, each with pnt set at the end of its section, and also
        /// handed to SinarioTag.Exec by reference; Exec pops one when it reaches the end of the
        /// text and resumes at its pnt.
        /// </summary>
        private Stack<CurrentSinario> sinariostack;

        // 次の文字列取得フラグ
        private bool fetch;
        // 処理終了フラグ
        private bool exit;
        // fetch中断フラグ
        private bool isbreak;
        // 実行フラグ
        private bool enable;
        // レジューム要求
        private bool resumeReq;

        // 表示用文字列バッファ
        private StringBuilder disptxt;
        /// <summary>
        /// Value placed in the font definition string and also used for layout: wrap width, left
        /// margin, first-row offset and the 1.5 times row spacing, so changing it keeps them in
        /// step.
        /// </summary>
        private int fontwidth;

        // キャラクタ定義用
        public static char spacech;
        /// <summary>
        /// These separator characters are static but assigned only in the constructor, so until the
        /// instance exists they hold '\0' and the parsers would compare against that.
        /// </summary>
        public static char tabch;
        public static char stagch;   // タグ開始/セクション開始（’[‘）のこと
        public static char etagch;   // タグ終了/セクション終了（’]’）のこと
        public static char dquote;
        public static char escape;

        /// <summary>
        /// Selects the layer set a call works on: Fore is the one on screen, Back is the one a fade
        /// brings in.
        /// </summary>
        public enum Page
        {
            Back,
            Fore
        }

        /// <summary>
        /// Private so that only GenInstance creates the engine. Builds the textures, both sound
        /// players at volume 0.3, the layer sets, a 30 fps frame timer, the font and input, sets
        /// the parser characters, then runs Init and SectionInit so start.txt is loaded and
        /// positioned before the first Start.
        /// </summary>
        private SinarioEngine(Screen2DGl pscreen)
        {
            this.curSinario = new CurrentSinario();
            this.sinariostack = new Stack<CurrentSinario>();

            this.screen = pscreen;

            // メッセージ文（セリフ）表示用
            this.msgtexture = new Textures();
            this.msgwintexture = new GlTexture();

            this.soundplayer = new Sound();
            this.soundplayer.Volume = 0.3f;
            this.bgmplayer = new Sound();
            this.bgmplayer.Volume = 0.3f;

            // レイヤ用
            this.forepage = new GlTexture();
            this.backpage = new GlTexture();

            // レイヤ初期化
            Graphics g;
            {
                // ForePageの初期化
                Bitmap bmp = new Bitmap(Util.WINDOWSCREENWIDTH, Util.WINDOWSCREENHEIGHT);
                // Both pages start from a window-sized bitmap with a black rectangle outline; only
                // the fore one becomes a texture, so backpage stays unloaded and no fade is
                // running.
                g = Graphics.FromImage(bmp);
                g.DrawRectangle(new Pen(Color.Black), 0, 0, bmp.Width, bmp.Height);
                this.forepage.SetBitmap(bmp);
                g.Dispose();
                g = null;

                Bitmap backbmp = new Bitmap(Util.WINDOWSCREENWIDTH, Util.WINDOWSCREENHEIGHT);
                g = Graphics.FromImage(backbmp);
                g.DrawRectangle(new Pen(Color.Black), 0, 0, backbmp.Width, backbmp.Height);
                g.Dispose();
                g = null;

                this.forelayers = new ImageLayers(bmp);
                this.backlayers = new ImageLayers(backbmp);
            }

            // フレーム時間（FPS)を設定
            {
                FpsTimer ftm = new FpsTimer();
                ftm.Fps = 30;

                // Control waits on this timer each frame and skips drawing when it reports
                // ToBeSkip.
                this.fpsLayer = new FpsLayer(ftm);
            }

            // フェードイン／フェードアウトのタイマー
            this.transTimer = new GameTimer();
            this.transTimer.Time = 0;
            this.transtime = 0;
            this.istranswait = false;
            this.issoundwait = false;

            this.fetch = false;
            this.exit = false;
            this.isbreak = false;
            this.resumeReq = false;

            this.fontwidth = 24;

            //デフォルトのフォント
            this.fontldr = new SmartFontLoader().LoadDefFile(
                String.Concat("mem:msgothic.ttc, ", fontwidth, ", 0, 0"));
            this.fontrp = new FontRepository(delegate { return new GlTexture(); });
            // Registers the loader in slot 0, the slot Control passes to GetTexture.
            this.fontrp.SetLoader(fontldr, 0);

            this.key = new Key1();

            // SDLのマウスイベントはX11依存なので
            // Linux下でSDL_FOREGROUNDオプションを指定すると
            // SendEventが動作しなくなってしまう
            if (Platform.IsLinux)
            {
                this.mouse = new MouseInput();
            }
            else
            {
                this.mouse = new MouseInput(FormInfo.getInstance().Get());
            }

            spacech = ' ';
            tabch = '\t';
            stagch = '[';
            etagch = ']';
            dquote = '"';
            escape = '\\';

            // Init leaves the text unloaded; SectionInit must follow to read the file and find the
            // start position.
            this.Init();
            this.SectionInit();
        }

        /// <summary>
        /// Puts the engine back at the start of start.txt: clears the section name, the stack, the
        /// text buffer, counters and flags, re-enables the engine and clears the layers. It does
        /// not read the file, so SectionInit must be called afterwards, before Start.
        /// </summary>
        public void Init()
        {
            this.curSinario.file = "start.txt";
            this.curSinario.section = "";

            this.disptxt = new StringBuilder("");

            this.sinariostack.Clear();

            this.curtxtpnt = 0;
            this.fontcnt = 0;
            this.linecnt = 0;
            this.waittime = waitmax;

            this.fetch = false;
            this.exit = false;
            this.isbreak = false;
            this.enable = true;
            this.istranswait = false;
            this.issoundwait = false;
            this.resumeReq = false;

            this.LayerInit();
        }

        //
        // このエンジン終了
        //
        public void Exit()
        {
            // Setting exit makes Exec stop at its next check. Releasing backpage ends any running
            // fade, and the timer is paused and zeroed so a later fade starts from zero.
            this.exit = true;

            if (this.backpage.Loaded)
            {
                this.backpage.Release();
            }
            // Stops every sound channel if either player holds data, then frees each loaded
            // player.
            if (this.soundplayer.Loaded || this.bgmplayer.Loaded)
            {
                Sound.StopAll();
            }
            if (this.soundplayer.Loaded)
            {
                this.soundplayer.Release();
            }
            if (this.bgmplayer.Loaded)
            {
                this.bgmplayer.Release();
            }

            this.transTimer.Pause();
            this.transTimer.Time = 0;

            this.istranswait = false;
            this.issoundwait = false;
        }

        //
        // 処理中断
        //
        public void Break()
        {
            // Stops text fetching: isbreak makes Exec return at its next loop check, saving the
            // position, and fetch false keeps Control from calling Exec again until the next
            // press.
            this.fetch = false;
            this.isbreak = true;
        }

        // トランジション完了待ち
        public void TransWait()
        {
            // Has effect only while a fade runs; istranswait then blocks the space and mouse
            // inputs in Control until DrawLayer completes the fade.
            if (!this.backpage.Loaded)
            {
                return;
            }

            this.Break();
            this.istranswait = true;
        }

        // 音再生が終了するまで待ち
        public void SoundWait()
        {
            // Has effect only while a sound effect plays; Control clears issoundwait once the
            // player stops, which lets input fetch text again.
            if (!soundplayer.IsPlaying())
            {
                return;
            }
            this.Break();
            this.issoundwait = true;
        }

        //
        // 改行処理
        //
        public void SetLF()
        {
            // Ends the display line. Reaching MSG_WINDOW_LINECNT lines makes Exec stop, and the
            // next press in Control drops the oldest line.
            this.disptxt.Append("\n");
            this.linecnt++;
            this.fontcnt = 0;
        }

        //
        // BGM関連
        //
        public void InBGM(string filename, int time)
        {
            // Remembered without the bgm/ prefix so ResumeLayer can restart the same file.
            this.bgmname = filename;

            filename = FileSys.ConcatPath("bgm/", filename);

            this.bgmplayer.Load(filename, -1);
            // Starts the music with a fade over time; ResumeLayer passes 1000 here.
            this.bgmplayer.PlayFade(time);
        }
        public void OutBGM(int time)
        {
            // Clearing bgmname keeps ResumeLayer from restarting music that was faded out.
            Sound.FadeMusic(time);
            this.bgmname = null;
        }
        public void PlayBGM(string filename)
        {
            this.bgmname = filename;

            filename = FileSys.ConcatPath("bgm/", filename);

            this.bgmplayer.Load(filename, -1);
            this.bgmplayer.Play();
        }
        public void StopBGM()
        {
            Sound.StopMusic();
            this.bgmname = null;
        }

        //
        // サウンド関連
        //
        public void PlaySound(string filename)
        {
            // Sound effects live under sound/; Control releases this player once it stops playing.
            filename = FileSys.ConcatPath("sound/", filename);

            this.soundplayer.Load(filename);
            this.soundplayer.Play();
        }
        public void StopSound()
        {
            soundplayer.Stop();
        }

        //
        // レイヤー関連
        //
        // レイヤ初期化（forepageだけすべてクリアしないといけないみたい）
        public void LayerInit()
        {
            this.forepage.Release();
            this.forelayers.Clear();
            this.backlayers.Clear();

            // Also drops any pending resume, so ResumeReq reads false.
            this.resumeReq = false;
        }

        // レイヤ情報保存
        public void SaveLayer()
        {
            // Saves both sets and raises resumeReq, which the ResumeReq property exposes until
            // ResumeLayer or LayerInit clears it.
            this.forelayers.Save();
            this.backlayers.Save();

            this.resumeReq = true;
        }

        // レイヤ情報復帰
        public void ResumeLayer()
        {
            Graphics g;

            // The fore set gets a new window-sized base bitmap with a black outline before it is
            // restored, and the fore texture is then rebuilt from the restored set.
            Bitmap bmp = new Bitmap(Util.WINDOWSCREENWIDTH, Util.WINDOWSCREENHEIGHT);
            g = Graphics.FromImage(bmp);
            g.DrawRectangle(new Pen(Color.Black), 0, 0, bmp.Width, bmp.Height);

            forelayers.setBmp(bmp);

            g.Dispose();
            g = null;

            this.forelayers.Resume();
            this.forepage.Release();
            this.forepage.SetBitmap(this.forelayers.getImage());

            this.backlayers.Resume();

            // Music that was playing before is restarted through InBGM with a fade time of 1000.
            if (this.bgmname != null)
            {
                this.InBGM(this.bgmname, 1000);
            }

            this.resumeReq = false;
        }

        // レイヤ描画
        public void LoadLayer(string key, string imagepath, int x, int y, Page page)
        {
            // Image paths are relative to sinario/image/.
            imagepath = FileSys.ConcatPath("sinario/image/", imagepath);

            if (page == Page.Fore)
            {
                // An existing key keeps its place and only gets a new position and image; a new
                // key is added.
                if (this.forelayers.IsSet(key))
                {
                    this.forelayers[key].x = x;
                    this.forelayers[key].y = y;
                    this.forelayers[key].LoadImage(imagepath);
                }else
                {
                    this.forelayers.Add(key, new ImageLayerInfo(imagepath, x, y));
                }

                // The fore texture is rebuilt at once so the change shows on the next drawn frame.
                this.forepage.Release();
                this.forepage.SetBitmap(this.forelayers.getImage());

            }
            else
            {
                if (this.backlayers.IsSet(key))
                {
                    this.backlayers[key].x = x;
                    this.backlayers[key].y = y;
                    this.backlayers[key].LoadImage(imagepath);
                }
                else
                {
                    this.backlayers.Add(key, new ImageLayerInfo(imagepath, x, y));
                }
                // The back set is only marked for update; its composite is read later, by
                // FadeinRequest or through FlipLayer once it becomes the fore set.
                this.backlayers.UpdateRequest();
            }
        }

        // 全レイヤ削除
        public void ClearLayers(Page page)
        {
            if (page == Page.Fore)
            {
                this.forelayers.Clear();
                this.forepage.Release();
                this.forepage.SetBitmap(this.forelayers.getImage());
            }
            else
            {
                this.backlayers.Clear();
            }
        }

        // 指定レイヤ削除
        public void ClearLayer(string key, Page page)
        {
            if (page == Page.Fore)
            {
                // A missing key is ignored, and the texture is rebuilt only when a layer was
                // removed.
                if (this.forelayers.IsSet(key))
                {
                    this.forelayers.Remove(key);

                    this.forepage.Release();
                    this.forepage.SetBitmap(this.forelayers.getImage());
                }
            }
            else
            {
                if (this.backlayers.IsSet(key))
                {
                    this.backlayers.Remove(key);
                }
            }
        }

        // backからforeへ、もしくはforeからbackへコピー
        public void CopyLayer(Page dst)
        {
            // The destination is replaced by a new ImageLayers built from the source set; only the
            // fore direction rebuilds a texture.
            if (dst == Page.Fore)
            {
                this.forelayers = new ImageLayers(this.backlayers);
                this.forepage.Release();
                this.forepage.SetBitmap(this.forelayers.getImage());
            }
            else
            {
                this.backlayers = new ImageLayers(this.forelayers);
            }
        }

        // フェードイン要求（time:トランジション時間[ms]）
        public void FadeinRequest(int time)
        {
            // Only one fade may run: a loaded backpage means one is in progress, and a second
            // request throws. Loading backpage from the back composite is what starts the fade;
            // DrawLayer then blends it over the fore page and swaps the sets when it finishes.
            if (this.backpage.Loaded)
            {
                throw new CornerCrashException(this, System.Reflection.MethodBase.GetCurrentMethod(),
                    "フェードインorフェードアウト実行中に、新たなフェードイン要求が発行されました。");
            }

            // トランジション画面の作成
            this.backpage.SetBitmap(this.backlayers.getImage());

            // トランジションの作成
            this.transtime = time;
            // The fade runs from now. A time of 0 ends it at the first advance of the timer.
            this.transTimer.Reset();
        }

        // フェードアウト要求（time:トランジション時間[ms]）
        public void FadeoutRequest(int time)
        {
            if (this.backpage.Loaded)
            {
                throw new CornerCrashException(this, System.Reflection.MethodBase.GetCurrentMethod(),
                    "フェードインorフェードアウト実行中に、新たなフェードアウト要求が発行されました。");
            }

            // トランジション画面の作成
            this.backlayers.Clear();
            // The back set is emptied first, so the fade goes toward the composite of no layers
            // and the swap at the end leaves the fore set empty.
            this.backpage.SetBitmap(this.backlayers.getImage());

            // トランジションの作成
            this.transtime = time;
            this.transTimer.Reset();
        }

        // トランジション処理
        private int getBlendAlpha()
        {
            // Returns 255 when no fade runs. Otherwise alpha grows linearly with elapsed time and
            // is capped at 255: a transtime of 1000 with Time at 400 gives 400*255/1000 = 102, and
            // Time at 1200 gives 306, capped to 255. A transtime of 0 jumps to 255 as soon as Time
            // is above 0.
            if (!this.backpage.Loaded)
            {
                return 255;
            }

            int alpha = 0;
            if (this.transTimer.Time > 0)
            {
                alpha = this.transtime > 0 ? this.transTimer.Time * 255 / this.transtime : 255;
            }
            if (alpha > 255)
            {
                alpha = 255;
            }
            return alpha;
        }

        // レイヤ描画
        private void DrawLayer()
        {
            // The fore page is always drawn first; the fading page is then drawn over it with the
            // current alpha.
            this.screen.Blt(this.forepage);
            if (!this.backpage.Loaded)
            {
                return;
            }

            // トランジションを作成
            int alpha = this.getBlendAlpha();
            this.TransTexture(alpha);

            // Full alpha ends the fade: backpage is released so the fade test turns false, the
            // sets are swapped so the faded-in picture becomes the fore page, the timer is stopped
            // and zeroed, and input is unblocked.
            if (alpha == 255)
            {
                this.backpage.Release();
                FlipLayer();
                this.transTimer.Pause();
                this.transTimer.Time = 0;

                this.istranswait = false;
            }
        }

        private void TransTexture(int alpha)
        {
            int r, g, b, a;
            // Only the alpha of the current color is replaced for this blit, and the previous
            // color is restored so the message window and text drawn later are not faded.
            this.screen.GetColor(out r, out g, out b, out a);

            this.screen.SetColor(r, g, b, alpha);
            this.screen.Blt(this.backpage);
            this.screen.SetColor(r, g, b, a);
        }

        private void FlipLayer()
        {
            // Swaps the set references, rebuilds the fore texture from what was the back set and
            // marks the new back set for update.
            ImageLayers tmp = this.forelayers;

            this.forelayers = this.backlayers;
            this.backlayers = tmp;

            this.forepage.Release();
            this.forepage.SetBitmap(this.forelayers.getImage());
            this.backlayers.UpdateRequest();
        }

        //
        // シングルトン用メソッド
        //
        public static void GenInstance(Screen2DGl pscreen)
        {
            // A second call throws, so the engine is created once.
            if (instance != null) {
                throw new CornerCrashException(instance, System.Reflection.MethodBase.GetCurrentMethod(),
                    "インスタンスはすでに生成済みです。");
            }
            instance = new SinarioEngine(pscreen);
        }

        public static SinarioEngine getInstance()
        {
            // Throws until GenInstance has run.
            if (instance == null)
            {
                throw new CornerCrashException("SinarioEngineのインスタンスが生成されていません。。");
            }
            return instance;
        }

        // シナリオファイル読み込み（UTF-8限定）
        private String getSinario()
        {
            // Reads curSinario.file under the sinario directory as bytes and decodes them through
            // Util.CnvByteArrayToUTF8Str; a missing file throws.
            String path = FileSys.ConcatPath(SinarioEngine.dirname, this.curSinario.file);

            // シナリオ管理ファイルが見つからない場合
            if (!Util.IsExist(path))
            {
                throw new CornerCrashException(this, System.Reflection.MethodBase.GetCurrentMethod(),
                    "シナリオファイル " + path + "が見つかりません。");
            }

            byte[] ary = null;
            if (Util.IsExist(path))
            {
                ary = FileSys.Read(path);
            }

            return Util.CnvByteArrayToUTF8Str(ary);
        }

        // シナリオファイルのタグ読み込み（パーサー）
        private int ParseTag(int index, out String name, out Dictionary<String, String> elm)
        {
            // index points just past '['. The name runs up to the first space, tab or ']'; an
            // empty name or no terminator before the end of the text throws. Attributes follow as
            // key=value pairs until ']', and the return value is the index of that ']'. For
            // example, img file="a b.png" x=10] gives the name img and the pairs file = a b.png
            // and x = 10.
            String tag_nam = "";
            int co = index;
            Dictionary<String, String> tag_elm = new Dictionary<string, string>();

            int i = index;
            // 最初のスペース、もしくは「]」を検索する
            for (; i < this.curSinario.sinario.Length; i++)
            {
                if (this.curSinario.sinario[i] == SinarioEngine.spacech ||
                    this.curSinario.sinario[i] == SinarioEngine.tabch ||
                    this.curSinario.sinario[i] == SinarioEngine.etagch)
                {
                    break;
                }
            }
            // インデックスに変化が無い＝空のタグ
            if (i == index)
            {
                throw new CornerCrashException(this, System.Reflection.MethodBase.GetCurrentMethod(), "タグ名が空です。");
            }
            // for文のループを最後まで終えた場合（]が見つからなかった）
            if (i >= this.curSinario.sinario.Length)
            {
                throw new CornerCrashException(this, System.Reflection.MethodBase.GetCurrentMethod(), "タグが閉じられていません。");
            }

            tag_nam = this.curSinario.sinario.Substring(index, i - index);
            index = i; // この時点での i は、スペースの検索のために収集した字句の捜索終了地点

            Debug.LOGPRINT(this, System.Reflection.MethodBase.GetCurrentMethod(), "タグ名 : " + tag_nam);

            String elm_tmp = "";
            String elm_val = "";
            int end = 0;
            // =以降のパラメータだけを収集していく。
            for (end = index; end < this.curSinario.sinario.Length; end++)
            {
                if (this.curSinario.sinario[end] == SinarioEngine.etagch)
                {
                    break; // 「]」を見つけたらそこでさようなら
                }

                // スペースとタブは読み飛ばす。
                if (this.curSinario.sinario[end] == SinarioEngine.spacech ||
                    this.curSinario.sinario[end] == SinarioEngine.tabch)
                {
                    continue;
                }
                // =を見つける（無ければ異常データ）
                if ((i = this.curSinario.sinario.IndexOf('=', end)) == -1 || i > this.curSinario.sinario.IndexOf(SinarioEngine.etagch, end))
                {
                    // Reached when no '=' remains before the closing ']'.
                    throw new CornerCrashException(this, System.Reflection.MethodBase.GetCurrentMethod(), "タグ名" + tag_nam + "のパラメータの区切り記号が見つかりません。");
                }
                // =より前を elm_tmp に
                elm_tmp = this.curSinario.sinario.Substring(end, i - end);
                // パラメータの展開
                end = i + 1;
                // The key is everything from the first non-blank character to '=', so blanks
                // before '=' stay in the key, and a repeated key keeps its last value. co comes
                // back at the closing quote or at the character that ended an unquoted value, and
                // the loop's increment moves past it.
                elm_val = ParseTagPrm(end, out co);
                // パラメータを連想配列に保存
                tag_elm[elm_tmp] = elm_val;
                // タグの次からの続きから走査していく
                end = co;

                Debug.LOGPRINT(this, System.Reflection.MethodBase.GetCurrentMethod(), "属性名 : " + elm_tmp + "=" + elm_val);

                // ”]”だったら終わり
                if (this.curSinario.sinario[end] == SinarioEngine.etagch)
                {
                    break;
                }
            }

            name = tag_nam;
            elm = tag_elm;

            return end;
        }

        // シナリオファイルのタグのパラメータ部を解析
        // （ダブルクォートに含まれている文字列はパラメータとして認識する）
        private String ParseTagPrm(int index, out int newindex)
        {
            // index points just past '='. A quoted value runs to the next unescaped double quote,
            // where a backslash before a quote yields a quote and a doubled backslash yields one
            // backslash; any other escaped character, or a missing closing quote, throws, and
            // newindex is the closing quote. An unquoted value runs to the next space, tab or ']',
            // which newindex points at; reaching the end of the text throws. For example "a\"b"
            // yields a"b.
            StringBuilder tag_param = new StringBuilder("");
            int cp = 0;

            newindex = index;
            cp = index;
            if (this.curSinario.sinario[index] == SinarioEngine.dquote)
            {
                // cp marks the start of text not yet copied; each escape copies the text before
                // it, appends the escaped character and moves cp past the pair.
                cp++;
                index++;
                for (int i = index; i < this.curSinario.sinario.Length; i++)
                {
                    if (this.curSinario.sinario[i] == SinarioEngine.escape)
                    {
                        if (this.curSinario.sinario[i + 1] == SinarioEngine.dquote)
                        {
                            tag_param.Append(this.curSinario.sinario.Substring(cp, (i - cp)));
                            tag_param.Append(SinarioEngine.dquote);

                            // ダブルクォートの後の文字列の解析は済んでいるのでスキップ
                            i++;

                            // 最初からやり直し
                            cp = i + 1;
                        }
                        else if (this.curSinario.sinario[i + 1] == SinarioEngine.escape)
                        {
                            tag_param.Append(this.curSinario.sinario.Substring(cp, (i - cp)));
                            tag_param.Append(SinarioEngine.escape);

                            // エスケープ文字の後の文字列の解析は済んでいるのでスキップ
                            i++;
                            cp = i + 1;
                        }
                        else
                        {
                            throw new CornerCrashException(this, System.Reflection.MethodBase.GetCurrentMethod(),
                                "エスケープ文字に続く文字" + this.curSinario.sinario[i + 1] + "は不正です。");
                        }
                        continue;
                    }
                    // ダブルクォートの終了記号を検出
                    else if (this.curSinario.sinario[i] == SinarioEngine.dquote)
                    {
                        tag_param.Append(this.curSinario.sinario.Substring(cp, (i - cp)));
                        newindex = i;

                        return tag_param.ToString();
                    }
                }
                throw new CornerCrashException(this, System.Reflection.MethodBase.GetCurrentMethod(), "ダブルクォートが閉じられていません。");
            }

            // An unquoted value cannot contain blanks or ']'.
            for (cp = index; cp < this.curSinario.sinario.Length; cp++)
            {
                if (this.curSinario.sinario[cp] == SinarioEngine.spacech ||
                    this.curSinario.sinario[cp] == SinarioEngine.tabch ||
                    this.curSinario.sinario[cp] == SinarioEngine.etagch)
                {
                    break;
                }
            }
            // for文のループを最後まで終えた場合
            if (cp >= this.curSinario.sinario.Length) {
                throw new CornerCrashException(this, System.Reflection.MethodBase.GetCurrentMethod(), "タグが閉じられていません。");
            }

            newindex = cp;
            return this.curSinario.sinario.Substring(index, (cp - index));
        }

        // セクションの終了位置を検索
        public int findEndSection(int i)
        {
            // i is a position after the opening section tag's '['. nest starts at 1 for that
            // section; each nested tag starting with "section " or a section name followed by a
            // tab must have a name and adds 1, and each tag starting with endsection subtracts 1.
            // The result is the index findTagEnd gives for the tag that brings nest to 0. For
            // example, after the '[' of section a in [section name=a][section
            // name=b][endsection][endsection], nest goes 2, 1, 0 and the second endsection is
            // used.
            int nest = 1;
            int ind = i;

            for (; i < this.curSinario.sinario.Length; i++)
            {
                // Running out of '[' before nest reaches 0 throws.
                if ((ind = this.curSinario.sinario.IndexOf(SinarioEngine.stagch, i)) == -1)
                {
                    throw new CornerCrashException(this, System.Reflection.MethodBase.GetCurrentMethod(),
                        "セクションの終わりが見つかりませんでした。");
                }

                i = ind;
                if (this.curSinario.sinario.Substring(i + 1, ("section".Length + 1)) == "section " ||
                    this.curSinario.sinario.Substring(i + 1, ("section".Length + 1)) == "section\t")
                {
                    // ネストしているのでパース
                    String tmpkey;
                    Dictionary<String, String> tmpval;
                    ParseTag(i, out tmpkey, out tmpval);

                    if (!tmpval.ContainsKey("name"))
                    {
                        throw new CornerCrashException(this, System.Reflection.MethodBase.GetCurrentMethod(),
                            "セクション名がないタグがあります。");
                    }
                    nest++;
                }
                else if (this.curSinario.sinario.Substring((i + 1), "endsection".Length) == "endsection")
                {
                    nest--;
                }
                i = SinarioTag.findTagEnd(i + 1, this.curSinario.sinario);

                if (nest == 0)
                {
                    return i;
                }
            }
            throw new CornerCrashException(this, System.Reflection.MethodBase.GetCurrentMethod(),
                "セクションの終わりが見つかりませんでした。");
        }

        // 指定セクションの開始位置を検索
        private int findSection(String section)
        {
            // An empty name means the whole file and returns 0 without touching the stack.
            if (section == "")
            {
                return 0;
            }
            if (section[0] == SinarioEngine.stagch)
            {
                throw new CornerCrashException(this, System.Reflection.MethodBase.GetCurrentMethod(),
                    "「[」で始まるセクション名は使用できません。");
            }

            int ind = 0;
            String tmpkey;
            Dictionary<String, String> tmpval;

            // Walks tag by tag from the start of the text, skipping each non-matching tag with
            // findTagEnd; falling off the end or running out of '[' throws.
            for (int i = 0; i < this.curSinario.sinario.Length; i++)
            {
                if ((ind = this.curSinario.sinario.IndexOf(SinarioEngine.stagch, i)) == -1)
                {
                    throw new CornerCrashException(this, System.Reflection.MethodBase.GetCurrentMethod(),
                        "セクション名がないタグがあります。");
                }

                i = ind;

                // セクションが開始する条件＝「[section 」もしくは「[section\t」で始まっている
                if (this.curSinario.sinario.Substring(i + 1, ("section".Length + 1)) == "section " ||
                    this.curSinario.sinario.Substring(i + 1, ("section".Length + 1)) == "section\t")
                {
                    ParseTag(i, out tmpkey, out tmpval);

                    if (!tmpval.ContainsKey("name"))
                    {
                        throw new CornerCrashException(this, System.Reflection.MethodBase.GetCurrentMethod(),
                            "セクション名がないタグが見つかりました。");
                    }
                    // On a match the record's pnt is set to the end of the section, the record is
                    // pushed so Exec can return to pnt later, and the index of the section tag's
                    // own '[' is returned, so Exec begins by executing that tag.
                    if (tmpval["name"] == section)
                    {
                        // セクションが見つかったので、return前に終了位置と次フェッチ位置を保存
                        this.curSinario.pnt = SinarioEngine.getInstance().findEndSection(i + 1);
                        // 現在の情報を Stack に保存
                        this.sinariostack.Push(this.curSinario);

                        this.curSinario.section = section;
                        return i;
                    }

                    // 違うセクション名なので、次のタグ終了までスキップ
                    i = SinarioTag.findTagEnd(i, this.curSinario.sinario);
                }
                else
                {
                    i = SinarioTag.findTagEnd(i, this.curSinario.sinario);
                }
            }
            // for文が終わった＝セクションが見つからなかった
            throw new CornerCrashException(this, System.Reflection.MethodBase.GetCurrentMethod(),
                "セクション名 : " + section + "が見つかりませんでした。");
        }

        // セクション指定初期化用メソッド
        public int SectionInit()
        {
            // Reads the file named in curSinario and moves the fetch position to the named
            // section, or to 0 for an empty name; the file and section must be set before the
            // call.
            this.curSinario.sinario = this.getSinario();
            this.curtxtpnt = this.findSection(this.curSinario.section);
            return this.curtxtpnt;
        }

        //
        // 実行メソッド
        //
        public void Start()
        {
            // Clears the message buffer, line counters and wait flags without moving curtxtpnt,
            // runs one Exec so tags before the first displayed character take effect, and draws
            // the layers once.
            this.disptxt = new StringBuilder("");

            this.fontcnt = 0;
            this.linecnt = 0;

            this.exit = false;
            this.isbreak = false;
            this.fetch = false;
            this.waittime = waitmax;
            this.istranswait = false;
            this.issoundwait = false;

            // 初回処理
            this.Exec();
            // レイヤ描画
            DrawLayer();
        }

        //
        // ループ処理
        //
        public void Control()
        {
            // コントロールしているのは常に自分なので
            // ターゲットディレクトリをここで指定する(フォーカスを取得する意味も含めて)
            this.screen.Select();

            // The message window image is loaded on first use and then kept.
            if (!this.msgwintexture.Loaded)
            {
                this.msgwintexture.Load("windowimg/messagewindow.png");
            }

            // Finished players are released every frame; a finished sound effect also ends a
            // SoundWait.
            if (!this.soundplayer.IsPlaying())
            {
                this.soundplayer.Release();
                this.issoundwait = false;
            }
            if (!this.bgmplayer.IsPlaying())
            {
                this.bgmplayer.Release();
            }

            this.key.Update();
            this.mouse.Update();

            // Input is read only while the form is active. A space press or left-button release
            // starts fetching unless a fade or sound wait is pending; if the window already holds
            // MSG_WINDOW_LINECNT lines, the text up to and including the first newline is dropped
            // to make room.
            if (FormInfo.getInstance().IsActive)
            {
                // 5:スペースキー
                if ((key.IsPress(5) ||
                    this.mouse.IsLeave(MouseInput.Button.LEFT_BTN)) &&
                    !this.istranswait && !issoundwait)
                {
                    // 表示エリアが5行以上なら、1行目を削除して新たに1行表示できるようにする。
                    if (this.linecnt >= CornerCrashDefine.MSG_WINDOW_LINECNT)
                    {
                        this.disptxt.Remove(0, this.disptxt.ToString().IndexOf("\n") + 1);
                        this.linecnt--;
                    }

                    this.fetch = true;
                    this.waittime = waitmax;
                }
            }

            // fetch stays true across frames until Break clears it, so Exec runs once per frame
            // and text appears one character at a time.
            if (this.fetch)
            {
                Exec();
            }

            // タイマー待ち
            this.fpsLayer.FpsTimer.WaitFrame();

            // On a frame the timer marks for skipping, text has still been fetched but nothing is
            // drawn.
            if (this.fpsLayer.FpsTimer.ToBeSkip)
            {
                this.screen.Unselect();
                return;
            }

            // スクリーンを黒く塗りつぶす
            this.screen.SetClearColor(0, 0, 0);
            this.screen.Clear();

            this.screen.BlendSrcAlpha();

            // レイヤ描画
            this.DrawLayer();

            // Counts down to zero and stays there until the next reset.
            if (this.waittime > 0)
            {
                this.waittime--;
            }
            // メッセージウィンドウ表示
            this.screen.Blt(this.msgwintexture, 0, 400);
            // 文字表示(テクスチャを生成して表示したらすぐに開放する)
            String temptxt = this.disptxt.ToString();
            // Draws up to MSG_WINDOW_LINECNT lines of disptxt, split on newlines; an empty line
            // still uses a row. Row i is drawn at x = fontwidth and y = fontwidth/2 + screen
            // height - MSG_WINDOW_HEIGHT + i*fontwidth*1.5, which with fontwidth 24 is 12 + that
            // offset + 36*i. For example, ab followed by a newline and cd gives ab on row 0 and cd
            // on row 1, then stops because no newline follows.
            int head = 0;
            for (int i = 0; i < CornerCrashDefine.MSG_WINDOW_LINECNT; i++)
            {
                int fpos = 0;
                if (temptxt.Length <= head)
                {
                    break;
                }
                if ((fpos = temptxt.IndexOf("\n", head)) == head)
                {
                    head++;
                    continue;
                }
                if (fpos >= 0)
                {
                    this.msgtexture = this.fontrp.GetTexture(temptxt.Substring(head, (fpos - head)), 0);
                }
                else
                {
                    this.msgtexture = this.fontrp.GetTexture(temptxt.Substring(head), 0);
                }
                this.screen.Blt(this.msgtexture, this.fontwidth, (this.fontwidth / 2 + Util.WINDOWSCREENHEIGHT - CornerCrashDefine.MSG_WINDOW_HEIGHT + (int)(i * this.fontwidth * 1.5)));
                // Each line's texture is freed right after the blit, so a new one is rendered
                // every drawn frame.
                this.msgtexture.Release();

                if (fpos < 0)
                {
                    break;
                }
                head = fpos + 1;
            }
                       
            // 1 frame分の更新（画像等の描画）
            // アップデートを行っているのでスクリーンにちゃんと表示される
            this.screen.Update();
        }

        //
        // セリフの解析処理
        // タグを処理しながら、セリフを表示用に出力する。
        //
        private void Exec()
        {
            // Consumes the text from curtxtpnt. Before each character it stops, saving the
            // position, if the window is full, Exit was called or isbreak is set; isbreak is set
            // after each character shown within a line, so one call normally shows one character.
            // Tags are parsed and handed to SinarioTag.Exec, which returns the index to continue
            // from.
            String ctmp = "";
            // Characters allowed per line before a wrap: window width divided by fontwidth, minus
            // 2. With a width of 480 and fontwidth 24 that is 20 - 2 = 18, and since the wrap
            // happens on the character after fontcnt reaches 18, each wrapped line holds 19
            // characters.
            int dispcnt = (Util.WINDOWSCREENWIDTH / this.fontwidth);
            dispcnt -= 2;
            // Cleared here so a Break from an earlier call does not stop this one at once.
            this.isbreak = false;
            int i;

            for (i = this.curtxtpnt; i < this.curSinario.sinario.Length; i++)
            {
                // 文字指定エリアが、実描画可能幅だったり、処理終了リクエストや判定終了リクエストが
                // 発生したらここで終わり
                if (this.linecnt >= CornerCrashDefine.MSG_WINDOW_LINECNT ||
                    this.exit || this.isbreak)
                {
                    this.curtxtpnt = i; // 現在の指定ポインタを記録
                    return;
                }

                ctmp = this.curSinario.sinario[i].ToString();
                switch (ctmp)
                {
                    // Line breaks in the file are skipped; displayed line breaks come from
                    // wrapping or SetLF.
                    case "\n":
                        break;
                    // A doubled '[' shows one literal '[' and skips the second bracket; any other
                    // '[' starts a tag, whose ']' index ParseTag returns before SinarioTag.Exec
                    // runs it.
                    case "[":
                        // [[だった場合は「[」を表示
                        if (this.curSinario.sinario[i + 1].ToString() != "[")
                        {
                            i = this.ParseTag(i + 1, out String tmpkey, out Dictionary<String, String> tmpval);
                            i = SinarioTag.Exec(i, tmpkey, tmpval, ref this.curSinario, ref this.sinariostack);
                        }
                        else
                        {
                            this.disptxt.Append("[");
                            this.fontcnt++;
                            i++;
                            this.isbreak = true;
                        }
                        break;
                    // Mid-line, ';' is ordinary text. At the start of a display line, a doubled
                    // ';' shows one ';', and a single ';' skips to the next newline in the file,
                    // or to the end of the text, so the loop's increment resumes after it.
                    case ";":
                        if (this.fontcnt > 0)
                        {
                            this.disptxt.Append(this.curSinario.sinario[i]);
                            this.fontcnt++;
                            this.isbreak = true;
                            break;
                        }
                        else if ((this.curSinario.sinario.Length - 1 > i) &&
                            (this.curSinario.sinario[i + 1].ToString() == ";"))
                        {
                            this.disptxt.Append(this.curSinario.sinario[i]);
                            this.fontcnt++;
                            i++;
                            this.isbreak = true;
                        }
                        else if (this.curSinario.sinario.IndexOf("\n", i) >= 0)
                        {
                            // ;だけ
                            i = this.curSinario.sinario.IndexOf("\n", i);
                        }
                        else
                        {
                            // ;だけ > EOF
                            i = this.curSinario.sinario.Length - 1;
                        }
                        break;

                    default:
                        // The character that arrives when fontcnt equals dispcnt is appended
                        // together with a newline and does not set isbreak, so fetching continues
                        // straight onto the new line.
                        if (this.fontcnt >= dispcnt)
                        {
                            this.disptxt.Append(this.curSinario.sinario[i]);
                            this.disptxt.Append("\n");
                            this.linecnt++;
                            this.fontcnt = 0;
                        }
                        else
                        {
                            this.disptxt.Append(this.curSinario.sinario[i]);
                            this.fontcnt++;
                            this.isbreak = true;
                        }
                        break;
                }
            }

            // End of text: with an empty stack the engine disables itself and exits; otherwise the
            // last pushed record becomes current and fetching resumes at its pnt on the next call.
            if (this.sinariostack.Count == 0)
            {
                this.enable = false;
                this.Exit();
            }
            else
            {
                this.curSinario = this.sinariostack.Pop();
                this.curtxtpnt = this.curSinario.pnt;
            }
        }


        /// <summary>
        /// True after Exit until Init or Start clears it.
        /// </summary>
        public bool IsExit
        {
            get { return this.exit; }
        }

        /// <summary>
        /// True between SaveLayer and the next ResumeLayer or LayerInit.
        /// </summary>
        public bool ResumeReq
        {
            get { return this.resumeReq; }
        }

        /// <summary>
        /// Becomes false when Exec reaches the end of the text with nothing on the stack; only Init
        /// sets it back to true.
        /// </summary>
        public bool Enable
        {
            get { return this.enable; }
        }
    }

}
