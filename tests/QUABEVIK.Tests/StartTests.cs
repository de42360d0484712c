/*
 * Runs the program from start-up: the first run with no settings, later starts with password
 * checks, switching to or creating a data file, the digit pad, and the file picker's refusals.
 * Each Start gets the whole chain of forms expected before the main form appears. The messages
 * shown are collected in ui.Messages and compared after Run.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace QUABEVIK.Tests
{
	public class StartTests
	{
		[Fact]
		public void FirstRunAsksLanguageFolderAndNewPassword()
		{
			// Ui(null) begins without settings, so the first-run chain of language, message, file
			// and new password is shown.
			Ui ui = new Ui(null);
			ui.Run(delegate()
			{
				// The empty password and then the differing pair are each refused with a message
				// before "secret" is accepted.
				ui.Start(
					Ui.On<ChLang>(f => ((ListBox)Ui.Get(f, "listLang")).SelectedItem = "English"),
					ui.Message(),
					Ui.File(ui.Dir, "mine"),
					Ui.Password(""),
					ui.Message(),
					Ui.On<enpass>(f => { Ui.Set(f, "textBoxPass", "a"); Ui.Set(f, "textBoxPass2", "b"); }),
					ui.Message(),
					Ui.Password("secret"));
				Assert.Equal("Nyx Password Storage", ui.Tree.Nodes[0].Text);
				// The toolbar covers no part of the tree.
				Assert.True(ui.Tree.Top >= ((Control)Ui.Get(ui.Main, "toolBar")).Bottom);
			});
			Assert.Equal(new object[] {"This is the first start. Choose the folder and the name of the data file, then set the master password. Keep it in mind: without it the data cannot be read.", "The password is empty", "The two passwords differ"}, ui.Messages.ToArray());
			// The typed name "mine" is saved with ".dat" added, in the settings file beside the
			// executable.
			Assert.Equal("mine.dat", Ui.Load(Path.Combine(Ui.ExeFolder, "PasswordStorage.ini")).SelectSingleNode("/property/file").InnerText);
			string keyword = Ui.Load(Path.Combine(ui.Dir, "mine.dat")).SelectSingleNode("/storage/keyword").InnerText;
			// The keyword element holds a fixed phrase encrypted with the master password, and
			// decrypting it with "secret" proves the file was keyed to that password.
			Assert.Equal("Nyx Password Storage Keyword", Ui.Decrypt(keyword, "secret"));
		}
	
		[Fact]
		public void NextStartRefusesWrongAndEmptyPasswords()
		{
			Ui ui = new Ui();
			ui.Run(delegate()
			{
				ui.Open("secret");
				ui.Main.Dispose();
				// Each refused password gives one message and another password prompt.
				ui.Start(Ui.Password("wrong"), ui.Message(), Ui.Password(""), ui.Message(), Ui.Password("secret"));
				Assert.Equal("secret", ui.Main.PSproperties.password);
			});
			Assert.Equal(new object[] {"Wrong password", "The password is empty"}, ui.Messages.ToArray());
		}

		[Fact]
		public void ChangeFileAndNewFileStartTheLoadOver()
		{
			Ui ui = new Ui();
			ui.Run(delegate()
			{
				ui.Open("secret");
				ui.Main.Dispose();
				File.Move(ui.DataFile, Path.Combine(ui.Dir, "other.dat"));
				ui.WriteSettings();
				// The settings are rewritten and the data file is replaced by a stub store, after
				// which the password form's buttonCF points the program at the moved file.
				File.WriteAllText(ui.DataFile, "<storage version='1.0.1'><keyword>x</keyword></storage>");
				ui.Start(
					Ui.On<enpass>(f => Ui.Press(f, "buttonCF"), DialogResult.None),
					Ui.File(ui.Dir, "other.dat"),
					Ui.Password("secret"));
				Assert.Equal("other.dat", ui.Main.PSproperties.file);
				ui.Main.Dispose();
				// buttonNF creates a new file, adding ".dat" to "third" and keying it to "new".
				ui.Start(
					Ui.On<enpass>(f => Ui.Press(f, "buttonNF"), DialogResult.None),
					Ui.File(ui.Dir, "third"),
					Ui.Password("new"));
				Assert.Equal("third.dat", ui.Main.PSproperties.file);
				Assert.True(File.Exists(Path.Combine(ui.Dir, "third.dat")));
			});
		}

		[Fact]
		public void DigitPadEntersThePasswordOnAPortraitScreen()
		{
			Ui ui = new Ui();
			// The tap points are fixed coordinates of the digit pad layout, which the test expects
			// only on a portrait screen.
			Assert.True(Screen.PrimaryScreen.Bounds.Width < Screen.PrimaryScreen.Bounds.Height, "needs a portrait screen");
			ui.Run(delegate()
			{
				ui.Open("123");
				ui.Main.Dispose();
				ui.WriteSettings("<digit_pad>true</digit_pad>");
				ui.Start(Ui.On<enpass>(delegate(enpass f)
				{
					// Taps on 1, 2, 3, 4, backspace, then 3 and OK.
					foreach(Point tap in new Point[] {new Point(60, 160), new Point(100, 160), new Point(130, 160), new Point(60, 200), new Point(170, 160), new Point(170, 200)})
					{
						Ui.Call(f, "OnMouseDown", f, new MouseEventArgs(MouseButtons.Left, 1, tap.X, tap.Y, 0));
					}
				}, DialogResult.None));
				// Reaching the main form with "123" shows that the taps entered the password set
				// by Open.
				Assert.Equal("123", ui.Main.PSproperties.password);
			});
		}
	
		[Fact]
		public void FilePickerRefusesMissingFolderFileAndName()
		{
			Ui ui = new Ui();
			ui.Run(delegate()
			{
				ui.Open("secret");
				ui.Main.Dispose();
				// Each bad pick shows a message and the picker again. After buttonNF, an empty
				// name is refused and the folder form is cancelled.
				ui.Start(
					Ui.On<enpass>(f => Ui.Press(f, "buttonCF"), DialogResult.None),
					Ui.File(ui.Dir + "/none", "t.dat"),
					ui.Message(),
					Ui.File(ui.Dir, "none.dat"),
					ui.Message(),
					Ui.File(ui.Dir, "t.dat"),
					Ui.On<enpass>(f => Ui.Press(f, "buttonNF"), DialogResult.None),
					Ui.File(ui.Dir, ""),
					ui.Message(),
					Ui.On<CybeNex.sdir>(f => { }, DialogResult.Cancel),
					Ui.Password("secret"));
			});
			Assert.Equal(new object[] {"The folder does not exist", "Choose an existing file", "Enter a file name"}, ui.Messages.ToArray());
		}
	}
}
