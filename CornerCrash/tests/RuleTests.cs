/*
 * Checks the rules that the jobs rest on, one at a time: record conversion, the event chain, flag
 * expressions and flags, hit event matching, map list loading, text wrapping, the scenario tag
 * parser and engine, bumps, stamina, and the charput and flag events. Table tests build their
 * input in temp files. The others run on a fresh Game and reach private fields and methods by
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace CornerCrash.Tests
{
	/// <summary>
	/// The rules, branches and error paths the jobs rest on.
	/// </summary>
	public class RuleTests
	{
		static string TempFile(string text)
		{
			// GetTempFileName creates an empty file with a unique name, and the text is written
			// over it as UTF-8 with no byte order mark.
			string path = Path.GetTempFileName();
			File.WriteAllText(path, text, new UTF8Encoding(false));
			return path;
		}

		[Fact]
		public void DataRecord_ConvertsBetweenTextAndInt32()
		{
			DataRecord rec = new DataRecord();
			// Setting through the Int32 index stores the text "1", which reads back both as a
			// string and as an int.
			rec["enable", TypeCode.Int32] = 1;
			Assert.Equal("1", rec["enable"]);
			Assert.Equal(1, rec["enable", TypeCode.Int32]);
			rec["name"] = "abc";
			Assert.Equal("abc", rec["name", TypeCode.String]);
			// Text that is not a number fails as Int32 with FormatException, Boolean is rejected
			// with the game's own exception, and a missing key throws KeyNotFoundException.
			Assert.Throws<FormatException>(() => rec["name", TypeCode.Int32]);
			Assert.Throws<CornerCrashException>(() => rec["name", TypeCode.Boolean]);
			Assert.Throws<KeyNotFoundException>(() => rec["none"]);
		}

		[Fact]
		public void EventTbl_FollowsTheChainToEndAndRejectsAMissingId()
		{
			EventTbl tbl = new EventTbl();
			// Three records: a leads to b, b ends the chain, and c points at "lost", which has no
			// record.
			tbl.ReadCsv(TempFile("eventid,nextevtid\na,b\nb,end\nc,lost\n"));
			Assert.Equal("a", tbl.getEventRecord("a")["eventid"]);
			// With no id, the next record of the chain comes back: b after a, then null once b's
			// nextevtid is end.
			Assert.Equal("b", tbl.getEventRecord()["eventid"]);
			Assert.Null(tbl.getEventRecord());
			Assert.Throws<CornerCrashException>(() => tbl.getEventRecord("zzz"));
			tbl.getEventRecord("c");
			// Following c's nextevtid throws, because no record has the id lost.
			Assert.Throws<CornerCrashException>(() => tbl.getEventRecord());
		}

		[Fact]
		public void FlagConditionTbl_ExpressionsFlagsAndStageRules()
		{
			using (Game g = new Game()) {
				FlagConditionTbl flags = FlagConditionTbl.getInstance();
				// The number comes first and the value is compared against it: "3>=" with 2 tests
				// 3 >= 2 (true), and "3<" with 2 tests 3 < 2 (false). Spaces around either part
				// are allowed, and a number with no operator throws.
				Assert.True(flags.ExecExpression("3>=", 2));
				Assert.False(flags.ExecExpression("3<", 2));
				Assert.True(flags.ExecExpression(" 1== ", 1));
				Assert.True(flags.ExecExpression("3 >=", 2));
				Assert.False(flags.ExecExpression("2!=", 2));
				Assert.Throws<CornerCrashException>(() => flags.ExecExpression("2", 2));

				// An unknown flag counts as down, not up.
				Assert.False(flags.IsUpFlags(new[] { "unknown" }));
				Assert.True(flags.IsDownFlags(new[] { "unknown" }));

				// flagconf.csv: on stage 2, "bumped" is set when Onyanoko was hit at least once.
				flags.setFlags(2);
				// Before any hit, the stage 2 rules leave bumped false; one hit on Onyanoko and a
				// second setFlags raise it.
				Assert.False(flags.flaglist["bumped"]);
				GameEventMng.getInstance().charHitNotice(CornerCrashDefine.characterType.Onyanoko);
				flags.setFlags(2);
				Assert.True(flags.IsUpFlags(new[] { "bumped" }));
				Assert.False(flags.IsDownFlags(new[] { "bumped" }));
			}
		}

		[Fact]
		public void FlagSection_AfterABumpTheStoryTakesTheBumpedSection()
		{
			using (Game g = new Game()) {
				g.StartStage1();
				GameEventMng.getInstance().charHitNotice(CornerCrashDefine.characterType.Onyanoko);
				g.ReachGoal();
				g.Press(Keys.Space);
				g.ClickUntil(GameState.Mode.STGSTART);
				string text = Game.Get<StringBuilder>(SinarioEngine.getInstance(), "disptxt").ToString();
				Assert.Contains("あの子とぶつかった。", text);
				Assert.DoesNotContain("今日は誰とも", text);
			}
		}

		[Fact]
		public void HitEvtDefTbl_MatchesCharacterSideCountAndFlags()
		{
			using (Game g = new Game()) {
				// The singleton is cleared again so that GenInstance builds it from the table
				// below.
				typeof(HitEvtDefTbl).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
				// The stage 2 row must not match on stage 1. The other rows cover the back side, a
				// hit count of 1 to 2, the flag met up, and the flag met down.
				HitEvtDefTbl.GenInstance(TempFile(
					"stageid,charid,isback,min,max,upflags,downflags,execevent\n" +
					"2,Onyanoko,,,,,,other\n" +
					"1,Onyanoko,1,,,,,back\n" +
					"1,Onyanoko,,1,2,,,second\n" +
					"1,Onyanoko,,,,met,,metflag\n" +
					"1,Onyanoko,,,,,met,front\n"));
				HitEvtDefTbl tbl = HitEvtDefTbl.getInstance();
				tbl.InitStage(1);
				GameEventMng mng = GameEventMng.getInstance();
				CornerCrashDefine.characterType ony = CornerCrashDefine.characterType.Onyanoko;

				// With no hits and met unset, a back bump gives back. A front bump skips second
				// and metflag and gives front, because met counts as down.
				Assert.Equal("back", tbl.EventSearch(ony, true));
				Assert.Equal("front", tbl.EventSearch(ony, false));
				mng.charHitNotice(ony);
				// After one hit the count lies in 1 to 2, and second is returned over front.
				Assert.Equal("second", tbl.EventSearch(ony, false));
				// After the second notice, second no longer matches, and raising met makes metflag
				// the match; clearing met brings front back.
				mng.charHitNotice(ony, 2);
				FlagConditionTbl.getInstance().setFlags(new[] { "met" });
				Assert.Equal("metflag", tbl.EventSearch(ony, false));
				FlagConditionTbl.getInstance().resetFlags(new[] { "met" });
				Assert.Equal("front", tbl.EventSearch(ony, false));
				// A character with no row gives null.
				Assert.Null(tbl.EventSearch(CornerCrashDefine.characterType.Police, false));
			}
		}

		[Fact]
		public void MapDataFiles_ListsMustHaveTheSameCount()
		{
			// A unique temp folder holds three one-line map files, and the list files name them.
			string dir = Path.Combine(Path.GetTempPath(), "maps" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			foreach (string f in new[] { "m.txt", "c.txt", "v.txt" }) File.WriteAllText(Path.Combine(dir, f), "0001\n");
			string two = TempFile("m.txt\nm.txt\n"), one = TempFile("c.txt\n"), mv = TempFile("v.txt\n");

			// One entry in each list gives one map, and its first row "0001" reads as the cells 0
			// and 1.
			MapDataFiles files = new MapDataFiles(dir, "", one, TempFile("c.txt\n"), mv);
			files.ReadMapFiles();
			Assert.Equal(1, files.MapCount);
			Assert.Equal(new[] { 0, 1 }, files[0].getCnvMapData()[0]);

			// Lists of unequal length throw (two maps against one name or view entry), and so does
			// a list that names a missing map file.
			Assert.Throws<CornerCrashException>(() => new MapDataFiles(dir, "", two, one, mv).ReadMapFiles());
			Assert.Throws<CornerCrashException>(() => new MapDataFiles(dir, "", one, one, TempFile("v.txt\nv.txt\n")).ReadMapFiles());
			Assert.Throws<FileNotFoundException>(() => new MapDataFiles(dir, "", TempFile("none.txt\n"), one, mv).ReadMapFiles());

			// Extra maps: the lists in ex/m1, the maps in ex/m1/maps.
			string ex = dir + "ex";
			// The base folder "nowhere" does not exist, so the map read here comes from ex/m1/maps
			// through ex/m1/list.txt and gives the cells 0 and 2.
			Directory.CreateDirectory(Path.Combine(ex, "m1", "maps"));
			File.WriteAllText(Path.Combine(ex, "m1", "maps", "m.txt"), "0002\n");
			File.WriteAllText(Path.Combine(ex, "m1", "list.txt"), "m.txt\n");
			MapDataFiles exfiles = new MapDataFiles("nowhere", ex, one, one, mv);
			exfiles.ReadExMapFiles("m1", "maps", "list.txt", "list.txt", "list.txt");
			Assert.Equal(new[] { 0, 2 }, exfiles[0].getCnvMapData()[0]);
		}

		[Fact]
		public void DispStringBuild_WrapsAt31CharactersAndKeepsLineBreaks()
		{
			// Forty characters at size 24 wrap after 31, leaving 9 on the second line; an inner
			// line break is kept and a leading one is dropped.
			string longline = new string('あ', 40);
			Assert.Equal(new string('あ', 31) + "\n" + new string('あ', 9), Util.DispStringBuild(longline, 24));
			Assert.Equal("ab\ncd", Util.DispStringBuild("ab\ncd", 24));
			Assert.Equal("ab", Util.DispStringBuild("\nab", 24));
		}

		/// <summary>
		/// Calls the private ParseTag with 1 as the start position. Invoke writes the ref or out
		/// results back into args[1] and args[2] (tag name and attributes), and the return value is
		/// stored in args[0]. The inner exception is rethrown so that Assert.Throws sees the game's
		/// exception type.
		/// </summary>
		static object[] ParseTag(string text)
		{
			SinarioEngine sse = SinarioEngine.getInstance();
			Game.Get<CurrentSinario>(sse, "curSinario").sinario = text;
			object[] args = { 1, null, null };
			try {
				args[0] = typeof(SinarioEngine).GetMethod("ParseTag", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(sse, args);
			} catch (TargetInvocationException e) {
				throw e.InnerException;
			}
			return args;
		}

		[Fact]
		public void ScenarioParser_QuotesEscapesAndUnclosedTags()
		{
			using (Game g = new Game()) {
				object[] r = ParseTag("[image storage=\"a b].png\" layer=bg]x");
				Assert.Equal("image", r[1]);
				Dictionary<string, string> elm = (Dictionary<string, string>)r[2];
				Assert.Equal("a b].png", elm["storage"]);
				Assert.Equal("bg", elm["layer"]);
				// 34 is the index of the closing ], past the ] at 19 inside the quotes.
				Assert.Equal(34, r[0]);

				// Inside quotes, backslash-quote gives a quote and a doubled backslash gives one
				// backslash.
				elm = (Dictionary<string, string>)ParseTag("[image storage=\"x\\\"y\\\\z\"]")[2];
				Assert.Equal("x\"y\\z", elm["storage"]);
				// findTagEnd likewise returns 8, the index of the closing ], skipping the quoted ]
				// at 6.
				Assert.Equal(8, SinarioTag.findTagEnd(0, "[a b=\"]\"]"));

				// An unknown escape, an unclosed quote, a tag with no ], an empty tag, and
				// findTagEnd with no closing ] all throw.
				Assert.Throws<CornerCrashException>(() => ParseTag("[image storage=\"x\\q\"]"));
				Assert.Throws<CornerCrashException>(() => ParseTag("[image storage=\"abc"));
				Assert.Throws<CornerCrashException>(() => ParseTag("[wait"));
				Assert.Throws<CornerCrashException>(() => ParseTag("[]"));
				Assert.Throws<CornerCrashException>(() => SinarioTag.findTagEnd(0, "[a b=\"]\" c"));
			}
		}

		[Fact]
		public void Scenario_ZeroTimeFadeEndsAndAClosingCommentIsNotShown()
		{
			using (Game g = new Game()) {
				SinarioEngine sse = SinarioEngine.getInstance();
				// A fade of time 0, a wait for it, and a ';' comment as the last part.
				Game.Get<CurrentSinario>(sse, "curSinario").sinario = "[fadein time=0][wt];note";
				Game.Set(sse, "curtxtpnt", 0);
				sse.Start();
				// Lets some time pass before the first Control, which must end the wait of the
				// zero-length fade.
				System.Threading.Thread.Sleep(20);
				sse.Control();
				Assert.False(Game.Get<bool>(sse, "istranswait"));
				// With fetch set, the next Control runs to the end: the engine turns off and the
				// comment adds no text.
				Game.Set(sse, "fetch", true);
				sse.Control();
				Assert.False(sse.Enable);
				Assert.Equal("", Game.Get<StringBuilder>(sse, "disptxt").ToString());
			}
		}

		[Fact]
		public void Uho_ImmunityAfterAHitCountsDownEachFrame()
		{
			using (Game g = new Game()) {
				g.StartStage1();
				g.StartStage2();
				Character uho = g.Layer<CharacterLayer>().Characters.Find(c => c.CharType == CornerCrashDefine.characterType.Uho);
				// Ten ticks take 300 down to 290, one per tick.
				Game.Set(uho, "noHitTimeCnt", 300);
				g.Tick(10);
				Assert.Equal(290, Game.Get<int>(uho, "noHitTimeCnt"));
			}
		}

		[Fact]
		public void Bump_FromBehindCostsPointsAndNoPointsOffACorner()
		{
			using (Game g = new Game()) {
				g.StartStage1();
				// Both face right on a plain road: the player runs into her back.
				PlayerChar p = g.PlaceForBump(240, 112, Character.NowDirection.RIGHT, 236, 112);
				g.TickUntil(GameState.Mode.EVENT, 3);
				Assert.Equal(0, p.GamePoint);
				Assert.Equal(1, GameEventMng.getInstance().RefBackHitCounters(CornerCrashDefine.characterType.Onyanoko));
				Assert.Equal("himei", Game.Get<DataRecord>(g.Layer<EventExecLayer>(), "evtrec")["eventid"]);
			}
			using (Game g = new Game()) {
				g.StartStage1();
				// Same crossing as at the corner, but on the plain road of row 1.
				PlayerChar p = g.PlaceForBump(272, 80, Character.NowDirection.BOTTOM, 240, 112);
				g.Tick(3);
				Assert.Equal(1000, p.GamePoint);
				Assert.Equal(0, GameEventMng.getInstance().RefHitCounters(CornerCrashDefine.characterType.Onyanoko));
			}
		}

		[Fact]
		public void Bump_PoliceOpensItsEventAndTheYandereAddsBlood()
		{
			using (Game g = new Game()) {
				g.StartStage1();
				Character police = g.Layer<CharacterLayer>().Characters.Find(c => c.CharType == CornerCrashDefine.characterType.Police);
				// Putting the police on the player's cell makes the bump happen within three
				// ticks.
				police.x = g.Player.x; police.y = g.Player.y;
				g.TickUntil(GameState.Mode.EVENT, 3);
				Assert.Equal("policehit", Game.Get<DataRecord>(g.Layer<EventExecLayer>(), "evtrec")["eventid"]);
			}
			using (Game g = new Game()) {
				g.StartStage1();
				g.StartStage2();
				Character yandere = g.Layer<CharacterLayer>().Characters.Find(c => c.UniqCharType == CornerCrashDefine.characterType.Yandere);
				yandere.x = g.Player.x; yandere.y = g.Player.y;
				g.TickUntil(GameState.Mode.EVENT, 3);
				// One more tick after EVENT comes before the effect layer's current task is
				// checked for BLOOD.
				g.Tick();
				Assert.Equal("yandere", Game.Get<DataRecord>(g.Layer<EventExecLayer>(), "evtrec")["eventid"]);
				Assert.Equal(Effect.EffectType.BLOOD, Game.Get<Effect.EffectType>(Game.Get<Effect>(EffectLayer.getInstance(), "task"), "type"));
			}
		}

		[Fact]
		public void StoryRunOut_GameClearReturnsToTheTitle()
		{
			using (Game g = new Game()) {
				g.StartStage1();
				g.ReachGoal();
				// As if the story had no part left for this stage.
				Game.Set(SinarioEngine.getInstance(), "enable", false);
				g.Press(Keys.Space);
				// Space after the clear leads back to the title within five ticks, at stage 1,
				// with the engine turned on again.
				g.TickUntil(GameState.Mode.TITLE, 5);
				Assert.Equal(1, GameState.getInstance().stage);
				Assert.True(SinarioEngine.getInstance().Enable);
			}
		}

		[Fact]
		public void EventTypes_CharputAddsACharacterAndFlagoperationSetsAndClears()
		{
			using (Game g = new Game()) {
				g.StartStage1();
				List<Character> chars = g.Layer<CharacterLayer>().Characters;
				int count = chars.Count;
				// stranger is raised first so that flagoperation's clearing of it can be seen.
				FlagConditionTbl.getInstance().setFlags(new[] { "stranger" });
				GameEventMng.getInstance().EventExecRequest("putgirl");
				GameEventMng.getInstance().EventExecRequest("setflag");
				// Within four ticks both requests run: one Onyanoko2 is appended at the end of the
				// list, met goes up, stranger goes down, and the mode returns to MAIN.
				g.Tick(4);
				Assert.Equal(count + 1, chars.Count);
				Character put = chars[count];
				Assert.Equal(CornerCrashDefine.characterType.Onyanoko2, put.UniqCharType);
				Assert.True(FlagConditionTbl.getInstance().IsUpFlags(new[] { "met" }));
				Assert.True(FlagConditionTbl.getInstance().IsDownFlags(new[] { "stranger" }));
				Assert.Equal(GameState.Mode.MAIN, g.State);
			}
		}

		[Fact]
		public void Charput_PutsPoliceAndYandereAndTheCurrentStagesMap()
		{
			using (Game g = new Game()) {
				g.StartStage1();
				DataRecord put = Game.Get<EventTbl>(g.Layer<EventExecLayer>(), "evttable").getEventRecord("putgirl");
				List<Character> chars = g.Layer<CharacterLayer>().Characters;
				foreach (CornerCrashDefine.characterType type in new[] { CornerCrashDefine.characterType.Police, CornerCrashDefine.characterType.Yandere }) {
					// The putgirl record's chartype is rewritten in place, so the same event puts
					// a police and then a yandere.
					put["chartype"] = type.ToString();
					GameEventMng.getInstance().EventExecRequest("putgirl");
					g.Tick(4);
					Assert.Equal(type, chars[chars.Count - 1].UniqCharType);
				}
				g.StartStage2();
				chars = g.Layer<CharacterLayer>().Characters;
				GameEventMng.getInstance().EventExecRequest("putgirl");
				g.Tick(4);
				// On stage 2 the put character holds the window's current map object, checked by
				// reference.
				Assert.Same(Game.Get<BGMap>(g.Window, "map"), Game.Get<BGMap>(chars[chars.Count - 1], "bgmap"));
			}
		}

		[Fact]
		public void Stamina_DashCostsMoreAndAnEmptyPlayerWaitsForRecovery()
		{
			using (Game g = new Game()) {
				g.StartStage1();
				PlayerChar p = g.Player;
				// Starting each run from 1800 stamina, a six-tick walk costs walked, and the same
				// press with Z held costs dashed, at least twice as much.
				Game.Set(p, "stamina", 1800);
				g.Press(Keys.Right, 6);
				int walked = 1800 - Game.Get<int>(p, "stamina");
				// Z is set down before the Press and released after it, so it stays held through
				// the whole dash.
				Belvedex.Input.InputState.SetKey((int)Keys.Z, true);
				g.Press(Keys.Right, 6);
				Game.Release(Keys.Z);
				int dashed = 1800 - walked - Game.Get<int>(p, "stamina");
				Assert.True(walked > 0);
				Assert.True(dashed >= 2 * walked);

				// At 0 stamina a Right press leaves x unchanged; once recoverywait is set to 149,
				// the next press moves the player.
				Game.Set(p, "stamina", 0);
				int x = p.x;
				g.Press(Keys.Right);
				Assert.Equal(x, p.x);
				Game.Set(p, "recoverywait", 149);
				g.Press(Keys.Right);
				Assert.True(p.x > x);
			}
		}
	}
}
