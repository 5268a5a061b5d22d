/*
 * Holds the application settings: the account list, check timing, the mailer command, popup
 * placement and sound options, and update settings. Serialize and Deserialize save and load them
 * through the Serializable base under ".cfg". Clone replaces the account list and update settings
 * with their own copies rather than sharing them.
 */
using System;
using System.Collections.Generic;
using Toolkit;

namespace めるちぇく {
	/// <summary>
	/// 設定を記録するクラス。
	/// </summary>
	public class Config : Serializable, ICloneable {
		public List<Account> Accounts = new List<Account>();
		public bool CheckOnStartup;
		public int CheckInterval = 1800;
		public int DisplayPos;
		public int DoubleClick = 2;
		public string Mailer = @"%ProgramFiles%\Mozilla\Mozilla.exe";
		public string MailerArgs = "-mail";
		public bool HideOnMailer = true;
		public int ShowPos = 3;
		public int ShowZOrder = 2;
		public bool HideOnNoMail = true;
		public bool ShowOnError = true;
		public bool BeepOnShow;
		public bool WavOnShow = true;
		public string WavFile = @"%windir%\Media\notify.wav";
		public bool NoSoundOnShown = true;
		public bool NoActiveOnShown = true;
		public Toolkit.Updater.Data.UpdateConfig UpdateConfig = new Toolkit.Updater.Data.UpdateConfig();
		public bool Debug;

		/// <summary>
		/// 設定をファイルに保存します。
		/// </summary>
		public void Serialize() {
			base.Serialize(@".cfg");
		}

		/// <summary>
		/// 設定をファイルから復元します。
		/// </summary>
		public static Config Deserialize() {
			// Any exception while loading, such as a missing or unreadable file, falls through and
			// returns a Config with default values.
			try {
				return Serializable.Deserialize<Config>(@".cfg");
			} catch {
			}
			return new Config();
		}

		public Config Clone() {
			Config config = (Config)MemberwiseClone();
			// MemberwiseClone only copies references, so Accounts and UpdateConfig are reassigned
			// from their own clone calls.
			config.Accounts = Utility.Clone(Accounts);
			config.UpdateConfig = UpdateConfig.Clone();
			return config;
		}

		object ICloneable.Clone() {
			return Clone();
		}
	}
}
