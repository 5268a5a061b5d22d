/*
 * Covers settings load and save, notice text and visibility, window placement, the two buttons,
 * cloning, password encryption, address display and ignore-pattern order. Each test starts and
 * ends with no settings file, so a new DummyForm loads defaults unless the test writes a file
 * first. Notice contents are read from the textBox1 control, and buttons are clicked by control
 * name.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Toolkit;
using Toolkit.Net;
using Xunit;
using めるちぇく;

/// <summary>
/// What the program does, through DummyForm owning NotifyForm with its Config, as Program joins them. Run under Xvfb.
/// </summary>
public class Tests : IDisposable {
	// Config keeps its file beside the running program, here the test host.
	private static readonly string cfg = Path.ChangeExtension(Application.ExecutablePath, ".cfg");

	/// <summary>
	/// Removes any file left by an earlier run, so Config starts from its defaults.
	/// </summary>
	public Tests() {
		File.Delete(cfg);
	}

	public void Dispose() {
		File.Delete(cfg);
	}

	/// <summary>
	/// Splitting on both CR and LF and dropping empties yields one entry per shown line, whatever
	/// line ends the notice uses.
	/// </summary>
	private static string[] Lines(NotifyForm notify) {
		return notify.Controls["textBox1"].Text.Split(new[] {'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries);
	}

	private static void Click(NotifyForm notify, string button) {
		((Button)notify.Controls[button]).PerformClick();
	}

	[Fact]
	public void StartLoadsSettingsOrDefaults() {
		// With no file the default ShowPos is 3, and a cut-off XML file must also fall back to
		// defaults, not throw.
		Assert.Equal(3, new DummyForm().Config.ShowPos);
		File.WriteAllText(cfg, "<Config><ShowPos>");
		Assert.Equal(3, new DummyForm().Config.ShowPos);
		// Writes the file that the next DummyForm reads through Config.Deserialize.
		new Config { ShowPos = 1 }.Serialize();
		Assert.Equal(1, new DummyForm().Config.ShowPos);
	}

	[Fact]
	public void SaveAndLoadSettings() {
		Config config = new Config { CheckInterval = 60, Mailer = "/usr/bin/mailer" };
		Account account = new Account { Server = "mail.example.com:993", User = "me", Protocol = Protocol.IMAP, SSL = MailReceiver.SSL.SSL };
		account.SetPass("secret");
		account.IgnorePatterns.Add(new IgnorePattern { Pattern = "^Subject: ad", ShowIgnore = true });
		config.Accounts.Add(account);
		config.Serialize();
		// The password must not appear as plain text in the saved XML.
		Assert.DoesNotContain("secret", File.ReadAllText(cfg));
		Config loaded = Config.Deserialize();
		Assert.Equal(60, loaded.CheckInterval);
		Assert.Equal("/usr/bin/mailer", loaded.Mailer);
		Account back = loaded.Accounts.Single();
		Assert.Equal("mail.example.com:993", back.Server);
		Assert.Equal(Protocol.IMAP, back.Protocol);
		Assert.Equal(MailReceiver.SSL.SSL, back.SSL);
		// The password still decrypts after the round trip through the file.
		Assert.Equal("secret", back.GetPass());
		Assert.Equal("^Subject: ad", back.IgnorePatterns.Single().Pattern);
		Assert.True(back.IgnorePatterns.Single().ShowIgnore);
	}

	[Fact]
	public void SetMessageShowsResult() {
		NotifyForm notify = new DummyForm().NotifyForm;
		// Leading and trailing spaces and newlines are trimmed from each part, and a fourth line
		// starting with a bracket follows them.
		notify.SetMessage("2 new ", " 1 ignored", "timeout\n");
		Assert.Equal(new[] {"2 new", "1 ignored", "timeout"}, Lines(notify).Take(3));
		Assert.StartsWith("[", Lines(notify)[3]);
		Assert.True(notify.Visible);
		// With all three parts empty, the notice shows the no-mail text and, under the default
		// settings, hides.
		notify.SetMessage("", "", "");
		Assert.Equal("メールはありませんでした。", Lines(notify)[0]);
		Assert.False(notify.Visible);
		// Ignored mail alone is still reported on the first line.
		notify.SetMessage("", "1 ignored", "");
		Assert.Equal("1 ignored", Lines(notify)[0]);
		// An error alone shows the notice under the default ShowOnError.
		notify.SetMessage("", "", "refused");
		Assert.True(notify.Visible);
	}

	[Fact]
	public void SetMessageFollowsShowOnErrorAndHideOnNoMail() {
		DummyForm dummy = new DummyForm();
		dummy.Config.ShowOnError = false;
		dummy.Config.HideOnNoMail = false;
		// With ShowOnError off, an error by itself leaves the notice hidden.
		dummy.NotifyForm.SetMessage("", "", "refused");
		Assert.False(dummy.NotifyForm.Visible);
		dummy.NotifyForm.SetMessage("1 new", "", "");
		// With HideOnNoMail off, an empty result keeps showing the notice.
		dummy.NotifyForm.SetMessage("", "", "");
		Assert.True(dummy.NotifyForm.Visible);
	}

	[Fact]
	public void ShowWindowPlacesNotice() {
		DummyForm dummy = new DummyForm();
		NotifyForm notify = dummy.NotifyForm;
		Rectangle area = Screen.AllScreens[0].WorkingArea;
		Size size = notify.Size;
		dummy.Config.NoActiveOnShown = false;
		// All expected points use the first screen's working area.
		dummy.Config.DisplayPos = Screen.AllScreens.Length;
		// Indices 0 to 4 are top-left, top-right, bottom-left, bottom-right and centre; a
		// 1920x1080 area at the origin with a 300x100 notice gives (1620,0) for 1 and (810,490)
		// for 4.
		Point[] expected = {
			area.Location,
			new Point(area.Right - size.Width, area.Top),
			new Point(area.Left, area.Bottom - size.Height),
			new Point(area.Right - size.Width, area.Bottom - size.Height),
			new Point(area.Left + (area.Width - size.Width) / 2, area.Top + (area.Height - size.Height) / 2)
		};
		for (int pos = 0; pos <= 4; pos++) {
			dummy.Config.ShowPos = pos;
			notify.ShowWindow();
			Assert.Equal(expected[pos], notify.Location);
		}
		// ShowZOrder 1 leaves the notice below other windows, and 2 makes it topmost.
		dummy.Config.ShowZOrder = 1;
		notify.ShowWindow();
		Assert.False(notify.TopMost);
		dummy.Config.ShowZOrder = 2;
		notify.ShowWindow();
		Assert.True(notify.TopMost);
		dummy.Config.NoActiveOnShown = true;
		dummy.Config.ShowPos = 1;
		notify.ShowWindow();
		// With NoActiveOnShown on, the notice goes to the centre even though ShowPos is 1.
		Assert.Equal(expected[4], notify.Location);
	}

	[Fact]
	public void MailerButtonStartsMailer() {
		DummyForm dummy = new DummyForm();
		// The Mailer path is written as an environment variable, so the test expects it to be
		// expanded before starting.
		Environment.SetEnvironmentVariable("MAILCHECK_MAILER", "/bin/sleep");
		dummy.Config.Mailer = "%MAILCHECK_MAILER%";
		dummy.Config.MailerArgs = "1";
		dummy.NotifyForm.SetMessage("1 new", "", "");
		Click(dummy.NotifyForm, "button1");
		// A successful start hides the notice.
		Assert.False(dummy.NotifyForm.Visible);
		dummy.Config.Mailer = "/nonexistent/mailer";
		dummy.NotifyForm.SetMessage("1 new", "", "");
		Click(dummy.NotifyForm, "button1");
		// A mailer that fails to start leaves the notice showing.
		Assert.True(dummy.NotifyForm.Visible);
	}

	[Fact]
	public void HideButtonHidesNotice() {
		NotifyForm notify = new DummyForm().NotifyForm;
		notify.SetMessage("1 new", "", "");
		Click(notify, "button2");
		Assert.False(notify.Visible);
	}

	[Fact]
	public void CloneLeavesOriginalAlone() {
		Config config = new Config();
		config.Accounts.Add(new Account());
		config.Accounts[0].SetPass("old");
		Config copy = config.Clone();
		// Changing a byte of the copy's encrypted password and adding an account to the copy must
		// leave the original list and password untouched.
		copy.Accounts[0].Pass[0] ^= 1;
		copy.Accounts.Add(new Account());
		Assert.Single(config.Accounts);
		Assert.Equal("old", config.Accounts[0].GetPass());
	}

	[Fact]
	public void PasswordIsKeptEncrypted() {
		Account account = new Account();
		// An account with no password set reads back as an empty string.
		Assert.Equal("", account.GetPass());
		account.SetPass("パスword");
		Assert.Equal("パスword", account.GetPass());
		// The stored bytes must not contain the plain text.
		Assert.DoesNotContain("word", Encoding.UTF8.GetString(account.Pass));
		// The key in the program alone does not read it, yet passwords saved under that key still do.
		Assert.ThrowsAny<Exception>(() => Assert.Equal("パスword", new AESCrypt("hoge").DecodeString(account.Pass)));
		// Bytes encrypted under this key alone still decrypt through GetPass.
		account.Pass = new AESCrypt("hoge").EncodeString("old");
		Assert.Equal("old", account.GetPass());
	}

	[Fact]
	public void ToStringShowsAddress() {
		// The expected strings show a mark for enabled or disabled, followed by the address built
		// from User and Server.
		Assert.Equal("● me@mail.example.com", new Account { User = "me@example.com", Server = "mail.example.com:995" }.ToString());
		Assert.Equal("× me@host:pop", new Account { Enable = false, User = "me%host", Server = "host:pop" }.ToString());
		Assert.Equal("$me@host", new Account { User = "$me", Server = "host" }.GetMailAddress());
	}

	[Fact]
	public void IgnorePatternsFirstMatchDecides() {
		Account account = new Account();
		account.IgnorePatterns.Add(new IgnorePattern { Pattern = "^From: .*@ads\\.", ShowIgnore = true });
		account.IgnorePatterns.Add(new IgnorePattern { Pattern = "^Subject: .*sale" });
		bool showIgnore;
		// Both patterns match here; the first pattern added decides, so its ShowIgnore value of
		// true is returned.
		Assert.True(account.IsMatchIgnorePatterns(new[] {"Subject: sale", "From: a@ads.example"}, out showIgnore));
		Assert.True(showIgnore);
		Assert.True(account.IsMatchIgnorePatterns(new[] {"Subject: big sale"}, out showIgnore));
		Assert.False(showIgnore);
		// When no pattern matches, the result is false and showIgnore is false as well.
		Assert.False(account.IsMatchIgnorePatterns(new[] {"Subject: hello"}, out showIgnore));
		Assert.False(showIgnore);
	}
}
