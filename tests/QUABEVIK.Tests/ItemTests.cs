/*
 * Drives the item, folder and find forms through the main window with Ui helpers, then checks both
 * the tree and the stored XML. The static builders return handlers for forms that a menu command
 * is about to open. Each test queues them with Expect before calling Menu, and queues message-box
 * answers the same way. One test writes a setting and starts twice with the same password, so its
 * checks run on an item read back from storage.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace QUABEVIK.Tests
{
	public class ItemTests
	{
		/// <summary>
		/// Fills the item form: fields come as label, text, "true" or "false" for secure.
		/// </summary>
		public static Func<Form, bool> Item(string name, string memo, params string[] fields)
		{
			return Ui.On<edit>(delegate(edit f)
			{
				Ui.Set(f, "nameBox", name);
				// fields comes in groups of three, so its length must be a multiple of three; each
				// group presses Add field and fills the newly appended row, the last one in
				// fields.
				for(int i = 0; i < fields.Length; i += 3)
				{
					Ui.Press(f, "addButton");
					ArrayList rows = (ArrayList)Ui.Get(f, "fields");
					object row = rows[rows.Count - 1];
					((ComboBox)Ui.Get(row, "Label")).SelectedItem = fields[i];
					Ui.Set(row, "Text", fields[i + 1]);
					((CheckBox)Ui.Get(row, "Secure")).Checked = fields[i + 2] == "true";
				}
				Ui.Set(f, "memoBox", memo);
				// okButton_Click sets DialogResult.OK on the form itself, which closes it.
				Ui.Press(f, "okButton");
			}, DialogResult.None);
		}

		public static Func<Form, bool> Folder(string name)
		{
			return Ui.On<cFolder>(delegate(cFolder f)
			{
				// cFolder makes the name box the active control, so typing starts there.
				Assert.Same(Ui.Get(f, "nameBox"), f.ActiveControl);
				Ui.Set(f, "nameBox", name);
			});
		}

		/// <summary>
		/// Adds the item "Bank" (type 17, three fields, a memo) to the root or to a folder.
		/// </summary>
		public static void AddBank(Ui ui, string folder = "Nyx Password Storage")
		{
			ui.Select(folder);
			ui.Expect(
				Ui.On<edit>(delegate(edit f)
				{
					Assert.Same(Ui.Get(f, "nameBox"), f.ActiveControl);
					// typeButton opens IconSelection; the next handler picks row 17 there, which
					// edit keeps as the type.
					Ui.Press(f, "typeButton");
				}, DialogResult.None),
				Ui.On<IconSelection>(delegate(IconSelection f)
				{
					((ListView)Ui.Get(f, "listView")).Items[17].Selected = true;
					f.Close();
				}, DialogResult.None),
				Item("Bank", "call them", "E-mail", "me@bank.example", "false", "User name", "alice", "false", "Password", "pw-42", "true"));
			ui.Menu("menuNewItem");
		}

		[Fact]
		public void NewItemKeepsSecureFieldsEncrypted()
		{
			Ui ui = new Ui();
			ui.Run(delegate()
			{
				ui.Open();
				AddBank(ui);
				Assert.Equal(24, ui.Select("Bank").ImageIndex);
			});
			XmlNode item = ui.Data().SelectSingleNode("/storage/node[@name='Bank']");
			// Row 17 chosen in IconSelection is saved as the item type.
			Assert.Equal("17", item.Attributes["itemtype"].Value);
			Assert.Equal("me@bank.example", item["email"].InnerText);
			Assert.Equal("alice", item["uname"].InnerText);
			Assert.Equal("call them", item["memo"].InnerText);
			Assert.Equal("true", item["pass"].Attributes["secure"].Value);
			// The secure field is stored encrypted, and Ui.Decrypt with the storage password gives
			// its plain text back; the other fields and the memo are stored as written.
			Assert.Equal("pw-42", Ui.Decrypt(item["pass"].InnerText, "secret"));
		}

		[Fact]
		public void FoldersAreMadeInRootAndFolderAndRenamed()
		{
			Ui ui = new Ui();
			ui.Run(delegate()
			{
				ui.Open();
				ui.Select("Nyx Password Storage");
				ui.Expect(Folder("Web"));
				// The first folder is made from the main menu at the root, the second from the
				// context menu inside Web.
				ui.Menu("menuItemNewFolder");
				ui.Select("Web");
				ui.Expect(Folder("Mail"));
				ui.Menu("menuCNewFolder");
				ui.Select("Mail");
				ui.Expect(Ui.On<cFolder>(delegate(cFolder f)
				{
					// A rename opens cFolder with the current name filled in.
					Assert.Equal("Mail", f.FolderName);
					Ui.Set(f, "nameBox", "Post");
				}));
				ui.Menu("menuItemRename");
				Assert.Equal("Post", ui.Select("Post").Text);
				Assert.Equal("Web", ui.Tree.SelectedNode.Parent.Text);
			});
			// The renamed folder keeps its place under Web in the stored XML as well as in the
			// tree.
			Assert.NotNull(ui.Data().SelectSingleNode("/storage/node[@name='Web']/node[@name='Post' and @type='folder']"));
		}
	
		public static TextBox FieldText(edit f, int i)
		{
			return (TextBox)Ui.Get(((ArrayList)Ui.Get(f, "fields"))[i], "Text");
		}

		[Fact]
		public void ItemsAreViewedAndEditedFromMenusToolbarAndDoubleClick()
		{
			Ui ui = new Ui();
			ui.Run(delegate()
			{
				ui.WriteSettings("<doubleclick>true</doubleclick>");
				ui.Start(Ui.Password("secret"));
				AddBank(ui);
				ui.Main.Dispose();
				// Restarting makes the checks below run on the item as read back from storage.
				ui.Start(Ui.Password("secret"));
				ui.Select("Bank");
				ui.Expect(Ui.On<edit>(delegate(edit f)
				{
					Assert.Equal("pw-42", FieldText(f, 2).Text);
					// Field 2 is the secure password row, so its text is masked; field 1 is not.
					Assert.Equal('*', FieldText(f, 2).PasswordChar);
					Assert.Equal('\0', FieldText(f, 1).PasswordChar);
					// menuItemView opens the form in view mode, where field texts are read only.
					Assert.True(FieldText(f, 1).ReadOnly);
				}, DialogResult.Cancel));
				ui.Menu("menuItemView");
				ui.Expect(Ui.On<edit>(delegate(edit f)
				{
					// The form opened from the context menu writes this change into the item on
					// OK.
					FieldText(f, 1).Text = "bob";
					Ui.Press(f, "okButton");
				}, DialogResult.None));
				ui.Menu("menuCEdit");
				ui.Expect(Ui.On<edit>(f => Assert.Equal("bob", FieldText(f, 1).Text), DialogResult.Cancel));
				ToolBar toolBar = (ToolBar)Ui.Get(ui.Main, "toolBar");
				// The toolbar's click handler is called directly with its third button, which
				// opens the item form as well.
				Ui.Call(ui.Main, "toolBar_ButtonClick", toolBar, new ToolBarButtonClickEventArgs(toolBar.Buttons[2]));
				ui.Expect(Ui.On<edit>(f => Assert.Equal("Bank", ((TextBox)Ui.Get(f, "nameBox")).Text), DialogResult.Cancel));
				ui.Select("Bank").Expand();
			});
			Assert.Equal("bob", ui.Data().SelectSingleNode("/storage/node[@name='Bank']/uname").InnerText);
		}

		[Fact]
		public void DeleteTakesItemsAndEmptyFoldersOnly()
		{
			Ui ui = new Ui();
			ui.Run(delegate()
			{
				ui.Open();
				ui.Expect(Folder("Full"), Folder("Empty"));
				ui.Select("Nyx Password Storage");
				ui.Menu("menuItemNewFolder");
				ui.Select("Nyx Password Storage");
				ui.Menu("menuItemNewFolder");
				ui.Select("Full");
				ui.Expect(Item("Inner", ""));
				ui.Menu("menuNewItem");
				// Four message boxes are answered in order: the two refusals are just closed, and
				// the two delete confirmations get Yes.
				ui.Expect(ui.Message(), ui.Message(), ui.Message(DialogResult.Yes), ui.Message(DialogResult.Yes));
				ui.Select("Full");
				ui.Menu("menuItemDelete");
				ui.Select("Nyx Password Storage");
				ui.Menu("menuCDelete");
				ui.Select("Empty");
				ui.Menu("menuItemDelete");
				ui.Select("Inner");
				ui.Menu("menuCDelete");
				// Of the two new folders only Full remains under the root, now empty.
				Assert.Equal(1, ui.Tree.Nodes[0].Nodes.Count);
			});
			Assert.Equal(new object[] {"Only an item or an empty folder can be deleted", "Only an item or an empty folder can be deleted", "Delete it? This cannot be undone.", "Delete it? This cannot be undone."}, ui.Messages.ToArray());
			Assert.Equal(1, ui.Data().SelectNodes("//node").Count);
			Assert.Equal(0, ui.Data().SelectNodes("//node[@name='Full']/node").Count);
		}

		[Fact]
		public void CopyAndCutPasteIntoAnotherFolder()
		{
			Ui ui = new Ui();
			ui.Run(delegate()
			{
				ui.Open();
				AddBank(ui);
				ui.Expect(Folder("Archive"));
				ui.Menu("menuItemNewFolder");
				ui.Select("Bank");
				ui.Menu("menuItemCopy");
				ui.Select("Archive");
				ui.Menu("menuItemPaste");
				ui.Select("Bank");
				ui.Menu("menuCCut");
				ui.Select("Archive");
				ui.Menu("menuCPaste");
				// Copy leaves Bank in place and pastes "Bank (copy)"; cut moves Bank itself, so
				// Archive holds both and the root holds none.
				Assert.Equal(2, ui.Select("Archive").Nodes.Count);
				Assert.Equal("alice", ui.Data().SelectSingleNode("//node[@name='Archive']/node[@name='Bank (copy)']/uname").InnerText);
				// A cut item that is then deleted is not pasted.
				ui.Select("Bank (copy)");
				ui.Menu("menuItemCut");
				ui.Expect(ui.Message(DialogResult.Yes));
				ui.Menu("menuItemDelete");
				ui.Select("Nyx Password Storage");
				ui.Menu("menuItemPaste");
				Assert.Equal(1, ui.Select("Archive").Nodes.Count);
			});
			XmlDocument data = ui.Data();
			Assert.Equal(0, data.SelectNodes("/storage/node[@type='item']").Count);
			Assert.Null(data.SelectSingleNode("//node[@name='Bank (copy)']"));
			Assert.NotNull(data.SelectSingleNode("//node[@name='Archive']/node[@name='Bank']/pass"));
		}

		public static Func<Form, bool> Find(string text)
		{
			return Ui.On<FindItem>(f => Ui.Set(f, "findBox", text));
		}

		[Fact]
		public void FindSearchesNamesAndSecureTexts()
		{
			Ui ui = new Ui();
			ui.Run(delegate()
			{
				ui.Open();
				ui.Select("Nyx Password Storage");
				ui.Expect(Folder("Banks"));
				ui.Menu("menuItemNewFolder");
				AddBank(ui, "Banks");
				ui.Select("Nyx Password Storage");
				// The search ignores case by default, so "BAN" finds the Banks folder first.
				ui.Expect(Find("BAN"));
				ui.Menu("menuFind");
				Assert.Equal("Banks", ui.Tree.SelectedNode.Text);
				// The items of a folder found before are searched too.
				ui.Menu("menuFindNext");
				Assert.Equal("Bank", ui.Tree.SelectedNode.Text);
				ui.Select("Nyx Password Storage");
				// A secure field's text is searched as well, so part of the password finds Bank.
				ui.Expect(Find("pw-4"));
				ui.Menu("menuFind");
				Assert.Equal("Bank", ui.Tree.SelectedNode.Text);
				// A further search with no match left gives the "No more items found" message.
				ui.Expect(ui.Message());
				ui.Menu("menuFindNext");
				// An empty text gives a warning and the find form again, here cancelled; "zzz"
				// then finds nothing.
				ui.Expect(Find(""), ui.Message(), Ui.On<FindItem>(f => { }, DialogResult.Cancel), Find("zzz"), ui.Message());
				ui.Menu("menuFind");
				ui.Menu("menuFind");
				ui.Expect(Ui.On<FindItem>(delegate(FindItem f)
				{
					Ui.Set(f, "findBox", "BAN");
					// With case checked, "BAN" matches neither Banks nor Bank.
					OptionsTests.Check(f, "caseCheckBox", true);
				}), ui.Message());
				ui.Menu("menuFind");
			});
			Assert.Equal(new object[] {"No more items found", "Enter a text to search for", "Nothing found", "Nothing found"}, ui.Messages.ToArray());
		}
	}
}
