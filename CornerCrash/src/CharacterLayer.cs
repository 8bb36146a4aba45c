/*
 * Owns the characters of a stage and runs them each frame. setCharsToMap creates them from a grid
 * of type codes, and Control updates and removes them and counts down the stage time. DrawLayer
 * places each sprite relative to the scroll origin before drawing it. Every created character is
 * handed this same list object, so removals here are visible through their reference too. Creating
 * the layer also resets the current limit time for the stage number held in GameState.
 */
using System;
using System.Collections.Generic;
using Belvedex.Draw;

namespace CornerCrash
{
	/// <summary>
	/// 人物、ロボット、ブロック表示のクラスです。
	/// </summary>
	class CharacterLayer : BaseLayer
	{
		private long time;

		public CharacterLayer( int w, int h )
		{
			Init(w, h);
		}

		public override void Init( int w, int h )
		{
			base.Init( w, h );
			characters = new List<Character>();
			time = 0;
			// Stages are numbered from 1 in GameState, so stage 1 resets time entry 0.
			LimitTimes.getInstance().InitCurTime( GameState.getInstance().stage - 1 );
		}

		public void setCharsToMap( Screen2DGl pscreen, BGMap pMap, int[][] chMap )
		{
			for ( int j = 0; j < chMap.Length; ++j )
			{
				for ( int i = 0; i < chMap[ j ].Length; ++i )
				{
					Character ch = null;
					// Codes 2 to 7 each create one character type; any other code, including 0 and
					// 1, leaves the cell empty.
					switch ( chMap[ j ][ i ] )
					{
						case 2:
							ch = CharacterFactory.getInstance().GenerateChar(CornerCrashDefine.characterType.Onyanoko, pscreen, pMap);
							break;
						case 3:
							ch = CharacterFactory.getInstance().GenerateChar(CornerCrashDefine.characterType.Onyanoko2, pscreen, pMap);
							break;
						case 4:
							ch = CharacterFactory.getInstance().GenerateChar(CornerCrashDefine.characterType.Kaisyain, pscreen, pMap);
							break;
						case 5:
							ch = CharacterFactory.getInstance().GenerateChar(CornerCrashDefine.characterType.Uho, pscreen, pMap);
							break;
						case 6:
							ch = CharacterFactory.getInstance().GenerateChar(CornerCrashDefine.characterType.Police, pscreen, pMap);
							break;
						case 7:
							ch = CharacterFactory.getInstance().GenerateChar(CornerCrashDefine.characterType.Yandere, pscreen, pMap);
							break;
					}

					if ( ch != null )
					{
						// Map coordinates are passed as column then row, matching i and j.
						ch.setMapPosition(i, j);
						ch.setCharacters( characters );
						addCharacter(ch);
					}
				}
			}
		}

		/// <summary>
		/// キャラクタを追加。
		/// </summary>
		/// <param name="character">追加するキャラクタ</param>
		public void addCharacter( Character character )
		{
			characters.Add( character );
		}

		public void setRealPoint( Character character )
		{
			if ( basePointChar != null )
			{
				CnvCharPointToBasePoint();
			}

			// The origin is first recomputed from the follow target and then subtracted from the
			// character's map position to give its screen position.
			character.sprite.x = character.x - basex;
			character.sprite.y = character.y - basey;
		}

		/// <summary>
		/// 描画処理です。
		/// </summary>
		public override void DrawLayer()
		{
			if ( GameState.getInstance().State == GameState.Mode.TITLE )
			{
				return;
			}
			else if ( GameState.getInstance().State == GameState.Mode.GAMEOVER )
			{
				return;
			}
			//イベント開始前の処理
			else if ( GameState.getInstance().State == GameState.Mode.STGSTART )
			{
				return;
			}

			for ( int i = 0; i < characters.Count; ++i )
			{
				setRealPoint( characters[ i ] );
				// A character is drawn only if the character, its sprite and the sprite's
				// on-screen test all allow it. Its icon is drawn after the sprite.
				if ( characters[ i ].sprite.enable && characters[i].sprite.IsOnscreen && characters[i].enable )
				{
					characters[ i ].sprite.Draw();
                    characters[i].drawIcon();
				}
			}
		}

		/// <summary>
		/// 移動処理。
		/// </summary>
		public override void Control()
		{
			if ( GameState.getInstance().State == GameState.Mode.TITLE )
			{
				return;
			}

			Character character;

			for ( int i = 0; i < characters.Count; ++i )
			{
				character = characters[i];
				if ( character.IsValid == false )
				{
					// Removing at index i shifts the next character into slot i, so that character
					// is handled in this same pass. If the removed character was the last one, the
					// method returns, which also skips this frame's time count.
					character.Dispose();
					characters.RemoveAt( i );
                    if (i >= characters.Count) { return; }
                    character = Characters[i];
				}

			    // Characters move only in MAIN; in other states the loop still removes invalid
			    // characters.
			    if ( GameState.getInstance().State == GameState.Mode.MAIN )
			    {
				    if ( character.enable )
				    {
					    character.Control();
				    }
			    }
			}
			if ( GameState.getInstance().State != GameState.Mode.EVENT && GameState.getInstance().State != GameState.Mode.STGSTART )
			{
				time++;
				// Outside the event and stage-start states the limit time drops by one every 30
				// Control calls. For example, after 90 such calls it has dropped three times.
				if ( time % 30 == 0 )
				{
					LimitTimes.getInstance().DecCurTime();
				}
			}
		}

		public long Time
		{
			get { return time; }
		}

		/// <summary>
		/// 計算の順序を定義するType値(控えめに書くと依存性次数)
		/// </summary>
		public override LayerType Type
		{
			get { return LayerType.CHARACTER; }
		}

		/// <summary>
		/// 後処理。
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			foreach ( Character ch in characters )
			{
				// The player character is not disposed here; every other character is, and then
				// the list is emptied and dropped.
				if ( ch.CharType == CornerCrashDefine.characterType.Player )
				{
					continue;
				}

				ch.Dispose();
			}
			characters.Clear();
			characters = null;
		}
	}
}
