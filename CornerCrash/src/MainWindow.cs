/*
 * Main form that hosts the game. On Load it builds a GL screen over the picture box, loads the
 * tables and stage 1 map data, creates the layer stack in a fixed order, sets TITLE and starts
 * maintimer. Each maintimer tick runs events and player control, then does one of three things. In
 * SHORTSTORY it hands off to the scenario engine on SSTimer; in NEXTSTAGE it rebuilds the
 * stage-dependent layers in place; otherwise it runs Control then DrawLayer on every layer in list
 * order. The code stops one timer before starting the other, and SSTimer hands back to maintimer
 * by setting NEXTSTAGE.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Collections.Generic;
using Belvedex;
using Belvedex.Draw;
using Belvedex.Input;
using Belvedex.Sound;
using Belvedex.Timer;
using Belvedex.System;

namespace CornerCrash
{
	/// <summary>
	/// MainWindow の概要の説明です。
	/// </summary>
	/// 
	public class MainWindow : System.Windows.Forms.Form
	{
		// 画像表示ウィンドウとスクリーン
		private Win32Window window;
		/// <summary>
		/// Taken from the window at load. GL work is bracketed by Select and Unselect.
		/// </summary>
		private Screen2DGl screen;
		/// <summary>
		/// Paces frames at 30 fps and decides when a tick is skipped.
		/// </summary>
		private FpsLayer fpsLayer;
        
        //マップ情報リポジトリ
        MapDataFiles mapfiles;
        
        // イベント管理クラス
        GameEventMng eventManager;
        
        // レイヤー管理リスト
        List<BaseLayer> LayerList;
        
        //プレイヤーキャラクタクラス
        PlayerChar player;
		
		//背景マップ
        BGMap map;

        //キューカウンタパネル
        CounterLayer CounterPrinter;
        
        /// <summary>
        /// Both timers use a 30 ms interval; all setup is deferred to MainWindow_Load.
        /// </summary>
        private System.Windows.Forms.Timer maintimer;
        private System.Windows.Forms.PictureBox MainScreen;
        private System.Windows.Forms.Timer SSTimer;
        private System.ComponentModel.IContainer components;

		public MainWindow()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
		}

		/// <summary>
		/// メインフォームデータロード。ここに依存性のある処理を書いてはならない。
		/// </summary>
		private void MainWindow_Load(object sender, EventArgs e)
		{
            //フォームインフォのインスタンスを生成し起動
            FormInfo.getInstance().Set(this);
			
			//ＺＩＰファイルのパスワードをセット
			FileArchiverZip.PassStatic = "ZIP_PASSWORD_PLACEHOLDER";

			//アーカイブファイルの利用宣言。
			if(Util.IsExist("archive.zip")) {
				// The archive is registered only when archive.zip exists; otherwise files are read
				// without it.
				FileArchiverSingleton.getInstance().Archiver = new FileArchiverRootZip(
	            FileSys.ConcatPath("archive",FileSys.GetPureFileName("archive")));
	            FileSys.AddArchiver(FileArchiverSingleton.getInstance().Archiver);
			}
			// Overrides the designer size with the game's window dimensions.
			ClientSize = new System.Drawing.Size(Util.WINDOWSCREENWIDTH,Util.WINDOWSCREENHEIGHT);
            window = new Win32Window2DGl(MainScreen.Handle);
            // Window is created over the picture box handle as the 2D GL variant; the screen is
            // taken from it.
            screen = ((Win32Window2DGl)window).Screen;
            screen.SetClearColor(0,0,0);

            screen.BlendSrcAlpha();
            FpsTimer srctimer = new FpsTimer();
            srctimer.Fps = 30;
            fpsLayer = new FpsLayer(srctimer);

            //イベント実行用イメージウィンドウの初期化
            EventImageWindow.getInstance().Screen = screen;
            // The event condition table is handed to the GameEventMng singleton on its first
            // getInstance.
            EvtConditionTbl tbl = new EvtConditionTbl();
            tbl.ReadCsv("eventdata/eventdata.csv");
            eventManager = GameEventMng.getInstance(tbl);
            // Kept selected while maps, layers and textures are created, until Unselect below.
            screen.Select();

			//マップデータロード
			mapfiles = new MapDataFiles(
				"mapdata/maps","mapdata/exmap",
				"mapdata/maplist.txt",
				"mapdata/chmaplist.txt",
				"mapdata/mvmaplist.txt"
				);
            mapfiles.ReadMapFiles();
            
            //マップデータとステージ毎の制限時間定義数のチェック
            if(LimitTimes.getInstance("conf/limittimes.txt").Length != mapfiles.MapCount) {
				throw new CornerCrashException(this, MethodBase.GetCurrentMethod(), 
					"マップファイルと対応する制限時間設定ファイルの定義の" +
					"数が一致しません。" );
            }
			
			GameState.getInstance().stage = 1;
			// Stages are 1-based, while map files are indexed from 0, hence stage-1.
			int[][] CnvChMapData = mapfiles[GameState.getInstance().stage-1].getCnvChMapData();
			int[][] CnvMapData = mapfiles[GameState.getInstance().stage-1].getCnvMapData();
			int[][] CnvMoveMapData = mapfiles[GameState.getInstance().stage-1].getCnvMoveMapData();
			map = new BGMap(CnvMapData,CnvMoveMapData);
			map.LoadBmp();
			
			player = new PlayerChar(screen,map);
			
            // List order is processing and drawing order: background first, effects last, so later
            // layers paint over earlier ones.
            LayerList = new List<BaseLayer>();
            
			BGLayer bglayer = new BGLayer();
			bglayer.Init(map,player,screen);
            bglayer.baseChar = player;
			
			CharacterLayer charlayer = new CharacterLayer(bglayer.Width,bglayer.Height);
            charlayer.baseChar = player;
			// The start position is read from the map data before the player joins the character
			// layer.
			player.setStartPosition(CnvMapData);
			charlayer.addCharacter(player);
			charlayer.setCharsToMap(screen,map,CnvChMapData);
			
			EventExecLayer evcLayer = new EventExecLayer(screen,map);
			evcLayer.Init("eventdata/execevent.csv");
			
			GamePointLayer gplayer = new GamePointLayer(screen,player);
			
			CounterPrinter = new CounterLayer(screen);
			
			LimitTimeLayer limittimer = new LimitTimeLayer(screen);
            
            TitleLayer titleLayer = new TitleLayer(screen);

            screen.Unselect();   
            
            // The player shares the character layer's list.
            player.setCharacters(charlayer.Characters);
            
            //視界制限レイヤ（キャラクターレイヤのリストを共有）
            BlindLayer blindlayer = new BlindLayer(screen,charlayer.Characters);

            EffectLayer efLayer = EffectLayer.getInstance();
            efLayer.Init(screen);

            LayerList.Add(bglayer);
            LayerList.Add(charlayer);
            LayerList.Add(blindlayer);
            LayerList.Add(evcLayer);
            LayerList.Add(gplayer);
            LayerList.Add(limittimer);
            LayerList.Add(titleLayer);
            LayerList.Add(CounterPrinter);
            LayerList.Add(efLayer);

            // Only this first Init receives the event layer; stage rebuilds call the shorter
            // overload.
            eventManager.Init(1,player,charlayer,evcLayer);
            
            //衝突イベントテーブルのインスタンスを生成
            HitEvtDefTbl.GenInstance("eventdata/hitevent.csv");
            
            //キャラクタ衝突イベントの定義を更新
            HitEvtDefTbl.getInstance().InitStage(GameState.getInstance().stage);

            // The game begins in TITLE. stage is reset to 1 after InitNextStage.
            GameState.getInstance().State = GameState.Mode.TITLE;
            CounterPrinter.RefCounterInit(GameState.getInstance().stage);
            
            //フラグ遷移条件表のインスタンスを作成
            FlagConditionTbl.GenInstance("conf/flagconf.csv");
            
            //開始イベントを実行
			SinarioEngine.GenInstance(screen);
			eventManager.InitNextStage();
            GameState.getInstance().stage = 1;
            maintimer.Start();
        }
        
        

        /// <summary>
        /// メインタイマー処理
        /// </summary>
        private void maintimer_Tick(object sender, System.EventArgs e)
        {
            //フレームのタイミングをセット
            fpsLayer.FpsTimer.WaitFrame();

            // A skipped frame performs no clear, control, drawing or screen update.
            if(fpsLayer.FpsTimer.ToBeSkip) {
                return;
            }
            screen.Select();
            screen.SetClearColor(0,0,0);
            screen.Clear();
            // Events and player control run before any layer, so state changes they make affect
            // this frame's layer pass.
            eventManager.execEvent();

			screen.BlendSrcAlpha();
			player.Control();
			
			// The main timer stops and flags are set for the current stage. With the engine
			// disabled, the state goes straight to GAMECLEAR; otherwise SSTimer drives the story.
			// Either way there is no screen update this tick.
			if(GameState.getInstance().State == GameState.Mode.SHORTSTORY) {
				
				maintimer.Stop();
				FlagConditionTbl.getInstance().setFlags(GameState.getInstance().stage);
				SinarioEngine sse = SinarioEngine.getInstance();
				
				if(!sse.Enable) {
					GameState.getInstance().State = GameState.Mode.GAMECLEAR;
					maintimer.Start();
				} else {
					sse.Start();
					SSTimer.Start();
				}
				return;
			} else if(GameState.getInstance().State == GameState.Mode.GAMEOVER
						|| GameState.getInstance().State == GameState.Mode.GAMECLEAR){
				//ゲームオーバ処理
				//開始イベントを実行
				eventManager.InitNextStage();
				GameState.getInstance().stage = 1;
				CounterPrinter.RefCounterInit(GameState.getInstance().stage);
				SinarioEngine.getInstance().Init();
				SinarioEngine.getInstance().SectionInit();

				//キャラクタ衝突イベントの定義を更新
				HitEvtDefTbl.getInstance().InitStage(GameState.getInstance().stage);
			}
			
			if(GameState.getInstance().State == GameState.Mode.NEXTSTAGE) {
				//次ステージア処理
				if(eventManager.NextStage == 0 || mapfiles.MapCount < eventManager.NextStage) {
					//ゲームクリア
					foreach(BaseLayer item in LayerList) {
						item.Dispose();
					}
					LayerList.Clear();
					maintimer.Stop();
					MessageBox.Show("これ以上ステージがありません。ウィンドウを閉じてゲームを終了します。");
					Close();
				} else {
					BGLayer bglayer = null;
					CharacterLayer charlayer = null;
					int[][] CnvChMapData = null;
					int[][] CnvMapData = null;
					int[][] CnvMoveMapData = null;
					
					// Stage layers are replaced at the same index by Type. BG must precede
					// CHARACTER (which needs its size and map), and CHARACTER must precede BLIND,
					// or the guards throw.
					for(int i=0;i<LayerList.Count;i++) {
						if(LayerList[i].Type == BaseLayer.LayerType.BG) {
							LayerList[i].Dispose();
							LayerList.RemoveAt(i);
							CnvMapData = mapfiles[eventManager.NextStage-1].getCnvMapData();
							CnvMoveMapData = mapfiles[eventManager.NextStage-1].getCnvMoveMapData();
							map = new BGMap(CnvMapData,CnvMoveMapData);
							map.LoadBmp();
						
							bglayer = new BGLayer();
							bglayer.Init(map,player,screen);
                            bglayer.baseChar = player;
							LayerList.Insert(i,bglayer);
						}
						
						if(LayerList[i].Type == BaseLayer.LayerType.CHARACTER) {
						
							if(bglayer == null) {
								throw new CornerCrashException(this, MethodBase.GetCurrentMethod(), 
										"背景レイヤー生成前にキャラクターレイヤーの生成を" +
										"行おうとしました。" );
							}
							LayerList[i].Dispose();
							LayerList.RemoveAt(i);
							CnvChMapData = mapfiles[eventManager.NextStage-1].getCnvChMapData();

							charlayer = new CharacterLayer(bglayer.Width,bglayer.Height);
							// The player is repositioned and re-initialised on the new map before
							// being added to the fresh character layer.
							player.setStartPosition(CnvMapData);
							player.Init(map);
                            charlayer.baseChar = player;
							charlayer.addCharacter(player);
							charlayer.setCharsToMap(screen,map,CnvChMapData);
							LayerList.Insert(i,charlayer);
						}
						
						if(LayerList[i].Type == BaseLayer.LayerType.BLIND) {
							if(charlayer == null) {
								throw new CornerCrashException(this, MethodBase.GetCurrentMethod(), 
										"視界制限レイヤに設定するキャラクターリストを" +
										"保有するキャラクターレイヤが生成前です。" );
							}
							BlindLayer bl = (BlindLayer)LayerList[i];
							bl.Characters = charlayer.Characters;
							bl.InitPos();
						}
						
						if(LayerList[i].Type == BaseLayer.LayerType.EVENTEXEC) {
							((EventExecLayer)LayerList[i]).Map = map;
						}
					}
					
					// GameState.stage already holds NextStage, copied by the event layer when the
					// stage cleared.
					eventManager.Init(GameState.getInstance().stage,player,charlayer);
		            //キャラクタ衝突イベントの定義を更新
		            HitEvtDefTbl.getInstance().InitStage(GameState.getInstance().stage);
                    GameEventMng.getInstance().clearHitcounters();
		            // A full collection follows the discarded layers and maps.
		            GC.Collect(2);
		            if(!maintimer.Enabled) {
						maintimer.Start();
					}
					// STGSTART shows the stage label and waits for the start key.
					GameState.getInstance().State = GameState.Mode.STGSTART;
				}
				return;
			} else {
				// Each layer controls and then draws before the next layer runs.
				foreach(BaseLayer item in LayerList) {
					item.Control();
					item.DrawLayer();
				}
			}
			// Presents the frame; it is reached only on the normal layer path.
			screen.Update();
            
			Debug.LOGPRINT(this, MethodBase.GetCurrentMethod(),"メモリ消費量 : "+GC.GetTotalMemory(false));
			GC.Collect();
		}
		

        private void SSTimer_Tick(object sender, System.EventArgs e)
        {
			//シナリオエンジン処理
			SinarioEngine sse = SinarioEngine.getInstance();
			// An empty story advances straight to NEXTSTAGE and hands back to the main timer.
			if(!sse.Enable) {
				//ストーリーが空
				GameState.getInstance().State = GameState.Mode.NEXTSTAGE;
				CounterPrinter.RefCounterInit(GameState.getInstance().stage);
				GC.Collect(2);
				SSTimer.Stop();
				maintimer.Start();
				return;
			}
            if(!sse.IsExit) {
                // Resuming a layer touches GL, so it is wrapped in Select/Unselect.
                if(sse.ResumeReq) {
                    screen.Select();
                    sse.ResumeLayer();
                    screen.Unselect();
                }
				sse.Control();
			} else  {
				//ストーリー終了
				GameState.getInstance().State = GameState.Mode.NEXTSTAGE;
				CounterPrinter.RefCounterInit(GameState.getInstance().stage);
				GC.Collect(2);
				SSTimer.Stop();
				maintimer.Start();
			}
			Debug.LOGPRINT(this, MethodBase.GetCurrentMethod(),"メモリ消費量 : "+GC.GetTotalMemory(false));
			GC.Collect(2);
        }
        
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only designer-created components are disposed here; layers are disposed only on the
			// final-stage path.
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.maintimer = new System.Windows.Forms.Timer(this.components);
            this.MainScreen = new System.Windows.Forms.PictureBox();
            this.SSTimer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.MainScreen)).BeginInit();
            this.SuspendLayout();
            // 
            // maintimer
            // 
            this.maintimer.Interval = 30;
            this.maintimer.Tick += new System.EventHandler(this.maintimer_Tick);
            // 
            // MainScreen
            // 
            this.MainScreen.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainScreen.Enabled = false;
            this.MainScreen.Location = new System.Drawing.Point(0, 0);
            this.MainScreen.Name = "MainScreen";
            this.MainScreen.Size = new System.Drawing.Size(284, 263);
            this.MainScreen.TabIndex = 2;
            this.MainScreen.TabStop = false;
            // 
            // SSTimer
            // 
            this.SSTimer.Interval = 30;
            this.SSTimer.Tick += new System.EventHandler(this.SSTimer_Tick);
            // 
            // MainWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 263);
            this.Controls.Add(this.MainScreen);
            this.Name = "MainWindow";
            this.Text = "曲がり角で女の子とぶつかるゲーム（仮）";
            this.Load += new System.EventHandler(this.MainWindow_Load);
            ((System.ComponentModel.ISupportInitialize)(this.MainScreen)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion
	}
}
