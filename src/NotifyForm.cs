/*
 * Implements the popup that reports a mail check and offers to start the mailer or hide. Every
 * setting is read from the owner's Config. SetMessage builds the text and decides whether to show,
 * stay or hide. ShowWindow places the form on the chosen screen and corner and sets its z-order.
 * WndProc handles the bottom-most case for ShowZOrder 0.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;

namespace めるちぇく {
	/// <summary>
	/// NotifyForm の概要の説明です。
	/// </summary>
	public class NotifyForm : System.Windows.Forms.Form {
		private DummyForm owner;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.TextBox textBox1;

		private enum SetWindowsPosPosition {
			HWND_TOP = 0,
			HWND_BOTTOM = 1,
			HWND_TOPMOST = -1,
			HWND_NOTOPMOST = -2
		}
		private struct WINDOWPOS {
			public IntPtr hwnd;
			public IntPtr hwndInsertAfter; 
			public int x;
			public int y;
			public int cx;
			public int cy;
			public uint flags; 
		}

		private System.ComponentModel.IContainer components;

		public NotifyForm(DummyForm o) {
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			owner = o;
			// Showing with the owner and then hiding at once gives the form its owner while
			// leaving it hidden until ShowWindow.
			Show(owner);
			this.Hide();
		}

		public void ExecMailer() {
			try {
				ProcessStartInfo psi = new ProcessStartInfo();
				psi.FileName = Environment.ExpandEnvironmentVariables(owner.Config.Mailer);
				psi.Arguments = Environment.ExpandEnvironmentVariables(owner.Config.MailerArgs);
				psi.ErrorDialog = true;
				psi.ErrorDialogParentHandle = this.Handle;
				using (System.Diagnostics.Process proc = System.Diagnostics.Process.Start(psi)) {
					// The wait is at most 3000 ms. Any failure to start returns early, so the
					// popup is not hidden.
					proc.WaitForInputIdle(3000);
				}
			} catch {
				return;
			}
			// The popup is hidden only after the mailer started successfully.
			if (owner.Config.HideOnMailer) button2_Click(this, null);
		}

		public void ShowWindow() {
			// If the popup is already visible and NoActiveOnShown is set, it is neither moved nor
			// shown again.
			if (owner.Config.NoActiveOnShown && this.Visible) return;
			// DisplayPos is clamped to a valid screen index. For example, 5 with two screens gives
			// 1, and -1 gives 0.
			int displayPos = Math.Max(0, Math.Min(owner.Config.DisplayPos, Screen.AllScreens.Length - 1));
			Rectangle workingArea = Screen.AllScreens[displayPos].WorkingArea;
			int left = workingArea.Left;
			int top = workingArea.Top;
			// ShowPos 1 is top-right, 2 bottom-left, 3 bottom-right and 4 centred; any other value
			// stays top-left. With a 1920x1040 area at 0,0 and a 380x115 form, 3 gives (1540,
			// 925).
			switch (owner.Config.ShowPos) {
				case 1:
					left = workingArea.Right - Size.Width;
					break;
				case 2:
					top = workingArea.Bottom - Size.Height;
					break;
				case 3:
					left = workingArea.Right - Size.Width;
					top = workingArea.Bottom - Size.Height;
					break;
				case 4:
					left = (workingArea.Width - Size.Width)/2 + workingArea.Left;
					top = (workingArea.Height - Size.Height)/2 + workingArea.Top;
					break;
			}
			// Values other than 1 and 2 leave TopMost unchanged. Value 0 is handled in WndProc.
			switch (owner.Config.ShowZOrder) {
				case 1:
					TopMost = false;
					break;
				case 2:
					TopMost = true;
					break;
			}
			Location = new Point(left, top);
			Show();
		}

		protected override void WndProc(ref Message m) {
			base.WndProc (ref m);
			// When ShowZOrder is 0, every window-position message carrying a WINDOWPOS is
			// rewritten so the form is inserted at the bottom. The base handler runs first, so
			// only the copy in LParam changes.
			if (owner.Config.ShowZOrder == 0 && m.Msg == 0x46) {
				WINDOWPOS pos = (WINDOWPOS)Marshal.PtrToStructure(m.LParam, typeof(WINDOWPOS));
				pos.hwndInsertAfter = (IntPtr)SetWindowsPosPosition.HWND_BOTTOM;
				Marshal.StructureToPtr(pos, m.LParam, false);
			}
		}

		private void button1_Click(object sender, EventArgs e) {
			if (owner != null) ExecMailer();
		}

		private void button2_Click(object sender, EventArgs e) {
			Hide();
		}

		/// <summary>
		/// A non-empty result always shows the popup, with ignore and error text appended. An error
		/// alone shows it only if ShowOnError is set. With neither, the ignore text or the no-mail
		/// line is shown, and the popup hides if HideOnNoMail is set. A timestamp always ends the
		/// text.
		/// </summary>
		public void SetMessage(string result, string ignore, string error) {
			bool show = false;
			bool hide = false;
			System.Text.StringBuilder buffer = new System.Text.StringBuilder();
			if (string.IsNullOrEmpty(result)) {
				if (string.IsNullOrEmpty(error)) {
					if (string.IsNullOrEmpty(ignore))
						buffer.AppendLine("メールはありませんでした。");
					else
						buffer.AppendLine(ignore.Trim());
					hide = owner.Config.HideOnNoMail;
				} else {
					if (!string.IsNullOrEmpty(ignore))
						buffer.AppendLine(ignore.Trim());
					buffer.AppendLine(error.Trim());
					show = owner.Config.ShowOnError;
				}
			} else {
				buffer.AppendLine(result.Trim());
				if (!string.IsNullOrEmpty(ignore))
					buffer.AppendLine(ignore.Trim());
				if (!string.IsNullOrEmpty(error))
					buffer.AppendLine(error.Trim());
				show = true;
			}
			buffer.Append("[");
			buffer.Append(DateTime.Now.ToString());
			buffer.Append("]");
			string str = buffer.ToString();
			textBox1.Text = str;
			// Places the caret after the last character of the text.
			textBox1.Select(str.Length, 0);
			if (show) {
				// Visibility is read before ShowWindow makes the form visible, so sound is skipped
				// only when the popup was already on screen.
				bool silent = owner.Config.NoSoundOnShown && this.Visible;
				ShowWindow();
				if (!silent) {
					// Beeps at 528 Hz for 100 ms.
					if (owner.Config.BeepOnShow) System.Console.Beep(528, 100);
					if (owner.Config.WavOnShow) {
						System.Media.SoundPlayer sp = new System.Media.SoundPlayer(Environment.ExpandEnvironmentVariables(owner.Config.WavFile));
						try {
							// A missing or unusable sound file is swallowed, so a bad path only
							// means no sound.
							sp.Play();
						} catch (System.IO.FileNotFoundException) {
						} catch (InvalidOperationException) {
						}
					}
				}
			} else if (hide) Hide();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NotifyForm));
			this.button2 = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// button2
			// 
			this.button2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.button2.Location = new System.Drawing.Point(312, 8);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(53, 72);
			this.button2.TabIndex = 2;
			this.button2.Text = "隠す(&H)";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// button1
			// 
			this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.button1.Location = new System.Drawing.Point(251, 8);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(53, 72);
			this.button1.TabIndex = 1;
			this.button1.Text = "メーラーの起動(&M)";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// textBox1
			// 
			this.textBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.textBox1.Location = new System.Drawing.Point(8, 8);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.Size = new System.Drawing.Size(232, 72);
			this.textBox1.TabIndex = 0;
			// 
			// NotifyForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(374, 85);
			this.ControlBox = false;
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.button2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NotifyForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
