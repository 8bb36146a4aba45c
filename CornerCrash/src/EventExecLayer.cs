/*
 * Runs scripted events from a CSV table and draws the stage-start, stage-clear and game-over
 * screens. Event ids are queued, and at most one is taken per Control call while GameState is
 * MAIN. "stageend" and "gameover" switch the state directly; any other id is looked up and acted
 * on by its type: opening the image window for a paged message, placing a character, or setting
 * flags. Control and DrawLayer both dispatch first on GameState and then on the current event
 * type. Message paging is split: DrawLayer_WinEvent reads keys and marks a message finished, and
 * the next Control_WinEvent moves to the next record.
 */
using System;
using System.Collections.Generic;
using Belvedex.Draw;
using Belvedex.Timer;
using Belvedex.Input;
using System.Reflection;

namespace CornerCrash
{
    /// <summary>
    /// イベント実行クラスです。  
    /// 以下イベントを実行します。  
    /// ・メッセージウィンドウの表示。  
    /// ・ステージのクリア表示、ゲームオーバ表示等。  
    /// </summary>
    class EventExecLayer : BaseLayer
    {
        /// <summary>
        /// Loaded by Init. getEventRecord(id) fetches a record by id, and the parameterless call is
        /// what Control_WinEvent uses after a message finishes; a null result ends the window
        /// sequence.
        /// </summary>
        private EventTbl evttable;
        
        //実行中イベント構造体
        private DataRecord evtrec;
        
        /// <summary>
        /// Kept after the record is processed. It is consulted only when GameState is not one of
        /// the special result or start states.
        /// </summary>
        private String eventtype;
        
        
        //処理に必要なインスタンスの参照
        private Screen2DGl screen;
        private BGMap map;
        /// <summary>
        /// Reused for every string drawn and released immediately after each blit.
        /// </summary>
        private Textures msgtexture;
        private GlTexture msgwintexture;

        //メッセージフォント
        private int fontwidth;
        /// <summary>
        /// Three loader/repository pairs differ only in size: fontwidth for message lines,
        /// BIGFONT_WIDTH for result banners, SMALLFONT_WIDTH for the start prompt.
        /// </summary>
        private FontRepository fontrp;
        private FontLoader fontldr;
        
        private FontRepository bigfontrp;
        private FontLoader bigfontldr;
        
        private FontRepository smallfontrp;
        private FontLoader smallfontldr;
        
        /// <summary>
        /// Message text wrapped by Util.DispStringBuild into newline-separated lines. Empty means
        /// it has not been built yet.
        /// </summary>
        private String dispmsg;
        /// <summary>
        /// Index of the first character of the line shown at the top of the message window.
        /// </summary>
        private int msgstart;
        
        //実行完了フラグ
        private bool execevtrec_comp;
        
        //キー入力
        private Key1 key;
        
        //イベント実行要求キュー
        private Queue<String> eventqueue;
        
        //フレームカウンタ
        private int framecounter;
        /// <summary>
        /// Key-acceptance countdown for the clear and game-over screens. It is set to 1 for
        /// "stageend" and "gameover" and decremented per Control call, so key 5 is ignored for at
        /// least one call.
        /// </summary>
        private int waittime;

        //ステージクリアメッセージ
        private const string stageclrmsg = "ステージクリア！！";
        
        //ステージ開始メッセージ
        private const string stagestartmsg = "please press the SPACE keay to start";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EventExecLayer(Screen2DGl pscreen,BGMap pMap)
        {
            evttable = new EventTbl();
            
            msgtexture = new Textures();
            msgwintexture = new GlTexture();
            
            screen = pscreen;
            map = pMap;
            
            //メッセージフォントの文字サイズ設定
            fontwidth = 24;
            
            //font生成
            SmartFontLoader smtloader = new SmartFontLoader();
            // Size is spliced into the definition string, e.g. fontwidth 24 yields a 24-point
            // entry.
            fontldr = smtloader.LoadDefFile("mem:msgothic.ttc, "+fontwidth+", 0, 0");
            
            // The repository receives a factory returning a fresh GlTexture.
            fontrp = new FontRepository(delegate { return new GlTexture(); });
            fontrp.SetLoader(fontldr,0);
            
            smtloader = new SmartFontLoader();
            bigfontldr = smtloader.LoadDefFile("mem:msgothic.ttc, "+CornerCrashDefine.BIGFONT_WIDTH+", 0, 0");
            
            bigfontrp = new FontRepository(delegate { return new GlTexture(); });
            bigfontrp.SetLoader(bigfontldr,0);
            
            smtloader = new SmartFontLoader();
            smallfontldr = smtloader.LoadDefFile("mem:msgothic.ttc, "+CornerCrashDefine.SMALLFONT_WIDTH+", 0, 0");
            
            smallfontrp = new FontRepository(delegate { return new GlTexture(); });
            smallfontrp.SetLoader(smallfontldr,0);
            
            //制御情報初期化
            dispmsg = "";
            msgstart = 0;
            execevtrec_comp = false;
            evtrec = null;
            eventtype = "";
            eventqueue = new Queue<string>();
            key = new Key1();
            
            framecounter = 0;
            waittime = 0;
        }
        
        /// <summary>
        /// 初期化処理。イベントテーブルをロードします。
        /// </summary>
        public void Init(String filename)
        {
            // Must run before any event executes: it loads the event table and the message-window
            // image.
            evttable.ReadCsv(filename);
            msgwintexture.Load("windowimg/messagewindow.png");
        }
        
        /// <summary>
        /// イベント実行要求
        /// </summary>
        public void EventExecRequest(String eventid)
        {
            // Only queues the id; Control executes it on a later call.
            eventqueue.Enqueue(eventid);
        }
        
        /// <summary>
        /// イベント実行要求
        /// </summary>
        public void EventExecRequest()
        {
            // Dequeuing happens only in MAIN, so queued events wait while a window event or result
            // screen is running.
            if(GameState.getInstance().State != GameState.Mode.MAIN) return;
            if(eventqueue.Count == 0) {
                return;
            }
            
            String eventid = eventqueue.Dequeue();
            // Set to 1 only for the two state-changing ids below; it is put back to 0 for table
            // events.
            waittime = 1;
            //シナリオイベント処理
            switch(eventid) {
                case "stageend": 
                    GameState.getInstance().State = GameState.Mode.STAGEEND;
                    return;
                
                case "gameover":
                    GameState.getInstance().State = GameState.Mode.GAMEOVER;
                    return;
            }
            waittime = 0;
            
            // EVENT is set before the record is examined. charput and flagoperation return to MAIN
            // in this same call; winopen stays in EVENT until DrawLayer_WinEvent sets MAIN.
            GameState.getInstance().State = GameState.Mode.EVENT;
            evtrec = evttable.getEventRecord(eventid);
            
            //ジャンプ先イベントの実行
            if(evtrec["jumpevtid"] != "null" && evtrec["jumpevtid"] != "") {
                EventExecRequest(evtrec["jumpevtid"]);
            }
            execevtrec_comp = false;
            eventtype = evtrec["type"];
            switch(eventtype) {
                case "winopen":
                    msgstart = 0;
                    dispmsg = "";
                    EventImageWindow.getInstance().openWindow(evtrec["imgfile"]);
                    break;
                case "charput":
                    Character chr = CharacterFactory.getInstance().GenerateChar(
                            evtrec["chartype"],screen,map);
                    // The Int32 indexer converts the setx/sety columns before the character is
                    // placed.
                    chr.setMapPosition((int)evtrec["setx",TypeCode.Int32],(int)evtrec["sety",TypeCode.Int32]);
                    GameEventMng.getInstance().addCharacter(chr);
                    GameState.getInstance().State = GameState.Mode.MAIN;
                    break;
                case "flagoperation":
                    String upflags = evtrec["upflags"];
                    if(upflags != "") {
                        // Flag columns hold newline-separated names; an empty column skips the
                        // call.
                        FlagConditionTbl.getInstance().setFlags(upflags.Split("\n".ToCharArray()));
                    }
                    String downflags = evtrec["downflags"];
                    if(downflags != "") {
                        FlagConditionTbl.getInstance().resetFlags(downflags.Split("\n".ToCharArray()));
                    }
                    GameState.getInstance().State = GameState.Mode.MAIN;
                    break;
                    
                default:
                    // An unknown type throws after the state has already become EVENT.
                    throw new CornerCrashException(this, MethodBase.GetCurrentMethod(), 
                            "実行イベント種別 " + eventtype + " は未定義です。" );
            }
            
        }
        
        /// <summary>
        /// イベントキューをクリアします。
        /// </summary>
        public void ClearEventQueue()
        {
            eventqueue.Clear();
        }
        
        /// <summary>
        /// 制御処理。
        /// </summary>
        public override void Control()
        {
            // In TITLE neither the queue nor any event is processed.
            if(GameState.getInstance().State == GameState.Mode.TITLE) return;
            //イベント実行要求キューに実行要求があるならば実行する
            EventExecRequest();

            // Dispatch follows the dequeue, so a state just set by "stageend" or "gameover" is
            // handled in the same call.
            switch(GameState.getInstance().State) {
                case GameState.Mode.STAGEEND:
                    Control_StgEndEvent();
                    return;
                
                case GameState.Mode.CLEAR:
                    Control_StgClrEvent();
                    return;
                    
                case GameState.Mode.GAMEOVER:
                    Control_GameOverEvent();
                    return;
                
                case GameState.Mode.STGSTART:
                    Control_StgStartEvent();
                    return;
                
                case GameState.Mode.GAMECLEAR:
                    Control_GameClearEvent();
                    return;
                default:
                    break;
            }
            
            // Reached for every other state, e.g. MAIN and EVENT.
            switch(eventtype) {
                case "winopen":
                    Control_WinEvent();
                    break;
                case "charput":
                    //NOP
                    break;
            }
        }
        
        /// <summary>
        /// 制御処理。(ウィンドウイベント)
        /// </summary>
        private void Control_WinEvent() {
            // A finished message is replaced by the next record on the following Control call, and
            // the paging state is reset.
            if(execevtrec_comp) {
                //実行イベントを変更
                evtrec = evttable.getEventRecord();
                msgstart = 0;
                dispmsg = "";
                execevtrec_comp = false;
                framecounter = 0;
            }
            // With no record there is nothing to build; DrawLayer_WinEvent then closes the window.
            if(evtrec == null) return;
            // Text is built only after the window finishes opening. While dispmsg is empty, the
            // draw loop breaks immediately and shows no lines.
            if(dispmsg == "") {
                if(EventImageWindow.getInstance().IsOpenComp) {
                    dispmsg = Util.DispStringBuild(evtrec["msgtext"],fontwidth);
                }
            }
        }
        
        /// <summary>
        /// 制御処理。(ステージスタート)
        /// </summary>
        public void Control_StgStartEvent() {
            key.Update();
            // Releasing key 5 while the form is active starts the stage; otherwise frames are
            // counted.
            if(key.IsPull(5) && FormInfo.getInstance().IsActive) {
                framecounter = 0;

                //ステージ開始
                GameState.getInstance().State = GameState.Mode.MAIN;
            } else {
                framecounter++;
            }
        }
        
        /// <summary>
        /// 制御処理。(ステージ終了)
        /// </summary>
        public void Control_StgEndEvent() {
            //ステージ終了
            GameState.getInstance().State = GameState.Mode.CLEAR;
            // Runs once: moves to CLEAR and drops pending events so none run after the stage ends.
            eventqueue.Clear();
        }
        
        /// <summary>
        /// 制御処理。(制限時間到達)
        /// </summary>
        public void Control_StgClrEvent() {
            key.Update();
            // Key 5 is honoured only once waittime has reached 0. Each refused call decrements it.
            if(key.IsPull(5) && waittime <= 0 && FormInfo.getInstance().IsActive) {
                waittime = 0;
                framecounter = 0;
                //ストーリーに進む
                GameState.getInstance().State = GameState.Mode.SHORTSTORY;
                // NextStage is computed and copied into GameState.stage before the SHORTSTORY
                // state is handled by the main window.
                GameEventMng.getInstance().UpdateNextStage();
                GameState.getInstance().stage = GameEventMng.getInstance().NextStage;
            } else  waittime--;
        }
        
        /// <summary>
        /// 制御処理。(ゲームオーバ)
        /// </summary>
        public void Control_GameOverEvent() {
            key.Update();
            //ゲームオーバ
            if(key.IsPull(5) && waittime <= 0 && FormInfo.getInstance().IsActive) {
                waittime = 0;
                ClearEventQueue();
                GameEventMng.getInstance().clearHitcounters();
                GameState.getInstance().State = GameState.Mode.TITLE;
            }
            // Decremented on every call, accepted or not, so it keeps going negative.
            waittime--;
        }

        /// <summary>
        /// 制御処理。(ゲームクリア)
        /// </summary>
        public void Control_GameClearEvent() {
            // No screen is shown: queue and hit counters are cleared and control returns to TITLE
            // at once.
            ClearEventQueue();
            GameEventMng.getInstance().clearHitcounters();
            GameState.getInstance().State = GameState.Mode.TITLE;
        }
        
        
        /// <summary>
        /// 描画処理
        /// </summary>
        public override void DrawLayer()
        {
            if(GameState.getInstance().State == GameState.Mode.TITLE) return;
            // Mirrors the dispatch in Control so each state draws its own screen.
            switch(GameState.getInstance().State) {
                case GameState.Mode.STAGEEND:
                    DrawLayer_StgEndEvent();
                    return;
                
                case GameState.Mode.CLEAR:
                    DrawLayer_StgClrEvent();
                    return;
                
                case GameState.Mode.GAMEOVER:
                    DrawLayer_GameOverEvent();
                    return;
                
                case GameState.Mode.STGSTART:
                    DrawLayer_StgStartEvent();
                    return;
                
                case GameState.Mode.GAMECLEAR:
                    DrawLayer_GameClearEvent();
                    return;
                default:
                    break;
            }

            switch(eventtype) {
                case "winopen":
                    DrawLayer_WinEvent();
                    break;
                case "charput":
                    //NOP
                    break;
            }

        }
        
        /// <summary>
        /// 描画処理。(ウィンドウイベント)
        /// </summary>
        public void DrawLayer_WinEvent() {
            // With no record, a fully open window is closed first. Once it no longer reports
            // open-complete, EVENT returns to MAIN so queued events can run again.
            if(evtrec == null) {
                if(EventImageWindow.getInstance().IsOpenComp) {
                    EventImageWindow.getInstance().closeWindow();
                } else if(GameState.getInstance().State == GameState.Mode.EVENT) {
                    GameState.getInstance().State = GameState.Mode.MAIN;
                }
            } else {
                // openWindow() is called every frame in both branches while a record is active.
                if(!EventImageWindow.getInstance().IsOpenComp) {
                    EventImageWindow.getInstance().openWindow();
                } else {
                    EventImageWindow.getInstance().openWindow();
                    
                    //行数に関係なく表示
                    screen.Blt(msgwintexture,0,Util.WINDOWSCREENHEIGHT-CornerCrashDefine.MSG_WINDOW_HEIGHT);
                    
                    framecounter++;
                    
                    key.Update();
                    // A held key (IsPress) advances at most one line every 5 frames, because the
                    // counter is reset on each advance and must exceed 4.
                    if(key.IsPress(5) && framecounter > 4 && FormInfo.getInstance().IsActive) {
                        // Scrolls by one line. For "AB\nCD\nEF", msgstart 0 becomes 3 (top line
                        // "CD"), then 6 ("EF"). The next press finds no newline and marks the
                        // message finished.
                        msgstart = dispmsg.IndexOf("\n",msgstart);
                        if(msgstart >= 0 && msgstart < dispmsg.Length) {
                            framecounter = 0;
                            msgstart++;
                        } else {
                            //メッセージ表示終了
                            execevtrec_comp = true;
                            return;
                        }
                    }
                    int cnvstart = msgstart;
                    for(int i=0; i < CornerCrashDefine.MSG_WINDOW_LINECNT; i++) {
                        int cnvend = dispmsg.IndexOf("\n",cnvstart);
                        // Stops at the end of the text or at an empty line. An empty line
                        // therefore hides any lines after it on that page.
                        if(cnvstart == cnvend || dispmsg.Length <= cnvstart) {
                            break;
                        }
                        if(cnvend >= 0) {
                            msgtexture = fontrp.GetTexture(dispmsg.Substring(cnvstart,cnvend-cnvstart),0);
                        } else {
                            msgtexture = fontrp.GetTexture(dispmsg.Substring(cnvstart),0);
                        }
                        screen.Blt(msgtexture,fontwidth,(int)(i*fontwidth*1.5)+Util.WINDOWSCREENHEIGHT-CornerCrashDefine.MSG_WINDOW_HEIGHT);
                        msgtexture.Release();
                        // No newline left means the final line was just drawn.
                        if(cnvend < 0) {
                            break;
                        }
                        cnvstart = cnvend + 1;
                    }
                }
            }
        }
        
        /// <summary>
        /// 描画処理。(ステージスタート)
        /// </summary>
        public void DrawLayer_StgStartEvent() {
            
            // Guards against being called outside STGSTART.
            if(GameState.getInstance().State != GameState.Mode.STGSTART) {
                throw new CornerCrashException(this, MethodBase.GetCurrentMethod(), 
                    "呼び出し時の状態が不正です。" );
            }
            int stg = GameState.getInstance().stage;
            msgtexture = fontrp.GetTexture("Stage "+stg,0);
            // Horizontal positions come from character count times font width. The prompt is
            // placed fontwidth*1.5 (36 px) below the label line.
            screen.Blt(msgtexture,(Util.WINDOWSCREENWIDTH-
                        stageclrmsg.Length*fontwidth)/2,
                        Util.WINDOWSCREENHEIGHT/2-fontwidth/2);
            msgtexture.Release();
            msgtexture = smallfontrp.GetTexture(stagestartmsg,0);
            screen.Blt(msgtexture,(Util.WINDOWSCREENWIDTH-
                        stagestartmsg.Length*CornerCrashDefine.SMALLFONT_WIDTH)/2,
                        Util.WINDOWSCREENHEIGHT/2-CornerCrashDefine.SMALLFONT_WIDTH/2+(int)(fontwidth*1.5));
            msgtexture.Release();
        }
        
        /// <summary>
        /// 描画処理。(ステージ終了：イベント無し)
        /// </summary>
        public void DrawLayer_StgEndEvent() {
        }
        
        /// <summary>
        /// 描画処理。(制限時間到達)
        /// </summary>
        public void DrawLayer_StgClrEvent() {
            
            if(GameState.getInstance().State != GameState.Mode.CLEAR) {
                throw new CornerCrashException(this, MethodBase.GetCurrentMethod(), 
					"呼び出し時の状態が不正です。" );
            }
            // The banner has 9 characters, so x = (WINDOWSCREENWIDTH - 9*BIGFONT_WIDTH)/2, and it
            // sits 40 px above the vertical centre.
            msgtexture = bigfontrp.GetTexture(stageclrmsg,0);
			screen.Blt(msgtexture,(Util.WINDOWSCREENWIDTH-
						stageclrmsg.Length*CornerCrashDefine.BIGFONT_WIDTH)/2,
						Util.WINDOWSCREENHEIGHT/2-40);
			msgtexture.Release();
        }
        
        /// <summary>
        /// 描画処理。(ゲームオーバ)
        /// </summary>
        public void DrawLayer_GameOverEvent() {
            String str = "ゲームオーバー！！";
            // Placed the same way as the clear banner; this string also has 9 characters.
            msgtexture = bigfontrp.GetTexture(str,0);
			screen.Blt(msgtexture,(Util.WINDOWSCREENWIDTH-
						str.Length*CornerCrashDefine.BIGFONT_WIDTH)/2,
						Util.WINDOWSCREENHEIGHT/2-40);
			msgtexture.Release();
        }

        /// <summary>
        /// 描画処理。(ゲームクリア)
        /// </summary>
        public void DrawLayer_GameClearEvent() {
        }

        
        /// <summary>
        /// charputで置くキャラクターのマップ
        /// </summary>
        public BGMap Map
        {
            // Replaced by the main window on each stage change, so charput places characters on
            // the current map.
            set { map = value; }
        }

        /// <summary>
        /// レイヤー種別
        /// </summary>
        public override LayerType Type
        {
            // The main window searches layers by this type to update the map.
            get { return BaseLayer.LayerType.EVENTEXEC; }
        }
    }
}
