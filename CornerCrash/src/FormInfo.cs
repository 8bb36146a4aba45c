/*
 * Singleton, created on first call, that keeps one Windows Forms form so other code can fetch it
 * and ask whether it has focus. IsActive is false until Set is called, and after that it compares
 * the stored form with Form.ActiveForm.
 */
using CornerCrash;
 namespace CornerCrash
{
  class FormInfo
  {
		protected System.Windows.Forms.Form val;
		protected static FormInfo instance;
		
		/// <summary>
    /// このインスタンスは外部から生成しない！
    /// </summary>
		private FormInfo()
		{
		}
		
    public static FormInfo getInstance()
    {
      if (instance != null){
        return instance;
      }
      instance = new FormInfo();
      return instance;
    }
		
		/// <summary>
		/// Form情報の格納
		/// </summary>
		public void Set(System.Windows.Forms.Form form)
		{
		 	this.val = form;
		}
		
		/// <summary>
		/// Form情報の取得
		/// </summary>
		public System.Windows.Forms.Form Get()
		{
			return this.val;
		}
		/// <summary>
		/// Formがアクティブかどうかを取得する
		/// </summary>
		public bool IsActive {
			get {
				if (this.val == null) {
					return false;
				}
				return val == System.Windows.Forms.Form.ActiveForm;
			}
		}
  }
}
