/*
 * Composes a bitmap from named layers drawn in insertion order. Add, Remove, the indexer setter
 * and setBmp mark the image dirty. getImage rebuilds it only then, clearing to black and drawing
 * each layer that has an image at its x, y. Save and Resume pass release and restore requests to
 * every layer, and Resume marks the image dirty for the next getImage.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace CornerCrash
{
	class ImageLayers : IDisposable
	{
		/// <summary>
		/// Keeps the insertion order that MakeImage draws in, since the dictionary alone gives no
		/// order.
		/// </summary>
		private List<string> layers;		// レイヤーリスト の使用順：0 -> n
		private Dictionary<string, ImageLayerInfo> layerdic; // レイヤー辞書
		private int layerno;				// 生成中レイヤー
		private Bitmap image;				// イメージ
		private bool updatereq;				// 更新要請

		public ImageLayers(Bitmap bmp)
		{
			layers = new List<string>();
			layerdic = new Dictionary<string, ImageLayerInfo>();
			layerno = 0;
			image = bmp;
			updatereq = false;
		}

		/// <summary>
		/// コピーコンストラクタ
		/// </summary>
		/// <param name="src"></param>
		public ImageLayers(ImageLayers src)
		{
			layers = new List<string>();
			layerdic = new Dictionary<string, ImageLayerInfo>();
			for (int i = 0; i < src.layers.Count; i++) {
				// Each layer goes through ImageLayerInfo's copy constructor and the bitmap is
				// copied with new Bitmap; the copy is dirty only when it has layers.
				Add(src.layers[i], new ImageLayerInfo(src[src.layers[i]]));
				layerno = src.layerno;
			}
			image = new Bitmap(src.image);
			if (layers.Count > 0) {
				updatereq = true;
			}
			else {
				updatereq = false;
			}
		}

		/// <summary>
		/// 指定キーのレイヤーが登録されているかどうかの問い合わせ
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public bool IsSet(string key)
		{
			return layerdic.ContainsKey(key);
		}

		/// <summary>
		///  レイヤー情報を指定したキーで登録します。
		/// </summary>
		/// <param name="key">　レイヤーキー　重複するとエラー</param>
		/// <param name="val"> レイヤー情報 </param>
		public void Add(string key, ImageLayerInfo val)
		{
			if (val == null) {
				throw new CornerCrashException(this, System.Reflection.MethodInfo.GetCurrentMethod(), "レイヤーへの参照がnullです。");
			}
			// Duplicate keys throw instead of replacing; the indexer setter swaps a registered
			// layer.
			if (layerdic.ContainsKey(key)) {
				throw new CornerCrashException(this, System.Reflection.MethodInfo.GetCurrentMethod(), "同じ名称のレイヤーが既に登録されています。");
			}
			layerdic[key] = val;
			layers.Add(key);
			updatereq = true;
		}
		/// <summary>
		///  指定したキーのレイヤーを削除します。
		/// </summary>
		/// <param name="key">　レイヤーキー　重複するとエラー</param>
		public void Remove(string key)
		{
			if (layerdic.ContainsKey(key) == false) {
				// すでに無い
				return;
			}
			// The removed layer is disposed here, unlike one replaced through the indexer setter.
			layerdic[key].Dispose();
			layerdic.Remove(key);
			layers.Remove(key);
			updatereq = true;
		}

		/// <summary>
		///  新しいbitmapをセットし直します。（向いる場合は物理的にリリースしません。）
		/// </summary>
		/// <param name="bmp">　イメージオブジェクト</param>
		public void setBmp(Bitmap bmp)
		{
			// The previous bitmap is not disposed, so the caller keeps ownership of it.
			image = bmp;
			updatereq = true;
		}

		public void Save()
		{
			foreach (string layer in layers) {
				layerdic[layer].ReleaseImage();
			}
		}
		public void Resume()
		{
			foreach (string layer in layers) {
				layerdic[layer].ResumeImage();
			}
			updatereq = true;
		}
		public void Clear()
		{
			foreach (string layer in layers) {
				layerdic[layer].Dispose();
			}
			layerdic.Clear();
			layers.Clear();
			ClearBmp();
		}

		public void ClearBmp()
		{
			Graphics gp = Graphics.FromImage(image);
			gp.FillRectangle(Brushes.Black,	0, 0, image.Width, image.Height);
			gp.Dispose();
			gp = null;
			updatereq = true;
		}

		/// <summary>
		/// 更新させられる雰囲気でもないのだが・・・・。
		/// </summary>
		public void UpdateRequest()
		{
			updatereq = true;
		}
		/// <summary>
		///  現時点で登録された情報から更新しなおしたイメージを返します
		/// </summary>
		/// <returns></returns>
		public Bitmap getImage()
		{
			// While nothing has changed, the cached bitmap is returned as is.
			if (updatereq) {
				MakeImage();
			}
			return image;
		}

		/// <summary>
		/// インデクサ
		/// </summary>
		public ImageLayerInfo this[string key]
		{
			get {
				if (layerdic.ContainsKey(key) == false) {
					throw new CornerCrashException(this, System.Reflection.MethodInfo.GetCurrentMethod(), "未登録のレイヤー "+key+" を参照しました。");
				}
				return layerdic[key];
			}
			set {
				if (value == null) {
					throw new CornerCrashException(this, System.Reflection.MethodInfo.GetCurrentMethod(), "設定しようとしたレイヤーへの参照がnullです。");
				}
				if (layerdic.ContainsKey(key) == false) {
					throw new CornerCrashException(this, System.Reflection.MethodInfo.GetCurrentMethod(), "レイヤー" + key + " は未登録です。 Addメソッドで登録してください。");
				}
				layerdic[key] = value;
				updatereq = true;
			}
		}
		
		////////////////
		// Private Functions

		/// <summary>
		///  イテレータ初期化
		/// </summary>
		private void setBegin()
		{
			layerno = 0;
		}
		/// <summary>
		///  イテレータ 次の要素を返します。
		/// </summary>
		/// <returns></returns>
		private ImageLayerInfo getNext()
		{
			// Returns null after the last layer, which ends the loop in MakeImage; layerno++
			// advances after reading.
			if (layers.Count <= layerno) {
				return null;
			}
			return layerdic[layers[layerno++]];
		}
		/// <summary>
		///  登録済みの情報からmapImage生成
		/// </summary>
		private void MakeImage()
		{
			// 背景そいて
			ClearBmp();

			ImageLayerInfo curinfo;
			setBegin();
			while ((curinfo = getNext()) != null) {
				// Layers with no image are skipped but stay registered.
				if (curinfo.image == null) {
					continue;
				}
				// The result of Util.LoadBmp replaces image, so each layer draws onto the output
				// of the previous one.
				image = Util.LoadBmp(image, curinfo.image, curinfo.x, curinfo.y);
			}

			updatereq = false;
		}
		#region IDisposable メンバ

		public virtual void Dispose()
		{
			foreach (string layer in layers) {
				layerdic[layer].Dispose();
			}
			layerdic.Clear();
			layers.Clear();
			// The bitmap is disposed too, so one passed to the constructor or setBmp must not be
			// used afterwards.
			image.Dispose();
			layerdic = null;
			layers = null;
			image = null;
		}

		#endregion
	}
}
