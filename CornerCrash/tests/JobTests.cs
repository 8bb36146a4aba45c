/*
 * Plays each job through a fresh Game, the way a player would. Keys and clicks go in through
 * InputState, the game's timers are advanced by hand with Tick, and private fields are read by
 * reflection to check the mode, scores, events, story text and characters. Each test disposes its
 * Game, which releases the keys and disposes the window, so the next test starts from nothing
 * held.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace CornerCrash.Tests
{
	/// <summary>
	/// One test a job, played through MainWindow as a player plays it.
	/// </summary>
	public class JobTests
	{
		static Character Find(Game g, CornerCrashDefine.characterType type)
		{
			// Returns the first character of that type, or null when the layer has none.
			return g.Layer<CharacterLayer>().Characters.Find(c => c.UniqCharType == type);
		}

		[Fact]
		public void Start_LoadsEverythingAndShowsTheTitle()
		{
			using (Game g = new Game()) {
				Assert.True(FormInfo.getInstance().IsActive);
				Assert.Equal(GameState.Mode.TITLE, g.State);
				Assert.Equal(1, GameState.getInstance().stage);
				// Two ticks with no key down leave the title in place.
				g.Tick(2);
				Assert.Equal(GameState.Mode.TITLE, g.State);
			}
		}

		[Fact]
		public void OpeningStory_FadesInItsLayerTypesTheTextAndStopsAtNextstage()
		{
			using (Game g = new Game()) {
				g.Press(Keys.Space);
				Assert.Equal(GameState.Mode.SHORTSTORY, g.State);
				// Each click is a two-tick left-button press; clicking stops once the story halts
				// at NEXTSTAGE.
				g.ClickUntil(GameState.Mode.NEXTSTAGE);
				SinarioEngine sse = SinarioEngine.getInstance();
				Assert.True(sse.IsExit);
				Assert.True(Game.Get<ImageLayers>(sse, "forelayers").IsSet("bg"));
				Assert.Equal("ここは曲がり角の多い町。\n角で女の子とぶつかると、いいことがあるらしい。",
					Game.Get<StringBuilder>(sse, "disptxt").ToString());
			}
		}

		[Fact]
		public void StageStart_SpaceStartsPlay()
		{
			using (Game g = new Game()) {
				g.Press(Keys.Space);
				g.ClickUntil(GameState.Mode.STGSTART);
				Assert.Equal(1, GameState.getInstance().stage);
				// Stage 1 starts with 90 on the limit timer.
				Assert.Equal(90, LimitTimes.getInstance().CurTime);
				g.Press(Keys.Space);
				Assert.Equal(GameState.Mode.MAIN, g.State);
			}
		}

		[Fact]
		public void Walking_BlockChipsStopThePlayerAndTheViewScrolls()
		{
			using (Game g = new Game()) {
				g.StartStage1();
				PlayerChar p = g.Player;
				Assert.Equal(112, p.x);
				g.Press(Keys.Left);
				// x stays at 112 after a Left press, against the block chip on that side.
				Assert.Equal(112, p.x);
				// Right held for 45 ticks carries the player past x 384, and the background's
				// basex goes above 0 as the view scrolls.
				g.Press(Keys.Right, 45);
				Assert.True(p.x > 384);
				Assert.True(Game.Get<int>(g.Layer<BGLayer>(), "basex") > 0);
			}
		}

		[Fact]
		public void Bump_AtACornerCountsAHitAddsPointsAndOpensItsEvent()
		{
			using (Game g = new Game()) {
				g.StartStage1();
				// The player waits just above the crossroads; the girl walks right into him.
				PlayerChar p = g.PlaceForBump(464, 304, Character.NowDirection.BOTTOM, 448, 336);
				// The bump has at most three ticks to turn the mode into EVENT.
				g.TickUntil(GameState.Mode.EVENT, 3);
				Assert.Equal(1, GameEventMng.getInstance().RefHitCounters(CornerCrashDefine.characterType.Onyanoko));
				// The corner bump leaves 1100 points and opens firsthit.
				Assert.Equal(1100, p.GamePoint);
				Assert.Equal("firsthit", Game.Get<DataRecord>(g.Layer<EventExecLayer>(), "evtrec")["eventid"]);
			}
		}

		[Fact]
		public void ConditionEvent_TimeFiresItsEventAndEnablesTheNext()
		{
			using (Game g = new Game()) {
				g.StartStage1();
				// The layer's time is set far enough on for the time rule to fire within three
				// ticks.
				Game.Set(g.Layer<CharacterLayer>(), "time", 4L * 30);
				g.TickUntil(GameState.Mode.EVENT, 3);
				Assert.Equal("intro", Game.Get<DataRecord>(g.Layer<EventExecLayer>(), "evtrec")["eventid"]);
				List<DataRecord> rules = Game.Get<List<DataRecord>>(GameEventMng.getInstance(), "evttable");
				// Firing intro turns rule 1 off and rule 3 on.
				Assert.Equal("0", rules.Find(r => r["eventid"] == "1")["enable"]);
				Assert.Equal("1", rules.Find(r => r["eventid"] == "3")["enable"]);
			}
		}

		[Fact]
		public void EventWindow_PagesThroughTheChainAndCloses()
		{
			using (Game g = new Game()) {
				g.StartStage1();
				GameEventMng.getInstance().EventExecRequest("firsthit");
				g.TickUntil(GameState.Mode.EVENT, 3);
				// SPACE held: each line stays at least five frames.
				Dictionary<string, int> shown = new Dictionary<string, int>();
				// Space is set down and is not released inside the loop, so every tick sees it
				// held.
				Belvedex.Input.InputState.SetKey((int)Keys.Space, true);
				for (int i = 0; i < 200 && g.State == GameState.Mode.EVENT; i++) {
					g.Tick();
					DataRecord rec = Game.Get<DataRecord>(g.Layer<EventExecLayer>(), "evtrec");
					string text = Game.Get<string>(g.Layer<EventExecLayer>(), "dispmsg");
					// Counts the ticks each event id's message is on screen; ticks with no record
					// or an empty message are not counted.
					if (rec != null && text != "") {
						shown[rec["eventid"]] = (shown.ContainsKey(rec["eventid"]) ? shown[rec["eventid"]] : 0) + 1;
					}
				}
				// Only firsthit and firsthit2 are shown, and the second lasts at least five ticks
				// before the mode is MAIN again.
				Assert.Equal(new[] { "firsthit", "firsthit2" }, shown.Keys);
				Assert.True(shown["firsthit2"] >= 5);
				Assert.Equal(GameState.Mode.MAIN, g.State);
			}
		}

		[Fact]
		public void TimeOut_EndsTheGameAndANewGameStartsAtStage1()
		{
			using (Game g = new Game()) {
				g.StartStage1();
				List<DataRecord> rules = Game.Get<List<DataRecord>>(GameEventMng.getInstance(), "evttable");
				// Rule 0 is switched off for this game; after the new game it is expected back at
				// "1".
				rules[0]["enable"] = "0";
				// Takes 1000 off the 90 left on the limit timer.
				LimitTimes.getInstance().DecCurTime(1000);
				g.TickUntil(GameState.Mode.GAMEOVER, 3);
				g.Press(Keys.Space);
				Assert.Equal(GameState.Mode.TITLE, g.State);
				g.StartStage1();
				Assert.Equal(1, GameState.getInstance().stage);
				Assert.Equal(90, LimitTimes.getInstance().CurTime);
				rules = Game.Get<List<DataRecord>>(GameEventMng.getInstance(), "evttable");
				Assert.Equal("1", rules[0]["enable"]);
			}
		}

		[Fact]
		public void StageClear_TheGoalLeadsThroughTheStoryToTheNextStage()
		{
			using (Game g = new Game()) {
				g.StartStage1();
				g.ReachGoal();
				g.Press(Keys.Space);
				Assert.Equal(2, GameState.getInstance().stage);
				g.ClickUntil(GameState.Mode.STGSTART);
				Assert.Contains("今日は誰ともぶつからなかった。", Game.Get<StringBuilder>(SinarioEngine.getInstance(), "disptxt").ToString());
				// Stage 2 starts with 45 on the limit timer, the yandere on the map and the player
				// at 112, 560.
				Assert.Equal(45, LimitTimes.getInstance().CurTime);
				Assert.NotNull(Find(g, CornerCrashDefine.characterType.Yandere));
				Assert.Equal(new[] { 112, 560 }, new[] { g.Player.x, g.Player.y });
			}
		}

		[Fact]
		public void TheEnd_NoNextMapClosesTheWindow()
		{
			using (Game g = new Game()) {
				g.StartStage1();
				// Clears stage 1 and plays into stage 2, then clears stage 2; only after stage 1
				// does the loop start play again.
				for (int stage = 1; stage <= 2; stage++) {
					g.ReachGoal();
					g.Press(Keys.Space);
					if (stage == 1) {
						g.ClickUntil(GameState.Mode.STGSTART);
						g.Press(Keys.Space);
						g.TickUntil(GameState.Mode.MAIN);
					}
				}
				// The message box saying there are no more stages is closed as soon as it shows.
				Timer closer = new Timer { Interval = 100 };
				// A Forms timer ticks while the message box's modal loop runs, and it closes the
				// first open form that is not the game window.
				closer.Tick += delegate {
					foreach (Form f in Application.OpenForms) {
						if (f != g.Window) { f.Close(); break; }
					}
				};
				closer.Start();
				g.ClickUntil(GameState.Mode.NEXTSTAGE);
				g.Tick(2);
				closer.Stop();
				// After the last stage the layer list is empty and the window is hidden.
				Assert.Empty(g.Layers);
				Assert.False(g.Window.Visible);
			}
		}

		[Fact]
		public void LimitedView_CharactersOutsideTheMaskAreHidden()
		{
			using (Game g = new Game()) {
				g.StartStage1();
				// The BlindLayer sits directly after the CharacterLayer in the layer list.
				Assert.IsType<BlindLayer>(g.Layers[g.Layers.IndexOf(g.Layer<CharacterLayer>()) + 1]);
				Character near = Find(g, CornerCrashDefine.characterType.Kaisyain);
				// Moved to 200, 112, close to the player, this character is drawn after ten ticks,
				// while the police is not.
				near.x = 200; near.y = 112;
				g.Tick(10);
				Assert.True(near.sprite.enable);
				Assert.False(Find(g, CornerCrashDefine.characterType.Police).sprite.enable);
			}
		}
	}
}
