/*
 * Holds one mail account's server, login, protocol options and ignore patterns, and is
 * serializable and cloneable. The password is kept only as bytes. SetPass protects them with
 * Windows data protection for the current user. GetPass undoes that protection, and on failure
 * falls back to the fixed-key AES decoder. GetMailAddress builds the account's display address
 * from User and Server, and ToString prefixes it with a marker for Enable.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Toolkit;
using Toolkit.Net.Mail.POP3;
using Toolkit.Net;

namespace めるちぇく {
	/// <summary>
	/// アカウント情報を格納するクラス。
	/// </summary>
	[Serializable]
	public class Account : ICloneable {
		// The fixed key reads only passwords saved before; SetPass protects them for the current user.
		private static AESCrypt crypt = new AESCrypt("hoge");
		public bool Enable = true;
		public string Server = "";
		public string User = "";
		public byte[] Pass = new byte[0];
		public Protocol Protocol;
		public MailReceiver.SSL SSL;
		public bool IMAPUseLIST;
		public bool IMAPUseLSUB;
		public bool IMAPCheckUnseen;
		public bool ReceiveMails;
		public APOP APOP = APOP.Auto;
		public string AuthCert = "";
		public bool ParseTOHeader = true;
		public List<IgnorePattern> IgnorePatterns = new List<IgnorePattern>();

		public Account Clone() {
			Account account = (Account)MemberwiseClone();
			// MemberwiseClone would leave both objects sharing one array, so Pass is copied
			// explicitly.
			account.Pass = (byte[])Pass.Clone();
			return account;
		}

		object ICloneable.Clone() {
			return Clone();
		}

		public override string ToString() {
			return (Enable ? @"● " : @"× ") + GetMailAddress();
		}

		public string GetMailAddress() {
			string user = User;
			// The user part is cut at the first '@', '%' or '$' only when that character is not at
			// index 0. For example, User "a%b" with Server "mail:110" gives "a@mail".
			int i = user.IndexOfAny(new char[] {'@', '%', '$'});
			if (0 < i)
				user = user.Substring(0, i);
			int j = Server.IndexOf(':');
			int port;
			// A ":port" suffix is dropped only if it parses as an int; "mail:x" stays whole.
			if (0 < j && int.TryParse(Server.Substring(j + 1), out port))
				return user + @"@" + Server.Substring(0, j);
			return user + @"@" + Server;
		}

		public string GetPass() {
			try {
				return Encoding.UTF8.GetString(ProtectedData.Unprotect(Pass, null, DataProtectionScope.CurrentUser));
			} catch (CryptographicException) {
				// The empty default, or bytes saved under the fixed key.
				return crypt.DecodeString(Pass);
			}
		}

		public void SetPass(string s) {
			Pass = ProtectedData.Protect(Encoding.UTF8.GetBytes(s), null, DataProtectionScope.CurrentUser);
		}

		public bool IsMatchIgnorePatterns(IList<string> headers, out bool showIgnore) {
			// Patterns are tested in list order and the first match decides showIgnore; an empty
			// list returns false.
			foreach (IgnorePattern pattern in IgnorePatterns) {
				if (pattern.IsMatch(headers)) {
					showIgnore = pattern.ShowIgnore;
					return true;
				}
			}
			showIgnore = false;
			return false;
		}
	}
}
