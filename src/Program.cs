/*
 * Creates the hidden owner form, hands exactly three arguments to its notice, then runs a message
 * loop with no main form.
 */
using System;
using System.Windows.Forms;

namespace めるちぇく {
	static class Program {
		/// <summary>
		/// 引数が三つなら、チェックの結果、無視したメール、エラーとして通知に渡します。
		/// </summary>
		[STAThread]
		static void Main(string[] args) {
			DummyForm dummy = new DummyForm();
			if (args.Length == 3) dummy.NotifyForm.SetMessage(args[0], args[1], args[2]);
			Application.Run();
		}
	}
}
