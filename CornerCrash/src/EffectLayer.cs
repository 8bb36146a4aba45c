/*
 * A lazily created singleton that plays visual effects one at a time. ExecRequest queues a new
 * Effect, and Control moves the next queued effect into the active slot only when that slot is
 * empty. DrawLayer advances the active effect each frame until it reports END. Init hands the
 * screen to Effect.
 */
using System.Collections.Generic;

using Belvedex;
using Belvedex.Draw;
using Belvedex.System;

namespace CornerCrash
{
	class EffectLayer : BaseLayer
	{
		/// <summary>
		/// 使用するスクリーン
		/// </summary>
		private Screen2DGl screen;
		
		/// <summary>
		/// エフェクトキュー
		/// </summary>
		private Queue<Effect> taskq;
		
		/// <summary>
		/// 処理中のエフェクト情報
		/// </summary>
		private Effect task;

        /// <summary>
        /// このクラスのインスタンス
        /// </summary>
        private static EffectLayer instance;
			
		/// <summary>
		/// コンストラクタ
		/// </summary>
		private EffectLayer()
		{
			taskq = new Queue<Effect>();
			task = null;
		}

		public void Init( Screen2DGl pscreen )
		{
			screen = pscreen;
			Effect.InitScreen( screen );
		}

        /// <summary>
        /// EffectLayerのインスタンスを取得するメソッドです。
        /// </summary>
        /// <returns></returns>
        public static EffectLayer getInstance()
        {
            if (instance != null)
            {
                return instance;
            }

            instance = new EffectLayer();
            return instance;
        }

		/// <summary>
		/// このメソッドを呼び、引数にエンフェクト情報を与えると
		/// 表示対象となり判定部分とタイミングが合ったときにその
		/// エフェクトを生成するコンストラクタが呼ばれ生成される							
		/// </summary>
		/// <param name="type"></param>
		public void ExecRequest( Effect.EffectType type )
		{
			taskq.Enqueue( new Effect( type ) );
		}

		public override void Control()
		{
			//エフェクトの状態更新処理
			if ( GameState.getInstance().State != GameState.Mode.MAIN && GameState.getInstance().State != GameState.Mode.EVENT)
			{
				foreach ( Effect eq in taskq )
				{
					eq.Dispose();
				}
				taskq.Clear();
				if ( task != null )
				{
					task.Dispose();
				}
				task = null;
				return;
			}

			// Only one effect runs at a time; a new one starts on the first Control call after the
			// previous one ended.
			if ( taskq.Count == 0 || task != null )
			{
				return;
			}

			task = taskq.Dequeue();
		}

		public override void DrawLayer()
		{
            if (task == null)
            {
                return;
            }

			task.ExecEffect();

			if ( task.EffectStat == Effect.Stat.END )
			{
				// A finished effect is only dropped here, not disposed.
				task = null;
			}
		}

	}
}
