using System.IO;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace QUABEVIK.Tests
{
	public class StartTests
	{
		[Fact]
		public void FirstRunAsksLanguageFolderAndNewPassword()
		{
			Ui ui = new Ui(null);
			ui.Run(delegate()
			{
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
			XmlDocument settings = new XmlDocument();
			settings.Load(Path.Combine(Ui.ExeFolder, "PasswordStorage.ini"));
			Assert.Equal("mine.dat", settings.SelectSingleNode("/property/file").InnerText);
			XmlDocument data = new XmlDocument();
			data.Load(Path.Combine(ui.Dir, "mine.dat"));
			string keyword = data.SelectSingleNode("/storage/keyword").InnerText;
			string plain = "";
			BlowfishLibrary.BlowFish bf = new BlowfishLibrary.BlowFish();
			bf.SetPassword("secret");
			Assert.Equal(1, bf.DecryptStr(ref keyword, ref plain));
			Assert.Equal("Nyx Password Storage Keyword", plain);
		}
	}
}
