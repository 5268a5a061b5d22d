/*
 * Tests mail header lines against one regular expression, matching when any single line does.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace めるちぇく {
	/// <summary>
	/// 無視するメールのパターンを格納するクラス。
	/// </summary>
	[Serializable]
	public class IgnorePattern {
		/// <summary>
		/// ヘッダの行に当てる正規表現。
		/// </summary>
		public string Pattern = "";
		public bool ShowIgnore;

		/// <summary>
		/// An empty Pattern matches any line, and an empty header list gives false.
		/// </summary>
		public bool IsMatch(IList<string> headers) {
			foreach (string header in headers) {
				if (Regex.IsMatch(header, Pattern)) return true;
			}
			return false;
		}
	}
}
