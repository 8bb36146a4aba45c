/*
 * Runs the stage event logic through a single shared instance. It copies the current stage's event
 * condition rows, checks them on each call against time, map position, flags, chance and hit
 * counts, and asks the event layer to run the rows that pass. Call order matters:
 * getInstance(table) creates the instance, the four-argument Init sets the event layer, start
 * stage and hit counters, and the three-argument Init reloads the rows on a stage change. Hit
 * notices go to the HitCounters object, which execEvent reads for its count conditions. nextstage
 * is either reset to the start stage or advanced past the current one.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CornerCrash;
using Belvedex.Draw;
using Belvedex.Input;

namespace CornerCrash
{
    class GameEventMng
    {
        // イベントＩＤ
        public const string StageEndID = "stageend";           // ステージクリアイベント
        public const string GameOverID = "gameover";            // ゲームオーバーイベント
        public const string UhoHitID = "uhohit";            // 鵜ヒットイベント
        public const string PoliceHitID = "policehit";            // ポリスヒットイベント


        // インスタンス
        protected static GameEventMng instance;


        // 草テーブル
        protected List<DataRecord> evttable;

        // 草イベント条件定義テーブル参照
        protected EvtConditionTbl mastertbl;

        // キャラ配置レイヤ参照
        protected CharacterLayer charlayer;

        // ゲームイベントレイヤ参照
        protected EventExecLayer eventlayer;

        // プレイヤーへの参照
        protected PlayerChar player;

        // ヒットカウンタ
        protected HitCounters hitcounters;

        // 次に参照すべきステージＩＤ
        protected int nextstage;

        // ゲーム開始時のステージＩＤ
        protected int firststg;

        // イベント発生のランダム判定用
        protected Random ExecRnd;

        /// <summary>
        /// Protected, so outside code gets the object through getInstance(table); nextstage starts
        /// at 0.
        /// </summary>
        protected GameEventMng()
        {
            nextstage = 0;
        } // GameEventMng()

        public static GameEventMng getInstance()
        {
            if (instance == null)
            {
                // The object built here only serves as the exception source and is not stored, so
                // instance stays null until getInstance(table) runs.
                throw new CornerCrashException(new GameEventMng(), MethodBase.GetCurrentMethod(), "インスタンスが生成されていません。");
            }

            return instance;
        } // getInstance()

        public static GameEventMng getInstance(EvtConditionTbl table)
        {
            // Once the instance exists it is returned as it is and table is ignored; InitMasterTbl
            // is the way to swap the table later.
            if (instance != null)
            {
                return instance;
            }

            // The new instance gets a Random seeded from the tick count for the chance conditions
            // in execEvent, and it keeps table as the master table.
            instance = new GameEventMng();

            // 判定用乱数の生成
            instance.ExecRnd = new Random(System.Environment.TickCount);

            instance.mastertbl = table;

            return instance;
        } // getInstance()

        /*
         * ステージ別状態初期化( 参照すべきステージＩＤ、プレイヤー参照、キャラクタレイヤ参照、ゲームイベントレイヤ参照 )
         * 
         *  stage = ゲーム開始ステージＩＤ
         */
        public void Init(Int32 stage, PlayerChar playerchar, CharacterLayer chlayer, EventExecLayer evtlayer)
        {
            // ゲームイベントレイヤ
            this.eventlayer = evtlayer;


            // ゲーム開始時のステージＩＤ
            firststg = stage;

            // ステージ別状態初期化
            Init(stage, playerchar, chlayer);

            // ヒットカウンタ
            hitcounters = new HitCounters();
            // Every counter method of this class works on this object, so the four-argument Init
            // must run before any hit notice or counter read; the three-argument Init used on a
            // stage change leaves the counters in place.
            hitcounters.Init();

        } // Init

        /*
         * ステージ切り替え
         */
        public void Init(Int32 stage, PlayerChar playerchar, CharacterLayer chlayer)
        {
            // プレイヤー参照
            getInstance().player = playerchar;

            // キャラクタレイヤ参照
            getInstance().charlayer = chlayer;

            // Rows left from the previous stage are dropped, and the list is rebuilt from
            // mastertbl for the given stage.
            if (evttable != null)
            {
                evttable.Clear();
            }

            // 草テーブル生成
            evttable = new List<DataRecord>();
            DataRecord rec;

            // 最初の条件
            rec = mastertbl.getFirstRecord(stage);

            // 条件無し
            if (rec == null)
            {
                // With no rows for the stage, evttable stays empty, and execEvent then checks only
                // the time and the goal.
                return;
            }

            // コピーしたレコードを追加
            evttable.Add(CopyRecord(rec));

            // 次の条件
            while ((rec = mastertbl.getNextRecord(stage)) != null)
            {
                // コピーしたレコードを追加
                evttable.Add(CopyRecord(rec));
            } // while ((rec = mastertbl.getNextRecord(stage)) != null)

            // イベントＩＤ順に並べ替え
            evttable.Sort(delegate(DataRecord p1, DataRecord p2)
            {
                // Orders the rows by ascending eventid, so ids 3, 1, 2 end up as 1, 2, 3;
                // execEvent relies on this order to decide when a chained event fires.
                return (Int32)p1["eventid", TypeCode.Int32] - (Int32)p2["eventid", TypeCode.Int32];
            });


        } // public void Init(Int32 stage, PlayerChar playerchar, CharacterLayer chlayer


        // レコードのコピー（enable を書き換えても条件定義テーブルは変わらない）
        private static DataRecord CopyRecord(DataRecord src)
        {
            // Values are copied through the string indexer, so the copy has its own dictionary
            // with the same keys and texts.
            DataRecord rec = new DataRecord();
            foreach (String key in src.defkeys)
            {
                rec[key] = src[key];
            }
            return rec;
        }

        /*
         * 草条件定義テーブル初期化
         */
        public void InitMasterTbl(EvtConditionTbl table)
        {
            if (mastertbl != null)
            {
                // The old table is disposed before the new one is kept, so no other code should
                // still be using it.
                mastertbl.Dispose();
            }

            mastertbl = table;
        } // InitMasterTbl()

        /*
         * 次ステージＩＤ初期化
         */
        public void InitNextStage()
        {
            // 次に参照すべきステージＩＤ
            nextstage = firststg;
        } // InitNextStage()

        /// <summary>
        /// Moves to the stage after GameState's current one, unlike InitNextStage, which goes back
        /// to the start stage saved by the four-argument Init.
        /// </summary>
        public void UpdateNextStage()
        {
            // 次に参照すべきステージＩＤ
            nextstage = GameState.getInstance().stage + 1;
        } // UpdateNextStage()


        /*
         * 配置キャラクタ追加
         */
        public void addCharacter(Character character)
        {
            // キャラクタリスト参照
            character.setCharacters(charlayer.Characters);

            // The character is handed the layer's shared list before it is added, so it sees the
            // same list that holds it.
            charlayer.addCharacter(character);

        } // addCharacter()


        /*
         * イベント発生
         */
        public void execEvent()
        {
            // The checks run in a set order: time out, then goal, then the condition rows.
            if (GameState.getInstance().State != GameState.Mode.MAIN)
            {
                return;
            } // if

            if (LimitTimes.getInstance().CurTime == 0)
            {
                // A remaining time of 0 ends the game before the goal or any row is looked at.
                GameState.getInstance().State = GameState.Mode.GAMEOVER;
                return;
            }

            if (player.CurPosOfBGType == BGMap.BGType.GOAL)
            {
                // Standing on a goal tile requests the stage end and skips the rows for this call.
                eventlayer.EventExecRequest(GameEventMng.StageEndID);
                return;
            } // if

            // イベントを確認
            for (Int32 i = 0; i < evttable.Count; i++)
            {
                // 実行が許可されているか否かのチェック
                if ((Int32)evttable[i]["enable", TypeCode.Int32] != 1)
                {
                    continue;
                }

                // イベント実行判定
                Boolean chk = true;

                // A row fires only if every key passes: chk starts true and any failing key clears
                // it, while the loop still visits the remaining keys.
                foreach (var key in evttable[i].defkeys)
                {
                    // Inside this switch, continue moves on to the next key of the foreach.
                    switch (key)
                    {
                        // 判定対象外の項目
                        case "eventid":
                            // These bookkeeping columns are not conditions.
                            continue;
                        case "stageid":
                            continue;
                        case "enable":
                            continue;
                        case "execevent":
                            continue;
                        case "nextevtid":
                            continue;
                        // ランダムチェック
                        case "random":
                            // チェックしない
                            if ((Int32)evttable[i][key, TypeCode.Int32] == 0)
                            {
                                continue;
                            }

                            // 一致しない
                            if ((Int32)evttable[i][key, TypeCode.Int32] <= ExecRnd.Next() % 10000)
                            {
                                // A nonzero random value passes when a draw modulo 10000 falls
                                // below it; with 2500 the row passes for remainders 0 to 2499,
                                // about one call in four.
                                chk = false;
                            }
                            continue;
                        // フラグアップ判定
                        case "upflags":
                            String upflags = evttable[i]["upflags"];
                            // An empty text means no flag condition; otherwise each line of the
                            // text is one flag name handed to FlagConditionTbl.
                            if (upflags == "")
                            {
                                continue;
                            }

                            // 改行区切りでチェック
                            if (FlagConditionTbl.getInstance().IsUpFlags(upflags.Split("\n".ToCharArray())) == false)
                            {
                                chk = false;
                            }

                            continue;
                        // フラグダウン判定
                        case "downflags":
                            String downflags = evttable[i]["downflags"];
                            // Uses the same one-flag-per-line format as upflags, tested with
                            // IsDownFlags.
                            if (downflags == "")
                            {
                                continue;
                            }

                            // 改行区切りでチェック
                            if (FlagConditionTbl.getInstance().IsDownFlags(downflags.Split("\n".ToCharArray())) == false)
                            {
                                chk = false;
                            }

                            continue;
                        // 時間指定チェック
                        case "time":
                            // チェックしない
                            if ((Int32)evttable[i][key, TypeCode.Int32] == 0)
                            {
                                continue;
                            }

                            // 一致しない
                            if (charlayer.Time / CornerCrashDefine.EVENTEXEC_TIME_BASE <= (Int32)evttable[i][key, TypeCode.Int32])
                            {
                                // The row waits until charlayer.Time divided by
                                // EVENTEXEC_TIME_BASE exceeds the stored value; a value of 0 turns
                                // the check off.
                                chk = false;
                            }
                            continue;
                        // マップＸチェック
                        case "mapx":
                            // Passes only when the player's left edge lies in tile column mapx and
                            // its right edge, x plus sprite width, lies in that same column. With
                            // a tile width of 32, x 64 and width 16 give columns 2 and 2 and pass
                            // for mapx 2, while x 56 gives columns 1 and 2 and fails.
                            if (player.x / BGMap.MAPCHIP_WIDTH != (Int32)evttable[i][key, TypeCode.Int32])
                            {
                                chk = false;
                            }
                            if( player.x / BGMap.MAPCHIP_WIDTH != (player.x + player.sprite.width) / BGMap.MAPCHIP_WIDTH ){
                                chk = false;
                            }
                            continue;
                         // マップＹチェック
                        case "mapy":
                            // Applies the same test to rows: the player's top and bottom edges
                            // must both fall in tile row mapy.
                            if( player.y / BGMap.MAPCHIP_HEIGHT != (Int32)evttable[i][key, TypeCode.Int32] ){
                                chk = false;
                            }
                            
                            if( player.y / BGMap.MAPCHIP_HEIGHT != (player.y + player.sprite.height) / BGMap.MAPCHIP_HEIGHT ){
                                chk = false;
                            }
                            continue;
                            
                       
                        // Any other key is read as a hit-counter name and must hold integer text,
                        // because Int32.Parse runs on it; the row waits until that counter reaches
                        // the value, so 3 needs at least three hits.
                        default:
                            // チェックしない
                            if ((Int32)evttable[i][key, TypeCode.Int32] == 0)
                            {
                                continue;
                            }



                            // 山頭に至るキャラ数未満である
                            if (hitcounters.RefHitCounters(key) < (Int32)evttable[i][key, TypeCode.Int32])
                            {
                                chk = false;
                            }
                            continue;
                    } // switch
                } // foreach

                if (chk == true)
                {
                    // イベント次第の場合
                    if (evttable[i]["execevent"] == "0")
                    {
                        // An execevent of "0" makes the row end the stage instead of running a
                        // named event.
                        eventlayer.EventExecRequest(GameEventMng.StageEndID);
                    }
                    else
                    {
                        Console.WriteLine("イベント発生 : イベントID="+evttable[i]["eventid", TypeCode.Int32]);
                        eventlayer.EventExecRequest(evttable[i]["execevent"]);
                    }

                    // 一度実行したイベントは不許可とする
                    evttable[i]["enable", TypeCode.Int32] = 0;

                    // 次のイベントを実行許可状態とする
                    if ((Int32)evttable[i]["nextevtid", TypeCode.Int32] == 0)
                    {
                        continue;
                    } // if ((Int32)evttable[i]["nextevtid", TypeCode.Int32] == 0)

                    // 次のイベントＩＤ = 今のイベントＩＤと一緒
                    for (Int32 j = 0; j < evttable.Count; j++)
                    {
                        // Every row whose eventid equals nextevtid is enabled. Because the rows
                        // are sorted by eventid and i keeps counting up, a chained row with a
                        // higher id is checked later in this same call and can fire at once, while
                        // one with a lower id waits for the next call.
                        Int32 k = (Int32)evttable[j]["eventid", TypeCode.Int32];
                        if (k == (Int32)evttable[i]["nextevtid", TypeCode.Int32])
                        {
                            evttable[j]["enable", TypeCode.Int32] = 1;
                        } // if (k == (Int32)evttable[i]["nextevtid"])

                    } // for (Int32 j = 0; j < evttable.Count; j++)
                } // if (chk == true)

            } // for (Int32 i = 0; i < evttable.Count; i++)
        } // execEvent()


        // 鵜飛行ヒットイベント
        public void UhoHitEventExec()
        {
            eventlayer.EventExecRequest(GameEventMng.UhoHitID);
        } // UhoHitEventExec()

        // ポリス飛行ヒットイベント
        public void PoliceHitEventExec()
        {
            eventlayer.EventExecRequest(GameEventMng.PoliceHitID);
        } // PoliceHitEventExec()

        // イベント発生
        public void EventExecRequest(String id)
        {
            // Lets other code request any event id without holding the event layer; eventlayer is
            // set only by the four-argument Init.
            eventlayer.EventExecRequest(id);
        }


        // ゲームイベント通知：キャラとヒット( キャラ種別 )
        public void charHitNotice(CornerCrashDefine.characterType uniqtype)
        {
            // 当たり判定のカウントをインクリメント
            hitcounters.incHitcounter(uniqtype);
        } // charHitNotice()

        // ゲームイベント通知：キャラとヒット( キャラ種別、当たり判定回数 )
        public void charHitNotice(CornerCrashDefine.characterType uniqtype, Int32 count)
        {
            // 当たり判定のカウントを加算
            hitcounters.addHitcounter(uniqtype, count);
        } // charHitNotice()

        // ヒットカウンタの参照
        public Int32 RefHitCounters(String key)
        {
            return hitcounters.RefHitCounters(key);
        } // RefHitCounters();

        // ヒットカウンタの参照
        public Int32 RefHitCounters(CornerCrashDefine.characterType key)
        {
            return hitcounters.RefHitCounters(key);
        } // RefHitCounters();

        // ヒットカウンタの参照
        public Int32 RefBackHitCounters(String key)
        {
            return hitcounters.RefBackHitCounters(key);
        } // RefBackHitCounters();

        // ヒットカウンタの参照
        public Int32 RefBackHitCounters(CornerCrashDefine.characterType key)
        {
            return hitcounters.RefBackHitCounters(key);
        } // RefBackHitCounters();

        // 後ろからヒットした回数のカウント
        public void addBackHitcounter(CornerCrashDefine.characterType key, Int32 cnt)
        {
            hitcounters.addBackHitcounter(key, cnt);
        } // addBackHitcounter()

        // 後ろからヒットした回数のカウント
        public void incBackHitcounter(CornerCrashDefine.characterType key)
        {
            hitcounters.incBackHitcounter(key);
        } // incBackHitcounter()

        // ヒットカウンタをクリア
        public void clearHitcounter(CornerCrashDefine.characterType key)
        {
            hitcounters.clearHitcounter(key);
        } // clearHitcounter()

        // ヒットカウンタをクリア
        public void clearHitcounter(String key)
        {
            hitcounters.clearHitcounter(key);
        } // clearHitcounter()

        // ヒットカウンタを全てクリア
        public void clearHitcounters()
        {
            hitcounters.clearHitcounters();
        } // clearHitcounters()

        // ヒットカウンタの参照
        public HitCounters HitCounters
        {
            get
            {
                // CounterLayer reads DefKeys from this object to learn the counter keys.
                return hitcounters;
            }
        } // HitCounters()

        // 次ステージＩＤ
        public Int32 NextStage
        {
            get
            {
                // Set to 0 by the constructor and changed only by InitNextStage and
                // UpdateNextStage.
                return nextstage;
            }
        }
    } // class GameEventMng
}
