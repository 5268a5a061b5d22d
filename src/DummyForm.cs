/*
 * Holds the loaded settings and the one notice window, keeping this never-shown owner out of the
 * taskbar.
 */
using System.Windows.Forms;

namespace めるちぇく {
	/// <summary>
	/// 表示されないフォーム。設定を持ち、通知の所有者になります。
	/// </summary>
	public class DummyForm : Form {
		public Config Config = Config.Deserialize();
		public NotifyForm NotifyForm;

		public DummyForm() {
			ShowInTaskbar = false;
			NotifyForm = new NotifyForm(this);
		}
	}
}
