/*
 * Drives the options dialog of the main form through the Ui helper and checks that each setting
 * takes effect at once and survives a restart. It also checks that backups and the inactivity
 * timer do their job. Every test registers form handlers with Expect before the menu call or Start
 * that shows those forms, in the order the forms appear, then asserts on the main form, its tree
 * or the XML data file. A restart is made by disposing the main form and calling Start again,
 * which is how saved settings and data are proved.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace QUABEVIK.Tests
{
	public class OptionsTests
	{
		/// <summary>
		/// Casts the named control to CheckBox, so a name that belongs to another kind of control
		/// throws InvalidCastException; ToolsTests also reuses it on the generator form.
		/// </summary>
		public static void Check(Form f, string box, bool on)
		{
			((CheckBox)Ui.Get(f, box)).Checked = on;
		}

		/// <summary>
		/// Builds a handler for the properties dialog that applies the given changes and then
		/// presses OK itself. That is why it passes DialogResult.None, as the other handlers here
		/// do whenever they close their form with a button.
		/// </summary>
		public static Func<Form, bool> Options(Action<properties> act)
		{
			return Ui.On<properties>(delegate(properties f)
			{
				act(f);
				Ui.Press(f, "okButton");
			}, DialogResult.None);
		}

		[Fact]
		public void OptionsTakeEffectAtOnceAndAreKept()
		{
			Ui ui = new Ui();
			ui.Run(delegate()
			{
				ui.Open();
				ItemTests.AddBank(ui);
				ui.Expect(Options(delegate(properties f)
				{
					Check(f, "cbToolbar", false);
					Check(f, "cbDoubleClick", true);
					Check(f, "cbHidden", true);
					Check(f, "cbLeave", true);
					((NumericUpDown)Ui.Get(f, "numMinutes")).Value = 3;
					Check(f, "cbDigitPad", true);
					Check(f, "cbBackupStart", true);
					((NumericUpDown)Ui.Get(f, "numLength")).Value = 12;
					Check(f, "cbDigits", true);
				}));
				ui.Menu("menuOptions");
				// The toolbar is taken out of the form's Controls rather than hidden, so the test
				// checks membership; Ui.Get still finds it by name.
				Assert.False(ui.Main.Controls.Contains((Control)Ui.Get(ui.Main, "toolBar")));
				Assert.False(ui.Tree.ShowPlusMinus);
				Assert.True(((Timer)Ui.Get(ui.Main, "leaveTimer")).Enabled);
				ui.Select("Bank");
				// After these options, the item's password field (index 2) opens unmasked, with
				// the null character as its PasswordChar.
				ui.Expect(Ui.On<edit>(f => Assert.Equal('\0', ItemTests.FieldText(f, 2).PasswordChar), DialogResult.Cancel));
				ui.Menu("menuItemView");
				// Disposing the main form and starting again with the same password reloads the
				// settings from disk, so the assertions below check what was saved, not what is
				// held in memory.
				ui.Main.Dispose();
				ui.Start(Ui.Password("secret"));
				prop p = ui.Main.PSproperties;
				// The order follows the checks above, and passgen_ul stays false because no box
				// set it. minuts and passgen_length are boxed as short because Equals between a
				// boxed int 3 and a boxed short 3 is false.
				Assert.Equal(new object[] {false, true, true, true, (short)3, true, true, (short)12, true, false}, new object[] {p.showToolbar, p.doubleClick, p.showHidden, p.leaveIfInactive, p.minuts, p.digitPad, p.backupEveryStart, p.passgen_length, p.passgen_d, p.passgen_ul});
				// The saved generator length and digit class must reach the generator form as its
				// starting values.
				ui.Expect(Ui.On<CybeNex.PassGen>(delegate(CybeNex.PassGen f)
				{
					Assert.Equal(12, ((NumericUpDown)Ui.Get(f, "numericUpDown1")).Value);
					Assert.True(((CheckBox)Ui.Get(f, "checkBox3")).Checked);
				}, DialogResult.Cancel));
				ui.Menu("menuGen");
				ui.Expect(Options(f => Check(f, "cbToolbar", true)));
				ui.Menu("menuOptions");
				Assert.True(ui.Main.Controls.Contains((Control)Ui.Get(ui.Main, "toolBar")));
				// Turning the toolbar back on must place the tree below it, not underneath it.
				Assert.True(ui.Tree.Top >= ((Control)Ui.Get(ui.Main, "toolBar")).Bottom);
			});
		}

		[Fact]
		public void EncryptOnlySecureOffEncryptsEveryField()
		{
			Ui ui = new Ui();
			ui.Run(delegate()
			{
				ui.Open();
				ItemTests.AddBank(ui);
				ui.Expect(Options(f => Check(f, "cbEOS", false)));
				ui.Menu("menuOptions");
				// With the option off, the user name is no longer stored as plain text, and the
				// root element records eos="false".
				Assert.NotEqual("alice", ui.Data().SelectSingleNode("//uname").InnerText);
				Assert.Equal("false", ui.Data().DocumentElement.Attributes["eos"].Value);
				ui.Main.Dispose();
				ui.Start(Ui.Password("secret"));
				ui.Select("Bank");
				ui.Expect(Ui.On<edit>(delegate(edit f)
				{
					Assert.Equal("alice", ItemTests.FieldText(f, 1).Text);
					Assert.Equal("pw-42", ItemTests.FieldText(f, 2).Text);
					Assert.Equal("call them", ((TextBox)Ui.Get(f, "memoBox")).Text);
				}, DialogResult.Cancel));
				ui.Menu("menuItemView");
				// Turning the option back on rewrites the store, so after Run the user name and
				// memo read as plain text again.
				ui.Expect(Options(f => Check(f, "cbEOS", true)));
				ui.Menu("menuOptions");
			});
			Assert.Equal("alice", ui.Data().SelectSingleNode("//uname").InnerText);
			Assert.Equal("call them", ui.Data().SelectSingleNode("//memo").InnerText);
		}

		[Fact]
		public void ManualBackupIsRestored()
		{
			Ui ui = new Ui();
			ui.Run(delegate()
			{
				ui.Open();
				ItemTests.AddBank(ui);
				// In order: press backup, pick bk.datb in the test folder, accept the
				// confirmation, then cancel the dialog.
				ui.Expect(
					Ui.On<properties>(f => Ui.Press(f, "backupButton"), DialogResult.None),
					Ui.File(ui.Dir, "bk.datb"),
					ui.Message(),
					Ui.On<properties>(f => { }, DialogResult.Cancel));
				ui.Menu("menuOptions");
				// The stored path uses backslashes, so the test folder is normalised the same way
				// before folder and file name are compared.
				Assert.Equal(ui.Dir.Replace("/", "\\") + "\\bk.datb", ui.Main.PSproperties.backupPath + "\\" + ui.Main.PSproperties.backupFile);
				ui.Select("Bank");
				ui.Expect(ui.Message(DialogResult.Yes));
				ui.Menu("menuItemDelete");
				// Restore goes through BackupQ, whose button1 asks for a file and then for the
				// backup's master password.
				ui.Expect(
					Ui.On<properties>(f => Ui.Press(f, "restoreButton"), DialogResult.None),
					Ui.On<BackupQ>(f => Ui.Press(f, "button1"), DialogResult.None),
					Ui.File(ui.Dir, "bk.datb"),
					Ui.Password("secret"));
				ui.Menu("menuOptions");
				ui.Select("Bank");
			});
			Assert.Equal("The backup is written", ui.Messages[0]);
			Assert.NotNull(ui.Data().SelectSingleNode("//node[@name='Bank']"));
		}

		[Fact]
		public void AutobackupIsWrittenAtStartAndRestored()
		{
			Ui ui = new Ui();
			string autobackup = Path.Combine(Ui.ExeFolder, "autobackup.datb");
			ui.Run(delegate()
			{
				ui.WriteSettings("<backup_every_start>true</backup_every_start>");
				ui.Start(Ui.Password("secret"));
				ItemTests.AddBank(ui);
				// The autobackup is written at start, before Bank is added, so it holds no item
				// node.
				Assert.Null(Ui.Load(autobackup).SelectSingleNode("//node"));
				ui.Expect(
					Ui.On<properties>(f => Ui.Press(f, "restoreButton"), DialogResult.None),
					Ui.On<BackupQ>(f => Ui.Press(f, "buttonAutoBackup"), DialogResult.None),
					Ui.Password("secret"));
				ui.Menu("menuOptions");
				// Restoring that autobackup leaves the root with no children, and after Run the
				// data file keeps no node.
				Assert.Equal(0, ui.Tree.Nodes[0].Nodes.Count);
			});
			Assert.Null(ui.Data().SelectSingleNode("//node"));
		}
	
		[Fact]
		public void BrokenDataFileIsRecoveredOrLeft()
		{
			Ui ui = new Ui();
			ui.Run(delegate()
			{
				ui.WriteSettings("<backup_every_start>true</backup_every_start>");
				ui.Start(Ui.Password("secret"));
				ui.Main.Dispose();
				// A good copy is kept for the second recovery, which must happen without the
				// autobackup.
				File.Copy(ui.DataFile, Path.Combine(ui.Dir, "copy.dat"));
				File.WriteAllText(ui.DataFile, "broken");
				ui.Start(
					Ui.On<BackupQ>(delegate(BackupQ f)
					{
						Assert.Equal("An error occurred while loading the data file. Choose your action", ((Label)Ui.Get(f, "infoLabel")).Text);
						// Recovery uses the autobackup written by the first Start, since
						// backup_every_start is on.
						Ui.Press(f, "buttonAutoBackup");
					}, DialogResult.None),
					Ui.Password("secret"));
				Assert.Equal("storage", ui.Data().DocumentElement.Name);
				ui.Main.Dispose();
				File.WriteAllText(ui.DataFile, "broken");
				File.Delete(Path.Combine(Ui.ExeFolder, "autobackup.datb"));
				// With the autobackup deleted, the only way back is button1 and picking the saved
				// copy.
				ui.Start(
					Ui.On<BackupQ>(f => Ui.Press(f, "button1"), DialogResult.None),
					Ui.File(ui.Dir, "copy.dat"),
					Ui.Password("secret"));
				Assert.Equal("storage", ui.Data().DocumentElement.Name);
				ui.Expect(Ui.On<BackupQ>(f => Ui.Press(f, "button2"), DialogResult.None));
				// Calling BackupDialog directly and choosing button2 must end by disposing the
				// main form.
				Ui.Call(ui.Main, "BackupDialog", true);
				Assert.True(ui.Main.IsDisposed);
			});
		}

		[Fact]
		public void LeavesAfterTheSetMinutesWithoutActivity()
		{
			Ui ui = new Ui();
			ui.Run(delegate()
			{
				ui.WriteSettings("<leave_inactive>true</leave_inactive><minuts>60</minuts>");
				ui.Start(Ui.Password("secret"));
				// lastDT is private, so it is set by reflection, and the tick handler is called
				// directly instead of waiting for the timer.
				FieldInfo lastDT = typeof(QUABEVIK).GetField("lastDT", BindingFlags.Instance | BindingFlags.NonPublic);
				lastDT.SetValue(ui.Main, DateTime.Now.AddSeconds(-3650));
				// 60 minutes is 3600 seconds: a last activity 3650 seconds ago must not leave,
				// while 3670 seconds ago must, so the test passes only if the cut-off lies between
				// the two.
				Ui.Call(ui.Main, "leaveTimer_Tick", null, EventArgs.Empty);
				Assert.False(ui.Main.IsDisposed);
				lastDT.SetValue(ui.Main, DateTime.Now.AddSeconds(-3670));
				Ui.Call(ui.Main, "leaveTimer_Tick", null, EventArgs.Empty);
				Assert.True(ui.Main.IsDisposed);
			});
		}
	}
}
