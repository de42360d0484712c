/*
 * Shows the settings held in a prop and copies them back only on OK, so Cancel keeps the prop as
 * it was. Backup and restore do no work of their own: they fill a BackupArgs and raise BackupEvent
 * for whoever handles it. Backup first asks for a folder and a file name through sdir in mode 2,
 * pre-filled with the last backup file, and stores that choice in the prop at once.
 */
namespace QUABEVIK
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using CybeNex;

	//	================================================================================================================
	/// <summary>
	/// backup true: write the store to filename; false: start the restore dialog.
	/// </summary>
	public class BackupArgs : EventArgs
	{
		public bool backup;
		/// <summary>
		/// Filled only for a backup; a restore leaves it null.
		/// </summary>
		public string filename;
	}
	//	================================================================================================================
	/// <summary>
	/// Options. It edits the settings that SaveProperties writes back and encrypt-only-secure. OK
	/// writes them into the prop; Cancel changes nothing. "Backup" asks for a file, keeps it in
	/// backupPath/backupFile and raises BackupEvent; "Restore" raises it for the restore dialog.
	/// </summary>
	public class properties : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckBox cbDoubleClick;
		private System.Windows.Forms.CheckBox cbToolbar;
		private System.Windows.Forms.CheckBox cbHidden;
		private System.Windows.Forms.CheckBox cbLeave;
		private System.Windows.Forms.Label labelMinutes;
		private System.Windows.Forms.NumericUpDown numMinutes;
		private System.Windows.Forms.CheckBox cbDigitPad;
		private System.Windows.Forms.CheckBox cbBackupStart;
		private System.Windows.Forms.CheckBox cbEOS;
		private System.Windows.Forms.Label labelLength;
		private System.Windows.Forms.NumericUpDown numLength;
		private System.Windows.Forms.CheckBox cbUpper;
		private System.Windows.Forms.CheckBox cbLower;
		private System.Windows.Forms.CheckBox cbDigits;
		private System.Windows.Forms.CheckBox cbSpecial;
		private System.Windows.Forms.Button backupButton;
		private System.Windows.Forms.Button restoreButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		private string iconNamespace;
		private multilang multiLang;
		private prop Prop;

		/// <summary>
		/// The event is invoked directly, so a handler must be attached before Backup or Restore is
		/// pressed, or the call throws NullReferenceException.
		/// </summary>
		public event BackupHandler BackupEvent;

		public properties(string iconNamespace, ref multilang ml, ref prop p)
		{
			InitializeComponent();
			this.iconNamespace = iconNamespace;
			multiLang = ml;
			Prop = p;

			this.Text = multiLang["options"];
			cbDoubleClick.Text = multiLang["p_double_click"];
			cbToolbar.Text = multiLang["p_show_toolbar"];
			cbHidden.Text = multiLang["p_show_hidden"];
			cbLeave.Text = multiLang["p_leave_inactive"];
			labelMinutes.Text = multiLang["p_minutes"];
			cbDigitPad.Text = multiLang["p_digit_pad"];
			cbBackupStart.Text = multiLang["p_backup_every_start"];
			cbEOS.Text = multiLang["p_eos"];
			labelLength.Text = multiLang["pass_len"];
			cbUpper.Text = multiLang["upper_letters"];
			cbLower.Text = multiLang["low_letters"];
			cbDigits.Text = multiLang["digits"];
			cbSpecial.Text = multiLang["special"];
			backupButton.Text = multiLang["b_backup"];
			restoreButton.Text = multiLang["b_restore"];
			okButton.Text = multiLang["ok_button"];
			cancelButton.Text = multiLang["cancel_button"];

			cbDoubleClick.Checked = Prop.doubleClick;
			cbToolbar.Checked = Prop.showToolbar;
			cbHidden.Checked = Prop.showHidden;
			cbLeave.Checked = Prop.leaveIfInactive;
			// NumericUpDown throws on a value outside its range, so minuts must lie in 1 to 60 and
			// passgen_length, below, in 1 to 64.
			numMinutes.Value = Prop.minuts;
			cbDigitPad.Checked = Prop.digitPad;
			cbBackupStart.Checked = Prop.backupEveryStart;
			cbEOS.Checked = Prop.encryptOnlySecure;
			numLength.Value = Prop.passgen_length;
			cbUpper.Checked = Prop.passgen_ul;
			cbLower.Checked = Prop.passgen_ll;
			cbDigits.Checked = Prop.passgen_d;
			cbSpecial.Checked = Prop.passgen_s;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.cbDoubleClick = new System.Windows.Forms.CheckBox();
			this.cbToolbar = new System.Windows.Forms.CheckBox();
			this.cbHidden = new System.Windows.Forms.CheckBox();
			this.cbLeave = new System.Windows.Forms.CheckBox();
			this.labelMinutes = new System.Windows.Forms.Label();
			this.numMinutes = new System.Windows.Forms.NumericUpDown();
			this.cbDigitPad = new System.Windows.Forms.CheckBox();
			this.cbBackupStart = new System.Windows.Forms.CheckBox();
			this.cbEOS = new System.Windows.Forms.CheckBox();
			this.labelLength = new System.Windows.Forms.Label();
			this.numLength = new System.Windows.Forms.NumericUpDown();
			this.cbUpper = new System.Windows.Forms.CheckBox();
			this.cbLower = new System.Windows.Forms.CheckBox();
			this.cbDigits = new System.Windows.Forms.CheckBox();
			this.cbSpecial = new System.Windows.Forms.CheckBox();
			this.backupButton = new System.Windows.Forms.Button();
			this.restoreButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();

			this.cbDoubleClick.Location = new System.Drawing.Point(8, 4);
			this.cbDoubleClick.Size = new System.Drawing.Size(224, 20);
			this.cbToolbar.Location = new System.Drawing.Point(8, 26);
			this.cbToolbar.Size = new System.Drawing.Size(224, 20);
			this.cbHidden.Location = new System.Drawing.Point(8, 48);
			this.cbHidden.Size = new System.Drawing.Size(224, 20);
			this.cbLeave.Location = new System.Drawing.Point(8, 70);
			this.cbLeave.Size = new System.Drawing.Size(224, 20);
			this.labelMinutes.Location = new System.Drawing.Point(24, 94);
			this.labelMinutes.Size = new System.Drawing.Size(144, 20);
			this.numMinutes.Location = new System.Drawing.Point(172, 92);
			this.numMinutes.Size = new System.Drawing.Size(56, 22);
			this.numMinutes.Minimum = 1;
			this.numMinutes.Maximum = 60;
			this.cbDigitPad.Location = new System.Drawing.Point(8, 118);
			this.cbDigitPad.Size = new System.Drawing.Size(224, 20);
			this.cbBackupStart.Location = new System.Drawing.Point(8, 140);
			this.cbBackupStart.Size = new System.Drawing.Size(224, 20);
			this.cbEOS.Location = new System.Drawing.Point(8, 162);
			this.cbEOS.Size = new System.Drawing.Size(224, 20);
			this.labelLength.Location = new System.Drawing.Point(8, 190);
			this.labelLength.Size = new System.Drawing.Size(160, 20);
			this.numLength.Location = new System.Drawing.Point(172, 188);
			this.numLength.Size = new System.Drawing.Size(56, 22);
			this.numLength.Minimum = 1;
			this.numLength.Maximum = 64;
			this.cbUpper.Location = new System.Drawing.Point(8, 214);
			this.cbUpper.Size = new System.Drawing.Size(224, 20);
			this.cbLower.Location = new System.Drawing.Point(8, 236);
			this.cbLower.Size = new System.Drawing.Size(224, 20);
			this.cbDigits.Location = new System.Drawing.Point(8, 258);
			this.cbDigits.Size = new System.Drawing.Size(224, 20);
			this.cbSpecial.Location = new System.Drawing.Point(8, 280);
			this.cbSpecial.Size = new System.Drawing.Size(224, 20);
			this.backupButton.Location = new System.Drawing.Point(8, 306);
			this.backupButton.Size = new System.Drawing.Size(104, 24);
			this.backupButton.Click += new System.EventHandler(this.backupButton_Click);
			this.restoreButton.Location = new System.Drawing.Point(128, 306);
			this.restoreButton.Size = new System.Drawing.Size(104, 24);
			this.restoreButton.Click += new System.EventHandler(this.restoreButton_Click);
			this.okButton.Location = new System.Drawing.Point(8, 338);
			this.okButton.Size = new System.Drawing.Size(104, 24);
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			this.cancelButton.Location = new System.Drawing.Point(128, 338);
			this.cancelButton.Size = new System.Drawing.Size(104, 24);
			this.cancelButton.DialogResult = DialogResult.Cancel;

			this.BackColor = System.Drawing.Color.LightSteelBlue;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 370);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.restoreButton);
			this.Controls.Add(this.backupButton);
			this.Controls.Add(this.cbSpecial);
			this.Controls.Add(this.cbDigits);
			this.Controls.Add(this.cbLower);
			this.Controls.Add(this.cbUpper);
			this.Controls.Add(this.numLength);
			this.Controls.Add(this.labelLength);
			this.Controls.Add(this.cbEOS);
			this.Controls.Add(this.cbBackupStart);
			this.Controls.Add(this.cbDigitPad);
			this.Controls.Add(this.numMinutes);
			this.Controls.Add(this.labelMinutes);
			this.Controls.Add(this.cbLeave);
			this.Controls.Add(this.cbHidden);
			this.Controls.Add(this.cbToolbar);
			this.Controls.Add(this.cbDoubleClick);
		}
		#endregion

		private void okButton_Click(object sender, System.EventArgs e)
		{
			Prop.doubleClick = cbDoubleClick.Checked;
			Prop.showToolbar = cbToolbar.Checked;
			Prop.showHidden = cbHidden.Checked;
			Prop.leaveIfInactive = cbLeave.Checked;
			// The ranges set in InitializeComponent keep both values small enough for a short.
			Prop.minuts = (short)numMinutes.Value;
			Prop.digitPad = cbDigitPad.Checked;
			Prop.backupEveryStart = cbBackupStart.Checked;
			Prop.encryptOnlySecure = cbEOS.Checked;
			Prop.passgen_length = (short)numLength.Value;
			Prop.passgen_ul = cbUpper.Checked;
			Prop.passgen_ll = cbLower.Checked;
			Prop.passgen_d = cbDigits.Checked;
			Prop.passgen_s = cbSpecial.Checked;
			this.DialogResult = DialogResult.OK;
		}

		private void backupButton_Click(object sender, System.EventArgs e)
		{
			sdir file = new sdir(2, iconNamespace, ref multiLang);
			file.SelectedFile = Prop.backupFile;
			// Anything but Cancel counts as a choice, since sdir closes only with OK or Cancel.
			if(DialogResult.Cancel != file.ShowDialog())
			{
				// These go into the prop at once, so pressing Cancel on this form afterwards does
				// not undo the new backup location.
				Prop.backupPath = file.SelectedPath;
				Prop.backupFile = file.SelectedFile;
				BackupArgs args = new BackupArgs();
				args.backup = true;
				// The same root-path rule as the storage file name.
				if(Prop.backupPath == "\\")
				{
					args.filename = "\\" + Prop.backupFile;
				}
				else
				{
					// For example, folder "\docs" and file "bak" give "\docs\bak", while the root
					// and "bak" give "\bak".
					args.filename = Prop.backupPath + "\\" + Prop.backupFile;
				}
				BackupEvent(this, args);
			}
			// sdir is disposed whether or not a file was chosen.
			file.Dispose();
		}

		/// <summary>
		/// The handler closes this form before it shows the restore dialog.
		/// </summary>
		private void restoreButton_Click(object sender, System.EventArgs e)
		{
			BackupArgs args = new BackupArgs();
			args.backup = false;
			// No file is asked for here; the handler's own restore dialog does that.
			BackupEvent(this, args);
		}
	}
}
