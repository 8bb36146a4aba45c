/*
 * Holds a bitmap with a drawing offset. When built from a file path, it remembers that path so the
 * bitmap can be released and later reloaded with ResumeImage. Constructors that take a Bitmap
 * leave the path null, so those layers cannot be resumed, and Dispose disposes whatever bitmap is
 * held, including one passed in.
 */
using System;
using System.Drawing;

namespace CornerCrash
{
	internal class ImageLayerInfo : IDisposable
	{
		public int x;
		public int y;
		public Bitmap image;

		String path;

		public ImageLayerInfo(String val, int x, int y)
		{
			Init(val, Util.LoadBmp(val), x, y);
		}

		public ImageLayerInfo(String val)
		{
			Init(val, Util.LoadBmp(val), 0, 0);
		}

		public ImageLayerInfo(Bitmap val, int x, int y)
		{
			Init(null, val, x, y);
		}

		public ImageLayerInfo(Bitmap val)
		{
			Init(null, val, 0, 0);
		}

		private void Init(String imgpath, Bitmap val, int px, int py)
		{
			this.x = px;
			this.y = py;
			this.image = val;
			this.path = imgpath;
		}

		/// <summary>
		/// Copies the bitmap into a new one and keeps the path, so the copy can be resumed too.
		/// </summary>
		public ImageLayerInfo(ImageLayerInfo src)
		{
			this.x = src.x;
			this.y = src.y;
			this.image = new Bitmap(src.image);
			this.path = src.path;
		}

		/// <summary>
		/// Replaces both the stored path and the held bitmap, disposing the old bitmap first.
		/// </summary>
		public void LoadImage(String imgpath)
		{
			this.path = imgpath;
			if (this.image != null){
				this.image.Dispose();
			}
			this.image = Util.LoadBmp(this.path);
		}

		public void ReleaseImage()
		{
			if (this.image != null){
				this.image.Dispose();
				this.image = null;
			}
		}

		/// <summary>
		/// Needs a stored path; it disposes any current bitmap before loading the file again.
		/// </summary>
		public void ResumeImage()
		{
			if (this.path == null){
				throw new CornerCrashException(this, System.Reflection.MethodBase.GetCurrentMethod(), "イメージのパスが保存されていないため、復元できません。");
			}
			ReleaseImage();
			this.image = Util.LoadBmp(this.path);
		}
	
		/// <summary>
		/// Nulls the field after disposing, so a second call does nothing.
		/// </summary>
		public virtual void Dispose()
		{
			if (this.image != null){
				this.image.Dispose();
				this.image = null;
			}
		}
	}
}
