/*
 * Checks the tools reached from the main menu: the password generator, changing the master
 * password, synchronisation with the desktop program, the language menu, help, about and exit.
 * Like the other tests, it queues form handlers before the menu click that opens them. Results are
 * checked on the main form, the data XML, the clipboard or the files afterwards.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace QUABEVIK.Tests
{
	public class ToolsTests
	{
		[Fact]
		public void GeneratorUsesChosenLengthAndClassesAndCopies()
		{
			Ui ui = new Ui();
			// Captured inside the handler so the pattern can be checked after Run.
			string generated = null;
			ui.Run(delegate()
			{
				ui.Open();
				ui.Expect(Ui.On<CybeNex.PassGen>(delegate(CybeNex.PassGen f)
				{
					((NumericUpDown)Ui.Get(f, "numericUpDown1")).Value = 20;
					// A length of 20 with checkBox1 and checkBox3 must give exactly 20 characters
					// drawn from capitals and digits, as the pattern at the end requires.
					OptionsTests.Check(f, "checkBox1", true);
					OptionsTests.Check(f, "checkBox3", true);
					Ui.Press(f, "button1");
					generated = ((TextBox)Ui.Get(f, "textBox1")).Text;
					Ui.Press(f, "button2");
					Assert.Equal(generated, Clipboard.GetText());
					// Copying an empty field comes after the clipboard check, so it is exercised
					// but not asserted.
					Ui.Set(f, "textBox1", "");
					Ui.Press(f, "button2");
				}, DialogResult.Cancel));
				ui.Menu("menuGen");
			});
			Assert.Matches("^[A-Z0-9]{20}$", generated);
			// With no character class chosen, the generator returns an empty string whatever the
			// length.
			Assert.Equal("", CybeNex.PassGen.GetNewPassword(5, false, false, false, false));
		}

		[Fact]
		public void ChangedPasswordOpensTheStoreAndTheOldIsRefused()
		{
			Ui ui = new Ui();
			ui.Run(delegate()
			{
				ui.Open("secret");
				ui.Select("Nyx Password Storage");
				ui.Expect(ItemTests.Folder("Cards"));
				ui.Menu("menuItemNewFolder");
				// The item sits inside a subfolder, so reading pw-42 after the restart shows that
				// nested items open with the new password.
				ItemTests.AddBank(ui, "Cards");
				ui.Expect(Ui.Password("other"));
				ui.Menu("menuPass");
				ui.Main.Dispose();
				// The old password is refused with one message, and then the new one opens the
				// store.
				ui.Start(Ui.Password("secret"), ui.Message(), Ui.Password("other"));
				ui.Select("Bank");
				ui.Expect(Ui.On<edit>(f => Assert.Equal("pw-42", ItemTests.FieldText(f, 2).Text), DialogResult.Cancel));
				ui.Menu("menuItemView");
			});
			Assert.Equal(new object[] {"Wrong password"}, ui.Messages.ToArray());
		}

		[Fact]
		public void SynchronizationSendsAndRetrievesTheData()
		{
			Ui ui = new Ui();
			// The sync file lives at a fixed path under /My Documents; the folder is created and
			// the file removed so that sendData must write it anew.
			string sent = "/My Documents/npssync.dat";
			Directory.CreateDirectory("/My Documents");
			File.Delete(sent);
			ui.Run(delegate()
			{
				ui.Open();
				ItemTests.AddBank(ui);
				ui.Expect(Ui.On<Synchro>(delegate(Synchro f)
				{
					Ui.Press(f, "EnableSync");
					Ui.Press(f, "sendData");
					Assert.True(File.Exists(sent));
					// The first retrieve, before the desktop side has run, shows the "not
					// synchronized yet" message.
					Ui.Press(f, "retrData");
				}, DialogResult.None), ui.Message(), Ui.On<Synchro>(delegate(Synchro f)
				{
					XmlDocument doc = Ui.Load(sent);
					// A folder marked syncinfo 1 is added to the sent file and DesktopSync is run
					// on it before retrieving, so Desk arrives in the store.
					doc.DocumentElement.InnerXml += "<node type='folder' name='Desk' syncinfo='1'></node>";
					doc.Save(sent);
					DesktopSync.Program.Main(new string[] {sent});
					Ui.Press(f, "retrData");
				}, DialogResult.None));
				ui.Menu("menuSynchro");
				Assert.True(ui.Main.PSproperties.syncEnabled);
				ui.Select("Desk");
				ui.Select("Bank");
				ui.Expect(ui.Message(DialogResult.Yes));
				ui.Menu("menuItemDelete");
				// While sync is on, deleting an item marks it with syncinfo "d" instead of
				// removing its node.
				Assert.Equal("d", ui.Data().SelectSingleNode("//node[@name='Bank']").Attributes["syncinfo"].Value);
				// Disabling sync removes the sent file, sets sync="disabled" and drops the marked
				// node, leaving only Desk.
				ui.Expect(Ui.On<Synchro>(f => Ui.Press(f, "EnableSync"), DialogResult.Cancel));
				ui.Menu("menuSynchro");
			});
			Assert.Equal(new object[] {"The data is not synchronized yet", "Delete it? This cannot be undone."}, ui.Messages.ToArray());
			Assert.False(File.Exists(sent));
			Assert.Equal("disabled", ui.Data().DocumentElement.Attributes["sync"].Value);
			Assert.Null(ui.Data().SelectSingleNode("//node[@name!='Desk']"));
		}

		[Fact]
		public void LanguageMenuSwitchesAndTheChoiceIsKept()
		{
			Ui ui = new Ui();
			ui.Run(delegate()
			{
				ui.Open();
				Menu menuLang = (Menu)Ui.Get(ui.Main, "menuLang");
				// The items are in alphabetical order, so index 2 is German.
				Assert.Equal(new string[] {"English", "French", "German", "Greek", "Italian", "Russian", "Spanish"}, Array.ConvertAll(Items(menuLang), m => m.Text));
				Items(menuLang)[2].PerformClick();
				Assert.Equal("Datei", ((MenuItem)Ui.Get(ui.Main, "menuFile")).Text);
				ui.Main.Dispose();
				ui.Start(Ui.Password("secret"));
				Assert.Equal("Datei", ((MenuItem)Ui.Get(ui.Main, "menuFile")).Text);
				Assert.True(Items((Menu)Ui.Get(ui.Main, "menuLang"))[2].Checked);
			});
		}

		[Fact]
		public void ALanguageFallsBackToEnglishForKeysItLacks()
		{
			Ui ui = new Ui();
			// A .lng file holding only the file key appears last in the menu as Turkish, and keys
			// it lacks, such as menuItem, keep their English text.
			File.WriteAllText(Path.Combine(Ui.ExeFolder, "turkish.lng"), "file=Dosya\n");
			ui.Run(delegate()
			{
				ui.Open();
				MenuItem[] languages = Items((Menu)Ui.Get(ui.Main, "menuLang"));
				Assert.Equal("Turkish", languages[languages.Length - 1].Text);
				languages[languages.Length - 1].PerformClick();
				Assert.Equal("Dosya", ((MenuItem)Ui.Get(ui.Main, "menuFile")).Text);
				Assert.Equal("Item", ((MenuItem)Ui.Get(ui.Main, "menuItem")).Text);
			});
		}

		/// <summary>
		/// Copies the MenuItems collection into an array so the tests can index it and pass it to
		/// Array.ConvertAll.
		/// </summary>
		private static MenuItem[] Items(Menu menu)
		{
			MenuItem[] items = new MenuItem[menu.MenuItems.Count];
			menu.MenuItems.CopyTo(items, 0);
			return items;
		}

		[Fact]
		public void HelpAboutAndExit()
		{
			Ui ui = new Ui();
			ui.Run(delegate()
			{
				ui.Open();
				// Help and About are queued in the order the next two menu clicks open them, and
				// menuExit then disposes the main form.
				ui.Expect(
					Ui.On<HelpForm>(delegate(HelpForm f)
					{
						Assert.Equal("Create new item", ((Label)Ui.Get(f, "labelCNI")).Text);
						Assert.Equal("Find next item by keyword", ((Label)Ui.Get(f, "labelFN")).Text);
					}, DialogResult.Cancel),
					Ui.On<CybeNex.About>(delegate(CybeNex.About f)
					{
						Assert.Equal("Nyx Password Storage v.1.21", ((Label)Ui.Get(f, "NameLabel")).Text);
						Assert.NotNull(((PictureBox)Ui.Get(f, "pic")).Image);
						Assert.StartsWith("   License Agreement", ((TextBox)Ui.Get(f, "license")).Text);
					}, DialogResult.Cancel));
				ui.Menu("menuHelp");
				ui.Menu("menuAbout");
				ui.Menu("menuExit");
				Assert.True(ui.Main.IsDisposed);
			});
		}
	}
}
