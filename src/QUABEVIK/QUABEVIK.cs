/*
 * Stores a tree of folders and items in an XML storage file whose field values are encrypted with
 * the user's password through BlowfishLibrary, and shows that tree on a Windows CE form. The
 * constructor builds the tree control and the language menus. The Load handler then reads settings
 * from PasswordStorage.ini, asks for the password, loads or creates the storage document and
 * mirrors it into the tree. Menu, toolbar and context-menu handlers find the XML node behind a
 * tree node by walking the node's chain of texts down from the document element, change the
 * document, and save the whole file. Shared form fields hold the storage and settings documents,
 * the settings object with the session password, the cut/copy buffer, the search history, and a
 * timestamp that a five-second timer checks in order to exit after inactivity.
 */
namespace QUABEVIK
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.Windows.Forms;
	using System.Xml;
	using System.Reflection;

	/// <summary>
	/// Main window and entry point. Tree nodes and XML nodes are linked only by name: a node's Text
	/// equals the name attribute of its XML node, and the image index gives its kind (4 root, 5
	/// folder, 7 and above item). Renaming, sorting and every lookup depend on both staying in
	/// step.
	/// </summary>
	public class QUABEVIK : System.Windows.Forms.Form
	{
		/// <summary>
		/// Title and version text passed to the About dialog.
		/// </summary>
		private const string QUABEVIKNameVersion = "Nyx Password Storage v.1.21";
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem menuAbout;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuLang;
		private System.Windows.Forms.MenuItem menuOptions;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuExit;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuPass;
		private System.Windows.Forms.ToolBar toolBar;
		private System.Windows.Forms.MenuItem menuItem14;
		private System.Windows.Forms.ContextMenu contextMenu;
		private System.Windows.Forms.ToolBarButton newItemButton;
		private System.Windows.Forms.ToolBarButton vieweditItemButton;
		private System.Windows.Forms.ToolBarButton findItemButton;
		private System.Windows.Forms.MenuItem menuItemDelete;
		private System.Windows.Forms.MenuItem menuItemRename;
		private System.Windows.Forms.MenuItem menuItemCut;
		private System.Windows.Forms.MenuItem menuItemPaste;
		private System.Windows.Forms.MenuItem menuItemEdit;
		private System.Windows.Forms.MenuItem menuItemView;
		private System.Windows.Forms.MenuItem menuNewItem;
		private System.Windows.Forms.MenuItem menuItemNewFolder;
		private System.Windows.Forms.MenuItem menuFile;
		private System.Windows.Forms.MenuItem menuItem;
		private System.Windows.Forms.MenuItem menuHelp;
		/// <summary>
		/// Localised string table looked up by key. Besides menu texts and messages, SaveNewItem
		/// and viewItem use its strings as field labels, so the language in force decides which
		/// labels map back to XML element names.
		/// </summary>
		private CybeNex.multilang multiLang;
		private System.Windows.Forms.MenuItem menuItemCopy;
		private System.Windows.Forms.ToolBarButton newFolderButton;
		/// <summary>
		/// Folder of the running executable. PasswordStorage.ini, the language files and
		/// autobackup.datb are read and written here, whatever storage path the user picks.
		/// </summary>
		private string curFolder;
		/// <summary>
		/// Image list for the toolbar and the tree. LoadIcons fills it in a fixed order, and the
		/// rest of the form relies on those positions: 0 to 3 toolbar buttons, 4 storage root, 5
		/// and 6 closed and open folder, 7 to 43 item types 0 to 36.
		/// </summary>
		private System.Windows.Forms.ImageList IconList;
		/// <summary>
		/// Tree built from storageDoc by LoadTree. A node's place is identified by its own text and
		/// its ancestors' texts, and the handlers use that chain to find the matching XML node.
		/// </summary>
		private DblClkTree StorageTree;
		/// <summary>
		/// Settings document loaded from and saved to PasswordStorage.ini. SaveProperties updates
		/// only elements that are already in it.
		/// </summary>
		private XmlDocument propertyDoc;
		/// <summary>
		/// The open storage document. Each change is made here first, and SaveStorage then writes
		/// the whole document back.
		/// </summary>
		private XmlDocument storageDoc;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem menuCView;
		private System.Windows.Forms.MenuItem menuCEdit;
		private System.Windows.Forms.MenuItem menuCDelete;
		private System.Windows.Forms.MenuItem menuCRename;
		private System.Windows.Forms.MenuItem menuCNewFolder;
		private System.Windows.Forms.MenuItem menuCNew;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuGen;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuFind;
		/// <summary>
		/// Fires every 5000 ms. leaveTimer_Tick exits when lastDT is older than the allowed number
		/// of minutes.
		/// </summary>
		private System.Windows.Forms.Timer leaveTimer;
		/// <summary>
		/// Tree node of the last copied or cut item. pasteItem reads it and DeleteNode compares
		/// against it.
		/// </summary>
		private TreeNode bufferTreeNode;
		/// <summary>
		/// XML node of that same item, which pasteItem appends or clones.
		/// </summary>
		private XmlNode bufferXmlNode;
		/// <summary>
		/// Buffer state: 'E' empty, 'C' copy, 'M' move. Only copyItem sets 'C' or 'M'. pasteItem
		/// and DeleteNode return it to 'E', and both popup handlers enable Paste only when it is
		/// not 'E'.
		/// </summary>
		private char bufferMode;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuCCopy;
		private System.Windows.Forms.MenuItem menuCCut;
		private System.Windows.Forms.MenuItem menuCPaste;
		/// <summary>
		/// Settings and session values, passed by reference to the dialogs so their edits land
		/// here. Its password field holds the storage password once LoadXmlData has verified it,
		/// and each encrypt and decrypt call in this form reads it from there.
		/// </summary>
		public prop PSproperties;
		/// <summary>
		/// Names already returned in the current search. SearchItem passes over them, so Find next
		/// reaches the following match. The list is cleared when a new search starts or when the
		/// matches run out.
		/// </summary>
		private ArrayList foundStrings;
		private System.Windows.Forms.MenuItem menuFindNext;
		/// <summary>
		/// Last search text. Empty means no search has been set, which makes Find next ask for one.
		/// </summary>
		private string searchTempl;
		private System.Windows.Forms.MenuItem menuSynchro;
		/// <summary>
		/// Whether the last search compares with case sensitivity.
		/// </summary>
		private bool searchCase;
		/// <summary>
		/// The options dialog while it is open. p_BackupEvent closes it through this field, and
		/// menuOptions_Click disposes it only if the field is still set.
		/// </summary>
		private properties p;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel;
		/// <summary>
		/// Moment of the last recorded activity. resetTimer moves it forward, and leaveTimer_Tick
		/// measures inactivity from it.
		/// </summary>
		private DateTime lastDT;

		/// <summary>
		/// Builds the form and the tree, then prepares the language data. The storage itself is
		/// loaded later, in OnLoad.
		/// </summary>
		public QUABEVIK()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Must come first: it sets curFolder and creates PSproperties, which the language and
			// registry steps below read.
			InitializeData();
			// The tree is created here, after InitializeComponent has already added the toolbar,
			// and it fills the client area.
			StorageTree = new DblClkTree();
			StorageTree.ImageIndex = -1;
			StorageTree.SelectedImageIndex = -1;
			StorageTree.ShowRootLines = false;
			StorageTree.Size = new System.Drawing.Size(this.ClientSize.Width, this.ClientSize.Height);
			StorageTree.Location = new System.Drawing.Point(0,0);
			StorageTree.ContextMenu = null;
			StorageTree.ShowPlusMinus = false;
			StorageTree.ContextMenu = this.contextMenu;
			this.Controls.Add(StorageTree);
			// The toolbar docks inside the form here, so the tree fills what it leaves.
			StorageTree.Dock = DockStyle.Fill;
			StorageTree.BringToFront();
			StorageTree.DCEvent += new DblClckHandler(this.StorageTree_DCEvent);
			// Writes any missing language files next to the executable before the string table
			// below is built from that folder.
			CheckUploadLanguages();
			multiLang = new CybeNex.multilang("QUABEVIK", this.curFolder);
			// Needs multiLang, whose language list is offered when the registry holds no stored
			// language.
			LoadRegistryData();
			// Adds one Language menu entry per available language and applies the language that
			// LoadRegistryData just chose.
			InitializeLanguage();
			// Set directly because resetTimer changes lastDT only when leaveIfInactive is on, and
			// the settings have not been read yet.
			lastDT = System.DateTime.Now;
			resetTimer();
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		/// <summary>
		/// Creates the menus, toolbar, context menu, image list and timer, and wires their
		/// handlers. ReloadLanguageItems replaces the English menu texts set here. The timer starts
		/// enabled, so leaveTimer_Tick runs from the start and decides on each tick whether
		/// inactivity exit applies.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(QUABEVIK));
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.menuFile = new System.Windows.Forms.MenuItem();
			this.menuHelp = new System.Windows.Forms.MenuItem();
			this.menuAbout = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuGen = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuOptions = new System.Windows.Forms.MenuItem();
			this.menuPass = new System.Windows.Forms.MenuItem();
			this.menuSynchro = new System.Windows.Forms.MenuItem();
			this.menuLang = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuExit = new System.Windows.Forms.MenuItem();
			this.menuItem = new System.Windows.Forms.MenuItem();
			this.menuItemCopy = new System.Windows.Forms.MenuItem();
			this.menuItemCut = new System.Windows.Forms.MenuItem();
			this.menuItemPaste = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItemNewFolder = new System.Windows.Forms.MenuItem();
			this.menuItemRename = new System.Windows.Forms.MenuItem();
			this.menuItem14 = new System.Windows.Forms.MenuItem();
			this.menuItemDelete = new System.Windows.Forms.MenuItem();
			this.menuItemEdit = new System.Windows.Forms.MenuItem();
			this.menuItemView = new System.Windows.Forms.MenuItem();
			this.menuNewItem = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuFind = new System.Windows.Forms.MenuItem();
			this.menuFindNext = new System.Windows.Forms.MenuItem();
			this.toolBar = new System.Windows.Forms.ToolBar();
			this.newItemButton = new System.Windows.Forms.ToolBarButton();
			this.newFolderButton = new System.Windows.Forms.ToolBarButton();
			this.vieweditItemButton = new System.Windows.Forms.ToolBarButton();
			this.findItemButton = new System.Windows.Forms.ToolBarButton();
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.menuCView = new System.Windows.Forms.MenuItem();
			this.menuCEdit = new System.Windows.Forms.MenuItem();
			this.menuCNew = new System.Windows.Forms.MenuItem();
			this.menuCDelete = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuCNewFolder = new System.Windows.Forms.MenuItem();
			this.menuCRename = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuCCopy = new System.Windows.Forms.MenuItem();
			this.menuCCut = new System.Windows.Forms.MenuItem();
			this.menuCPaste = new System.Windows.Forms.MenuItem();
			this.IconList = new System.Windows.Forms.ImageList();
			this.leaveTimer = new System.Windows.Forms.Timer();
			this.inputPanel = new Microsoft.WindowsCE.Forms.InputPanel();

			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.Add(this.menuFile);
			this.mainMenu.MenuItems.Add(this.menuItem);
			// 
			// menuFile
			// 
			this.menuFile.MenuItems.Add(this.menuHelp);
			this.menuFile.MenuItems.Add(this.menuAbout);
			this.menuFile.MenuItems.Add(this.menuItem3);
			this.menuFile.MenuItems.Add(this.menuGen);
			this.menuFile.MenuItems.Add(this.menuItem4);
			this.menuFile.MenuItems.Add(this.menuOptions);
			this.menuFile.MenuItems.Add(this.menuPass);
			this.menuFile.MenuItems.Add(this.menuSynchro);
			this.menuFile.MenuItems.Add(this.menuLang);
			this.menuFile.MenuItems.Add(this.menuItem2);
			this.menuFile.MenuItems.Add(this.menuExit);
			this.menuFile.Text = "File";
			// 
			// menuHelp
			// 
			this.menuHelp.Text = "Help";
			this.menuHelp.Click += new System.EventHandler(this.menuHelp_Click);
			// 
			// menuAbout
			// 
			this.menuAbout.Text = "About...";
			this.menuAbout.Click += new System.EventHandler(this.menuAbout_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Text = "-";
			// 
			// menuGen
			// 
			this.menuGen.Text = "Generate password...";
			this.menuGen.Click += new System.EventHandler(this.menuGen_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Text = "-";
			// 
			// menuOptions
			// 
			this.menuOptions.Text = "Options...";
			this.menuOptions.Click += new System.EventHandler(this.menuOptions_Click);
			// 
			// menuPass
			// 
			this.menuPass.Text = "Change password...";
			this.menuPass.Click += new System.EventHandler(this.menuPass_Click);
			// 
			// menuSynchro
			// 
			this.menuSynchro.Text = "Synchronization...";
			this.menuSynchro.Click += new System.EventHandler(this.menuSynchro_Click);
			this.menuLang.Text = "Language";
			// 
			// menuItem2
			// 
			this.menuItem2.Text = "-";
			// 
			// menuExit
			// 
			this.menuExit.Text = "Exit";
			this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
			// 
			// menuItem
			// 
			this.menuItem.MenuItems.Add(this.menuItemCopy);
			this.menuItem.MenuItems.Add(this.menuItemCut);
			this.menuItem.MenuItems.Add(this.menuItemPaste);
			this.menuItem.MenuItems.Add(this.menuItem6);
			this.menuItem.MenuItems.Add(this.menuItemNewFolder);
			this.menuItem.MenuItems.Add(this.menuItemRename);
			this.menuItem.MenuItems.Add(this.menuItem14);
			this.menuItem.MenuItems.Add(this.menuItemDelete);
			this.menuItem.MenuItems.Add(this.menuItemEdit);
			this.menuItem.MenuItems.Add(this.menuItemView);
			this.menuItem.MenuItems.Add(this.menuNewItem);
			this.menuItem.MenuItems.Add(this.menuItem1);
			this.menuItem.MenuItems.Add(this.menuFind);
			this.menuItem.MenuItems.Add(this.menuFindNext);
			this.menuItem.Text = "Item";
			this.menuItem.Popup += new System.EventHandler(this.OnMainMenuPopup);
			this.menuItem.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemCopy
			// 
			this.menuItemCopy.Text = "Copy";
			this.menuItemCopy.Click += new System.EventHandler(this.menuItemCopy_Click);
			// 
			// menuItemCut
			// 
			this.menuItemCut.Text = "Cut";
			this.menuItemCut.Click += new System.EventHandler(this.menuItemCut_Click);
			// 
			// menuItemPaste
			// 
			this.menuItemPaste.Text = "Paste";
			this.menuItemPaste.Click += new System.EventHandler(this.menuItemPaste_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Text = "-";
			// 
			// menuItemNewFolder
			// 
			this.menuItemNewFolder.Text = "New Folder";
			this.menuItemNewFolder.Click += new System.EventHandler(this.menuItemNewFolder_Click);
			// 
			// menuItemRename
			// 
			this.menuItemRename.Text = "Rename Folder";
			this.menuItemRename.Click += new System.EventHandler(this.menuItemRename_Click);
			// 
			// menuItem14
			// 
			this.menuItem14.Text = "-";
			// 
			// menuItemDelete
			// 
			this.menuItemDelete.Text = "Delete";
			this.menuItemDelete.Click += new System.EventHandler(this.menuItemDelete_Click);
			// 
			// menuItemEdit
			// 
			this.menuItemEdit.Text = "Edit";
			this.menuItemEdit.Click += new System.EventHandler(this.menuItemEdit_Click);
			// 
			// menuItemView
			// 
			this.menuItemView.Text = "View";
			this.menuItemView.Click += new System.EventHandler(this.menuItemView_Click);
			// 
			// menuNewItem
			// 
			this.menuNewItem.Text = "New";
			this.menuNewItem.Click += new System.EventHandler(this.menuNewItem_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Text = "-";
			// 
			// menuFind
			// 
			this.menuFind.Text = "Find";
			this.menuFind.Click += new System.EventHandler(this.menuFind_Click);
			// 
			// menuFindNext
			// 
			this.menuFindNext.Text = "Find next";
			this.menuFindNext.Click += new System.EventHandler(this.menuFindNext_Click);
			this.toolBar.Buttons.Add(this.newItemButton);
			this.toolBar.Buttons.Add(this.newFolderButton);
			this.toolBar.Buttons.Add(this.vieweditItemButton);
			this.toolBar.Buttons.Add(this.findItemButton);
			this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);

			this.contextMenu.MenuItems.Add(this.menuCView);
			this.contextMenu.MenuItems.Add(this.menuCEdit);
			this.contextMenu.MenuItems.Add(this.menuCNew);
			this.contextMenu.MenuItems.Add(this.menuCDelete);
			this.contextMenu.MenuItems.Add(this.menuItem8);
			this.contextMenu.MenuItems.Add(this.menuCNewFolder);
			this.contextMenu.MenuItems.Add(this.menuCRename);
			this.contextMenu.MenuItems.Add(this.menuItem5);
			this.contextMenu.MenuItems.Add(this.menuCCopy);
			this.contextMenu.MenuItems.Add(this.menuCCut);
			this.contextMenu.MenuItems.Add(this.menuCPaste);
			this.contextMenu.Popup += new System.EventHandler(this.OnPopup);
			// 
			// menuCView
			// 
			this.menuCView.Text = "View";
			this.menuCView.Click += new System.EventHandler(this.menuCView_Click);
			// 
			// menuCEdit
			// 
			this.menuCEdit.Text = "Edit";
			this.menuCEdit.Click += new System.EventHandler(this.menuCEdit_Click);
			// 
			// menuCNew
			// 
			this.menuCNew.Text = "New";
			this.menuCNew.Click += new System.EventHandler(this.menuCNew_Click);
			// 
			// menuCDelete
			// 
			this.menuCDelete.Text = "Delete";
			this.menuCDelete.Click += new System.EventHandler(this.menuCDelete_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.Text = "-";
			// 
			// menuCNewFolder
			// 
			this.menuCNewFolder.Text = "Create Folder";
			this.menuCNewFolder.Click += new System.EventHandler(this.menuCNewFolder_Click);
			// 
			// menuCRename
			// 
			this.menuCRename.Text = "Rename Folder";
			this.menuCRename.Click += new System.EventHandler(this.menuCRename_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Text = "-";
			// 
			// menuCCopy
			// 
			this.menuCCopy.Text = "Copy";
			this.menuCCopy.Click += new System.EventHandler(this.menuCCopy_Click);
			// 
			// menuCCut
			// 
			this.menuCCut.Text = "Cut";
			this.menuCCut.Click += new System.EventHandler(this.menuCCut_Click);
			// 
			// menuCPaste
			// 
			this.menuCPaste.Text = "Paste";
			this.menuCPaste.Click += new System.EventHandler(this.menuCPaste_Click);
			// 
			// IconList
			// 
			this.IconList.ImageSize = new System.Drawing.Size(16, 16);
			// 
			// leaveTimer
			// 
			this.leaveTimer.Enabled = true;
			this.leaveTimer.Interval = 5000;
			this.leaveTimer.Tick += new System.EventHandler(this.leaveTimer_Tick);

			this.Controls.Add(this.toolBar);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu;
			this.Text = "Nyx Password Storage";
			this.GotFocus += new System.EventHandler(this.AppGotFocus);
			this.Load += new System.EventHandler(this.OnLoad);
		}

		/// <summary>
		/// Entry point: runs the message loop on the main form until Application.Exit is called or
		/// the form closes.
		/// </summary>
		static void Main()
		{
			Application.Run(new QUABEVIK());
		}

		// USED ALL
		private void InitializeData()
		{
			// Directory of the first module of the executing assembly, which is the running
			// executable file.
			curFolder = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
			PSproperties = new prop();
			// Starts with an empty cut/copy buffer, so Paste stays disabled until something is
			// copied or cut.
			bufferMode = 'E';
			foundStrings = new ArrayList();
			searchTempl = "";
			searchCase = false;
		}

		// USED ALL
		private void resetTimer()
		{
			// Activity counts only while inactivity exit is on. With it off, lastDT keeps its old
			// value, so menuOptions_Click calls this again when the option changes, which starts
			// the count afresh.
			if(PSproperties.leaveIfInactive)
			{
				lastDT = System.DateTime.Now;
			}
		}

		// USED ALL
		private void LoadRegistryData()
		{
			// Reads the language from the registry. A return of 0 from GetStringValue is taken to
			// mean the value was found.
			string lang = "";
			if(CybeNex.Registry.GetStringValue("QUABEVIK", "Language", ref lang) == 0)
			{
				PSproperties.lang = lang;
			}
			else
			{
				// No stored language: the user picks once from the available list, and cancelling
				// falls back to English. The choice is written to the registry, so the question is
				// not asked again on later starts.
				ChLang choice;
				string setLang;
				string[] availLang = multiLang.AvailableLanguages();
				
				choice = new ChLang(ref availLang);
				if(choice.ShowDialog() == DialogResult.OK)
				{
					setLang = choice.Lang;
				}
				else
				{
					setLang = "English";
				}
				CybeNex.Registry.CreateKey("QUABEVIK");
				CybeNex.Registry.CreateValueString("QUABEVIK", "Language", setLang);
				PSproperties.lang = setLang;
			}
		}

		// USED ON AppLoad
		private void InitializeLanguage()
		{
			// One menu entry per language, all handled by menuLangClicked, which takes the
			// language name from the entry's text.
			System.Windows.Forms.MenuItem langItem;
			string[] avLang = multiLang.AvailableLanguages();
			foreach(string lang in avLang)
			{
				langItem = new System.Windows.Forms.MenuItem();
				langItem.Text = lang;
				menuLang.MenuItems.Add(langItem);
				langItem.Click += new System.EventHandler(this.menuLangClicked);
			}
			// Applies the stored language, then ticks its menu entry and relabels the menus.
			multiLang.SetLanguage(PSproperties.lang);
			ReloadLanguageItems();
		}

		// USED BY LANGUAGES MENU
		private void menuLangClicked(object sender, System.EventArgs e)
		{
			resetTimer();
			System.Windows.Forms.MenuItem item = (System.Windows.Forms.MenuItem)sender;
			multiLang.SetLanguage(item.Text);
			// Stores what multiLang reports after SetLanguage rather than the entry's text, so the
			// registry and PSproperties hold the language actually in force.
			PSproperties.lang = multiLang.GetLanguage();
			CybeNex.Registry.CreateValueString("QUABEVIK", "Language", PSproperties.lang);
			ReloadLanguageItems();
		}

		// USED ON LANGUAGE SELECTING
		private void ReloadLanguageItems()
		{
			// Ticks the entry whose text equals the current language and clears the tick on all
			// the others.
			string curLanguage = multiLang.GetLanguage();
			foreach(System.Windows.Forms.MenuItem item in menuLang.MenuItems)
			{
				if(item.Text == curLanguage)
				{
					item.Checked = true;
				}
				else
				{
					item.Checked = false;
				}
			}
			// Each translatable menu text is looked up again by key. Keys shared by the main menu
			// and the context menu give both the same wording.
			menuAbout.Text = multiLang["about"];
			menuExit.Text = multiLang["exit"];
			menuFile.Text = multiLang["file"];
			menuItem.Text = multiLang["item"];
			menuPass.Text = multiLang["change_password"];
			menuOptions.Text = multiLang["options"];
			menuHelp.Text = multiLang["help"];
			menuNewItem.Text = multiLang["new_item"];
			menuCNew.Text = multiLang["new_item"];
			menuItemView.Text = multiLang["view_item"];
			menuCView.Text = multiLang["view_item"];
			menuItemEdit.Text = multiLang["edit_item"];
			menuCEdit.Text = multiLang["edit_item"];
			menuItemRename.Text = multiLang["rename_item"];
			menuCRename.Text = multiLang["rename_item"];
			menuItemDelete.Text = multiLang["delete_item"];
			menuCDelete.Text = multiLang["delete_item"];
			menuItemNewFolder.Text = multiLang["new_folder"];
			menuCNewFolder.Text = multiLang["new_folder"];
			menuItemPaste.Text = multiLang["paste"];
			menuItemCut.Text = multiLang["cut"];
			menuItemCopy.Text = multiLang["copy"];
			menuGen.Text = multiLang["gen_pass"];
			menuFind.Text = multiLang["find_item"];
			menuCPaste.Text = multiLang["paste"];
			menuCCut.Text = multiLang["cut"];
			menuCCopy.Text = multiLang["copy"];
			menuFindNext.Text = multiLang["find_next"];
			menuSynchro.Text = multiLang["m_synchro"];
		}

		// USED BY EXIT MENU
		private void menuExit_Click(object sender, System.EventArgs e)
		{
			// Ends the message loop. No storage or settings are written here.
			Application.Exit();
		}

		// USED ALL
		private void OnLoad(object sender, System.EventArgs e)
		{
			// Order matters. LoadProperties supplies the storage path and the toolbar setting;
			// LoadIcons and InitToolbar then set up the images; LoadXmlData asks for the password
			// and fills storageDoc; and LoadTree needs that document.
			LoadProperties();
			LoadIcons();
			InitToolbar();
			LoadXmlData();
			LoadTree();
		}

		// USED ALL
		private void InitToolbar()
		{
			// Showing the toolbar assigns the shared image list and the first four icon indexes to
			// the buttons. Hiding it also removes it from Controls, so the tree, docked to fill,
			// takes the freed space.
			if(PSproperties.showToolbar)
			{
				this.toolBar.Visible = true;
				this.toolBar.Enabled = true;
				this.toolBar.ImageList = IconList;
				newItemButton.ImageIndex = 0;
				newFolderButton.ImageIndex = 1;
				vieweditItemButton.ImageIndex = 2;
				findItemButton.ImageIndex = 3;
				// Adds the toolbar back only if an earlier hide removed it, so it is never in
				// Controls twice.
				if(!this.Controls.Contains(this.toolBar))
				{
					this.Controls.Add(this.toolBar);
				}
			}
			else
			{
				this.toolBar.Visible = false;
				this.toolBar.Enabled = false;
				this.Controls.Remove(this.toolBar);
			}
		}

		/// <summary>
		/// Reads PasswordStorage.ini into PSproperties, creating the file on the first run, raises
		/// the start counter, and appends any known setting the file lacks. Any exception is shown
		/// in a message box and not rethrown, so OnLoad goes on with whatever was read.
		/// </summary>
		private void LoadProperties()
		{
			try
			{
				XmlNode property;
				string fileName;
				bool needNotice = false;
				
				// The settings file sits beside the executable, not in the storage folder.
				fileName = curFolder + "\\PasswordStorage.ini";
				if(System.IO.File.Exists(fileName))
				{
					propertyDoc = new XmlDocument();			
					propertyDoc.Load(fileName);
				}
				else
				{//FIRST TIME
					// First run: builds a minimal settings document and asks where the storage
					// file should live.
					propertyDoc = new XmlDocument();
					propertyDoc.LoadXml("<property> </property>");
					property = propertyDoc.DocumentElement;

					XmlElement xePath = propertyDoc.CreateElement("path");
					
					MessageBox.Show(multiLang["first_time"], "Nyx Password Storage", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
					// Mode 2 of the folder dialog, used here and for new storage files in
					// LoadXmlData, returns both a folder and a file name.
					CybeNex.sdir mdir = new CybeNex.sdir(2, "QUABEVIK.iconres", ref this.multiLang);
					mdir.SelectedFile = "PasswordStorage.dat";
					if(DialogResult.Cancel != mdir.ShowDialog())
					{
						PSproperties.path = mdir.SelectedPath;
						// A name without .dat gets the extension appended, so "home" becomes
						// "home.dat". Cancelling puts PasswordStorage.dat beside the executable.
						if(mdir.SelectedFile.EndsWith(".dat"))
						{
							PSproperties.file = mdir.SelectedFile;
						}
						else
						{
							PSproperties.file = mdir.SelectedFile + ".dat";
						}
					}
					else
					{
						PSproperties.path = curFolder;
						PSproperties.file = "PasswordStorage.dat";
					}
					mdir.Dispose();
					LoadIcons();
					xePath.InnerText = PSproperties.path;
					property.AppendChild(xePath);

					XmlElement xeRequest = propertyDoc.CreateElement("askpass");
					xeRequest.InnerText = "true";
					property.AppendChild(xeRequest);

					XmlElement xeLanguage = propertyDoc.CreateElement("language");
					xeLanguage.InnerText = "English";
					property.AppendChild(xeLanguage);

					// Starts at 1; the read loop below raises it to 2 on this same run.
					XmlElement xeCount = propertyDoc.CreateElement("count");
					xeCount.InnerText = "1";
					property.AppendChild(xeCount);

					XmlElement xeFile = propertyDoc.CreateElement("file");
					xeFile.InnerText = PSproperties.file;
					property.AppendChild(xeFile);

					XmlElement xeDbl = propertyDoc.CreateElement("doubleclick");
					// Written as lower-case "true" or "false", because lower-case "true" is the
					// only form the read loop accepts as true.
					xeDbl.InnerText = PSproperties.doubleClick.ToString().ToLower();
					property.AppendChild(xeDbl);

					XmlElement xeTb = propertyDoc.CreateElement("showtoolbar");
					xeTb.InnerText = PSproperties.showToolbar.ToString().ToLower();
					property.AppendChild(xeTb);

					// Saved before the loop below, which then reads this document exactly as it
					// reads a loaded one.
					propertyDoc.Save(curFolder + "\\PasswordStorage.ini");
				}
				// Copies each recognised element into PSproperties. attribCount tallies the names
				// found; minuts and passgen_length are read without being counted.
				property = propertyDoc.DocumentElement;
				XmlNodeList propertyNodes = property.ChildNodes;
				int attribCount = 0;
				foreach(XmlNode templNode in propertyNodes)
				{
					if(templNode.Name == "path")
					{
						PSproperties.path = templNode.InnerText;
						attribCount++;
					}
					if(templNode.Name == "backup_file")
					{
						PSproperties.backupFile = templNode.InnerText;
						attribCount++;
					}
					if(templNode.Name == "backup_path")
					{
						PSproperties.backupPath = templNode.InnerText;
						attribCount++;
					}
					if(templNode.Name == "file")
					{
						PSproperties.file = templNode.InnerText;
						attribCount++;
					}
					if(templNode.Name == "count")
					{
						// Raised and saved at once. Every 50th start sets needNotice: a stored 49
						// becomes 50 and shows the message after loading. Text that is not a
						// number from 0 to 65535 throws into the catch, and 65535 wraps to 0 on
						// increment in the default unchecked context.
						UInt16 uCount = Convert.ToUInt16(templNode.InnerText, 10);
						uCount++;
						templNode.InnerText = uCount.ToString();
						propertyDoc.Save(curFolder + "\\PasswordStorage.ini");
						if((uCount % 50) == 0)
						{
							needNotice = true;
						}
						attribCount++;
					}
					if(templNode.Name == "askpass")
					{
						// Only the exact text "true" sets a flag; "True" or any other text clears
						// it. The same rule holds for each boolean setting below.
						if(templNode.InnerText == "true")
						{
							PSproperties.askPassAtStart = true;
						}
						else
						{
							PSproperties.askPassAtStart = false;
						}
						attribCount++;
					}
					if(templNode.Name == "backup_every_start")
					{
						if(templNode.InnerText == "true")
						{
							PSproperties.backupEveryStart = true;
						}
						else
						{
							PSproperties.backupEveryStart = false;
						}
						attribCount++;
					}
					if(templNode.Name == "doubleclick")
					{
						if(templNode.InnerText == "true")
						{
							PSproperties.doubleClick = true;
						}
						else
						{
							PSproperties.doubleClick = false;
						}
						attribCount++;
					}
					if(templNode.Name == "showtoolbar")
					{
						if(templNode.InnerText == "true")
						{
							PSproperties.showToolbar = true;
						}
						else
						{
							PSproperties.showToolbar = false;
						}
						attribCount++;
					}
					if(templNode.Name == "show_hidden")
					{
						if(templNode.InnerText == "true")
						{
							PSproperties.showHidden = true;
						}
						else
						{
							PSproperties.showHidden = false;
						}
						attribCount++;
					}
					if(templNode.Name == "leave_inactive")
					{
						if(templNode.InnerText == "true")
						{
							PSproperties.leaveIfInactive = true;
						}
						else
						{
							PSproperties.leaveIfInactive = false;
						}
						attribCount++;
					}
					if(templNode.Name == "minuts")
					{
						// Parsed as a base-10 Int16. Text that does not parse throws into the
						// catch, and the elements after it are left unread.
						PSproperties.minuts = Convert.ToInt16(templNode.InnerText, 10);
					}
					if(templNode.Name == "passgen_length")
					{
						PSproperties.passgen_length = Convert.ToInt16(templNode.InnerText, 10);
					}
					if(templNode.Name == "passgen_ul")
					{
						if(templNode.InnerText == "true")
						{
							PSproperties.passgen_ul = true;
						}
						else
						{
							PSproperties.passgen_ul = false;
						}
						attribCount++;
					}
					if(templNode.Name == "passgen_ll")
					{
						if(templNode.InnerText == "true")
						{
							PSproperties.passgen_ll = true;
						}
						else
						{
							PSproperties.passgen_ll = false;
						}
						attribCount++;
					}
					if(templNode.Name == "passgen_d")
					{
						if(templNode.InnerText == "true")
						{
							PSproperties.passgen_d = true;
						}
						else
						{
							PSproperties.passgen_d = false;
						}
						attribCount++;
					}
					if(templNode.Name == "passgen_s")
					{
						if(templNode.InnerText == "true")
						{
							PSproperties.passgen_s = true;
						}
						else
						{
							PSproperties.passgen_s = false;
						}
						attribCount++;
					}
					if(templNode.Name == "digit_pad")
					{
						if(templNode.InnerText == "true")
						{
							PSproperties.digitPad = true;
						}
						else
						{
							PSproperties.digitPad = false;
						}
						attribCount++;
					}
				}
				// Sixteen names are counted above, so this block runs on each start unless
				// elements repeat. Each check appends an element only when none with that name
				// exists, using the value PSproperties already holds, so an up-to-date file gains
				// nothing before SaveProperties rewrites it.
				if(attribCount < 18)
				{
					XmlNodeList upgrDouble = propertyDoc.GetElementsByTagName("doubleclick");
					if(upgrDouble.Count < 1)
					{
						XmlElement xeDbl = propertyDoc.CreateElement("doubleclick");
						xeDbl.InnerText = PSproperties.doubleClick.ToString().ToLower();
						property.AppendChild(xeDbl);
					}
					XmlNodeList upgrShTb = propertyDoc.GetElementsByTagName("showtoolbar");
					if(upgrShTb.Count < 1)
					{
						XmlElement xeTb = propertyDoc.CreateElement("showtoolbar");
						xeTb.InnerText = PSproperties.showToolbar.ToString().ToLower();
						property.AppendChild(xeTb);
					}
					XmlNodeList upgrShHd = propertyDoc.GetElementsByTagName("show_hidden");
					if(upgrShHd.Count < 1)
					{
						XmlElement xeSh = propertyDoc.CreateElement("show_hidden");
						xeSh.InnerText = PSproperties.showHidden.ToString().ToLower();
						property.AppendChild(xeSh);
					}
					XmlNodeList upgrLeaveInactive = propertyDoc.GetElementsByTagName("leave_inactive");
					if(upgrLeaveInactive.Count < 1)
					{
						XmlElement xeLeave = propertyDoc.CreateElement("leave_inactive");
						xeLeave.InnerText = PSproperties.leaveIfInactive.ToString().ToLower();
						property.AppendChild(xeLeave);
					}
					XmlNodeList upgrMin = propertyDoc.GetElementsByTagName("minuts");
					if(upgrMin.Count < 1)
					{
						XmlElement xeMin = propertyDoc.CreateElement("minuts");
						xeMin.InnerText = PSproperties.minuts.ToString().ToLower();
						property.AppendChild(xeMin);
					}
					XmlNodeList upgrUL = propertyDoc.GetElementsByTagName("passgen_ul");
					if(upgrUL.Count < 1)
					{
						XmlElement xeUL = propertyDoc.CreateElement("passgen_ul");
						xeUL.InnerText = PSproperties.passgen_ul.ToString().ToLower();
						property.AppendChild(xeUL);
					}
					XmlNodeList upgrLL = propertyDoc.GetElementsByTagName("passgen_ll");
					if(upgrLL.Count < 1)
					{
						XmlElement xeLL = propertyDoc.CreateElement("passgen_ll");
						xeLL.InnerText = PSproperties.passgen_ll.ToString().ToLower();
						property.AppendChild(xeLL);
					}
					XmlNodeList upgrD = propertyDoc.GetElementsByTagName("passgen_d");
					if(upgrD.Count < 1)
					{
						XmlElement xeD = propertyDoc.CreateElement("passgen_d");
						xeD.InnerText = PSproperties.passgen_d.ToString().ToLower();
						property.AppendChild(xeD);
					}
					XmlNodeList upgrS = propertyDoc.GetElementsByTagName("passgen_s");
					if(upgrS.Count < 1)
					{
						XmlElement xeS = propertyDoc.CreateElement("passgen_s");
						xeS.InnerText = PSproperties.passgen_s.ToString().ToLower();
						property.AppendChild(xeS);
					}
					XmlNodeList upgrPad = propertyDoc.GetElementsByTagName("digit_pad");
					if(upgrPad.Count < 1)
					{
						XmlElement xePad = propertyDoc.CreateElement("digit_pad");
						xePad.InnerText = PSproperties.digitPad.ToString().ToLower();
						property.AppendChild(xePad);
					}
					XmlNodeList upgrLength = propertyDoc.GetElementsByTagName("passgen_length");
					if(upgrLength.Count < 1)
					{
						XmlElement xeLength = propertyDoc.CreateElement("passgen_length");
						xeLength.InnerText = PSproperties.passgen_length.ToString();
						property.AppendChild(xeLength);
					}
					XmlNodeList upgrBkpPath = propertyDoc.GetElementsByTagName("backup_path");
					if(upgrBkpPath.Count < 1)
					{
						XmlElement xeBkpPath = propertyDoc.CreateElement("backup_path");
						xeBkpPath.InnerText = PSproperties.backupPath;
						property.AppendChild(xeBkpPath);
					}
					XmlNodeList upgrBkpFile = propertyDoc.GetElementsByTagName("backup_file");
					if(upgrBkpFile.Count < 1)
					{
						XmlElement xeBkpFile = propertyDoc.CreateElement("backup_file");
						xeBkpFile.InnerText = PSproperties.backupFile;
						property.AppendChild(xeBkpFile);
					}
					// A missing file element also resets PSproperties.file to PasswordStorage.dat
					// instead of keeping the value chosen on the first run.
					XmlNodeList file = propertyDoc.GetElementsByTagName("file");
					if(file.Count < 1)
					{
						XmlElement xeFile = propertyDoc.CreateElement("file");
						PSproperties.file = "PasswordStorage.dat";
						xeFile.InnerText = PSproperties.file;
						property.AppendChild(xeFile);
					}
					XmlNodeList upgrEvryStart = propertyDoc.GetElementsByTagName("backup_every_start");
					if(upgrEvryStart.Count < 1)
					{
						XmlElement xeSt = propertyDoc.CreateElement("backup_every_start");
						xeSt.InnerText = PSproperties.backupEveryStart.ToString().ToLower();
						property.AppendChild(xeSt);
					}
					// Writes the appended elements and refreshes all the other known elements from
					// PSproperties.
					SaveProperties();
				}

				// Shown after the settings are read and before LoadXmlData asks for the password.
				if(needNotice == true)
				{
					MessageBox.Show(multiLang["thank_you"], "Nyx Password Storage", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
				}
			}
			catch(Exception e)
			{
				// Reached on a malformed file, an unparsable number or a failed save. PSproperties
				// keeps the values read before the error.
				MessageBox.Show("Exception " + e.Message + " in method 'void LoadProperties()' of class 'QUABEVIK'");
			}
		}
		
		// USED LoadProperties + enpass
		private void LoadIcons()
		{
			// Rebuilds IconList from IconsManager. It is called at start-up and again after
			// several dialogs in LoadXmlData and LoadProperties. A failure is reported in a
			// message box and leaves a partly filled list.
			try
			{
				// The toolbar and the tree keep the list they were given; a list neither shows is
				// released.
				if(IconList != toolBar.ImageList && IconList != StorageTree.ImageList)
				{
					IconList.Dispose();
				}
				// The order of the Add calls below fixes each image index used in the form: 0-3
				// toolbar, 4 root, 5 closed folder, 6 open folder, then item types 0 to 36 at 7 to
				// 43. Inserting an icon anywhere shifts all later indexes.
				IconList = new ImageList();
				IconList.Images.Add(IconsManager.getIcon(IconsManager.NewItem));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.NewFolder));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.EditItem));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Find));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Storage));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.ClosedFolder));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.OpenFolder));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Web));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Email));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.CreditCard));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Chat));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Info));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Login));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.SerialNumber));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Username));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.GoldBag));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Computer));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Briefcase));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Book));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.CD));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Chip));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Colors));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Database));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Doc));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Doc1));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Drive));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Event));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Exclamation));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Globophone));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Help2));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Info1));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Link));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Memo));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Mouse));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Palm));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Phone));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Picture));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Properties));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Run));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Save));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Star));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.User2));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Web2));
				IconList.Images.Add(IconsManager.getIcon(IconsManager.Window));
			}
			catch(Exception e)
			{
				MessageBox.Show("IconList loading exception " + e.Message + " in method 'void LoadIcons()' of class 'QUABEVIK'");
			}
		}

		// USED ONLOAD + ENPASS
		private void LoadXmlData()
		{
			// Opens the storage file named by PSproperties.path and file, asks for its password,
			// and loops until the password is accepted, a new storage is created, or the user
			// leaves. Any exception inside leads to BackupDialog with errorFlag set. On success
			// with backupEveryStart set, a copy is saved as autobackup.datb.
			resetTimer();
			bool loadFailed = false;
			try
			{
				string fileName;
				bool finished = false;
				// Repeats after the user chooses another path or file in the password dialog, so
				// the new location is tried at once.
				while(!finished)
				{
					// A storage at the root would otherwise get two separators. SaveStorage and
					// BackupDialog build the name the same way.
					if(PSproperties.path == "\\")
					{
						fileName = "\\" + PSproperties.file;
					}
					else
					{
						fileName = PSproperties.path + "\\" + PSproperties.file;
					}
					if(System.IO.File.Exists(fileName))
					{
						storageDoc = new XmlDocument();
						storageDoc.Load(fileName);
						XmlNode storageNode;
						storageNode = storageDoc.DocumentElement;

						// The version is compared as text in the current culture, not as numbers.
						// "1.0.2" counts as later and is refused, and so is "1.0.10", since
						// "1.0.1" is its prefix. A missing version attribute throws and leads to
						// BackupDialog.
						if(storageNode.Attributes["version"].InnerText.CompareTo("1.0.1") > 0)
						{
							MessageBox.Show(multiLang["wrong_version"], "Nyx Password Storage", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
							Application.Exit();
							return;
						}
						// eos tells whether only fields marked secure are encrypted. Only the text
						// "false" turns it off, and a missing attribute means on.
						if(storageNode.Attributes["eos"] != null)
						{
							if(storageNode.Attributes["eos"].InnerText == "false")
							{
								PSproperties.encryptOnlySecure = false;
							}
							else
							{
								PSproperties.encryptOnlySecure = true;
							}
						}
						else
						{
							PSproperties.encryptOnlySecure = true;
						}
						// Synchronisation counts as enabled only with the exact text "enabled". It
						// decides whether DeleteNode removes nodes or marks them.
						if(storageNode.Attributes["sync"] != null)
						{
							if(storageNode.Attributes["sync"].InnerText == "enabled")
							{
								PSproperties.syncEnabled = true;
							}
							else
							{
								PSproperties.syncEnabled = false;
							}
						}
						else
						{
							PSproperties.syncEnabled = false;
						}

						// Mode 0 is the dialog for an existing storage; mode 1 is used wherever a
						// password is set. Besides a password, EnteredPassword can carry the
						// strings checked after this loop.
						enpass passForm = new enpass("QUABEVIK.iconres", 0, ref multiLang, ref PSproperties);
						DialogResult result;
						// Asks until a password decrypts the keyword to the expected phrase, or
						// until the dialog returns anything but OK.
						while(true)
						{
							result = passForm.ShowDialog();
							if(DialogResult.OK != result)
							{
								break;
							}
							LoadIcons();
							storageNode = storageDoc.DocumentElement;
							XmlNodeList storageNodes = storageNode.ChildNodes;
							string decodedText;
							string encryptedText = decodedText = "";
							// Only the first keyword element is used. If there is none, the empty
							// text is decrypted.
							foreach(XmlNode templNode in storageNodes)
							{
								if(templNode.Name == "keyword")
								{
									encryptedText = templNode.InnerText;
									break;
								}
							}
							BlowfishLibrary.BlowFish bf = new BlowfishLibrary.BlowFish();
							bf.SetPassword(passForm.EnteredPassword);
							// A return of 1 is taken as success, and the result must also equal
							// the phrase written when the storage was created. So a wrong password
							// is refused even if decryption yields some text.
							if(bf.DecryptStr(ref encryptedText, ref decodedText) == 1)
							{
								if(decodedText == "Nyx Password Storage Keyword")
								{
									PSproperties.password = passForm.EnteredPassword;
									finished = true;
									break;
								}
								else
								{
									MessageBox.Show(multiLang["wrong_password"], "Nyx Password Storage", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
								}
							}
							else
							{
								MessageBox.Show(multiLang["wrong_password"], "Nyx Password Storage", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
							}
						}
						passForm.Dispose();
						// Accepted: leaves the outer loop with storageDoc and the password set.
						if(finished)
						{
							break;
						}
						LoadIcons();
						// Otherwise the choice is read from EnteredPassword. "_NewPath_" picks an
						// existing storage. "_NewFile_" picks a name for a new one, which the next
						// pass finds missing and creates. Anything else quits.
						if(passForm.EnteredPassword == "_NewPath_")
						{
							CybeNex.sdir newForm = new CybeNex.sdir(1, "QUABEVIK.iconres", ref this.multiLang);
							if(DialogResult.Cancel != newForm.ShowDialog())
							{
								PSproperties.path = newForm.SelectedPath;
								PSproperties.file = newForm.SelectedFile;
							}
							LoadIcons();
							newForm.Dispose();
							// The new location is written to the settings file before the loop
							// tries it.
							SaveProperties();
						}
						else if(passForm.EnteredPassword == "_NewFile_")
						{
							CybeNex.sdir newForm = new CybeNex.sdir(2, "QUABEVIK.iconres", ref this.multiLang);
							if(DialogResult.Cancel != newForm.ShowDialog())
							{
								PSproperties.path = newForm.SelectedPath;
								if(newForm.SelectedFile.EndsWith(".dat"))
								{
									PSproperties.file = newForm.SelectedFile;
								}
								else
								{
									PSproperties.file = newForm.SelectedFile + ".dat";
								}
							}
							LoadIcons();
							newForm.Dispose();
							SaveProperties();
						}
						else
						{
							// Exit only asks the message loop to end; finished stops this loop so
							// the method returns normally.
							Application.Exit();
							finished = true;
						}
					}
					else
					{
						// No file at this path: a new storage element is built, the password from
						// a mode 1 dialog encrypts the check phrase into a keyword element, and
						// the file is saved with eos on.
						storageDoc = new XmlDocument();
						storageDoc.LoadXml("<storage version='1.0.1' appl='Nyx Password Storage' company='Obrolix Software' sync='disabled' synchronized='no' eos='true'></storage>");
						XmlNode storageNode = storageDoc.DocumentElement;

						XmlElement xeKeyword = storageDoc.CreateElement("keyword");
						
						BlowfishLibrary.BlowFish bf = new BlowfishLibrary.BlowFish();
						enpass passForm = new enpass("QUABEVIK.iconres", 1, ref multiLang, ref PSproperties);
						if(passForm.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
						{
							// Exit does not stop this method, so it returns before a file is saved
							// with no password.
							Application.Exit();
							return;
						}
						LoadIcons();
						bf.SetPassword(passForm.EnteredPassword);
						passForm.Dispose();
						string decodedText, encryptedText;
						decodedText = "Nyx Password Storage Keyword";
						encryptedText = "";
						// This encrypted phrase is what the unlock loop above and
						// ChangePasswordAtNode decrypt with the current password.
						bf.EncryptStr(ref decodedText, ref encryptedText);
						xeKeyword.InnerText = encryptedText;
						storageNode.AppendChild(xeKeyword);
						PSproperties.password = passForm.EnteredPassword;
						PSproperties.encryptOnlySecure = true;
						SaveStorage();
						finished = true;
					}
				}
			}
			catch(Exception)
			{
				// Any exception, from an unreadable file to a missing attribute, is treated as a
				// damaged storage.
				loadFailed = true;
			}

			if(loadFailed == true)
			{
				BackupDialog(true);
			}
			else
			{
				// Copies the document just opened, not any later state, to the executable's
				// folder, where BackupDialog looks for it.
				if(PSproperties.backupEveryStart)
				{
					storageDoc.Save(curFolder + "\\autobackup.datb");
				}
			}
		}

		/// <summary>
		/// Offers recovery through BackupQ. Retry restores autobackup.datb over the storage file,
		/// and Ignore restores a file the user picks; either one then reloads and redraws.
		/// errorFlag is true after a failed load, where any other outcome quits. From the options
		/// dialog it is false, and the open storage stays as it was.
		/// </summary>
		private void BackupDialog(bool errorFlag)
		{
			string fileName = "";
			resetTimer();
			// The second argument tells the dialog whether an automatic backup exists to offer.
			BackupQ q = new BackupQ(ref this.multiLang, System.IO.File.Exists(curFolder + "\\autobackup.datb"), errorFlag);
			switch(q.ShowDialog())
			{
				case DialogResult.Retry:
				{
					if(PSproperties.path == "\\")
					{
						fileName = "\\" + PSproperties.file;
					}
					else
					{
						fileName = PSproperties.path + "\\" + PSproperties.file;
					}
					// Overwrites the storage file in place. The reloaded file asks for its own
					// password, which may differ from the current one.
					System.IO.File.Copy(curFolder + "\\autobackup.datb", fileName, true);
					// If this file also fails to load, LoadXmlData calls BackupDialog again, so
					// the user gets the same choice.
					LoadXmlData();
					LoadTree();
					break;
				}
				case DialogResult.Ignore:
				{
					// Mode 1 of the folder dialog, as used in LoadXmlData to choose an existing
					// storage.
					CybeNex.sdir file = new CybeNex.sdir(1, "QUABEVIK.iconres", ref this.multiLang);
					if(DialogResult.Cancel != file.ShowDialog())
					{
						if(PSproperties.path == "\\")
						{
							fileName = "\\" + PSproperties.file;
						}
						else
						{
							fileName = PSproperties.path + "\\" + PSproperties.file;
						}
						System.IO.File.Copy(file.SelectedPath + "\\" + file.SelectedFile, fileName, true);
						LoadXmlData();
						LoadTree();
					}
					else
					{
						// Cancelled: after a failed load there is no document to work with, so the
						// program quits.
						if(errorFlag)
							Application.Exit();
					}
					break;
				}
				default:
				{
					if(errorFlag)
						Application.Exit();
					break;
				}
			}
		}

		/// <summary>
		/// Copies PSproperties into the elements propertyDoc already has and saves
		/// PasswordStorage.ini. Missing elements are not created here (LoadProperties adds them),
		/// and askpass, count and language are not touched.
		/// </summary>
		private void SaveProperties()
		{
			resetTimer();
			string fileName;
			XmlNode property = propertyDoc.DocumentElement;
			XmlNodeList propertyNodes = property.ChildNodes;
			if(propertyNodes != null)
			{
				foreach(XmlNode templNode in propertyNodes)
				{
					if(templNode.Name == "path")
					{
						templNode.InnerText = PSproperties.path;
					}
					if(templNode.Name == "file")
					{
						templNode.InnerText = PSproperties.file;
					}
					if(templNode.Name == "doubleclick")
					{
						if(PSproperties.doubleClick == true)
						{
							templNode.InnerText = "true";
						}
						else
						{
							templNode.InnerText = "false";
						}
					}
					if(templNode.Name == "showtoolbar")
					{
						if(PSproperties.showToolbar == true)
						{
							templNode.InnerText = "true";
						}
						else
						{
							templNode.InnerText = "false";
						}
					}
					if(templNode.Name == "digit_pad")
					{
						if(PSproperties.digitPad == true)
						{
							templNode.InnerText = "true";
						}
						else
						{
							templNode.InnerText = "false";
						}
					}
					if(templNode.Name == "show_hidden")
					{
						if(PSproperties.showHidden == true)
						{
							templNode.InnerText = "true";
						}
						else
						{
							templNode.InnerText = "false";
						}
					}
					if(templNode.Name == "leave_inactive")
					{
						if(PSproperties.leaveIfInactive == true)
						{
							templNode.InnerText = "true";
						}
						else
						{
							templNode.InnerText = "false";
						}
					}
					if(templNode.Name == "minuts")
					{
						templNode.InnerText = PSproperties.minuts.ToString().ToLower();
					}
					if(templNode.Name == "passgen_length")
					{
						templNode.InnerText = PSproperties.passgen_length.ToString().ToLower();
					}
					if(templNode.Name == "passgen_ul")
					{
						if(PSproperties.passgen_ul == true)
						{
							templNode.InnerText = "true";
						}
						else
						{
							templNode.InnerText = "false";
						}
					}
					if(templNode.Name == "passgen_ll")
					{
						if(PSproperties.passgen_ll == true)
						{
							templNode.InnerText = "true";
						}
						else
						{
							templNode.InnerText = "false";
						}
					}
					if(templNode.Name == "passgen_d")
					{
						if(PSproperties.passgen_d == true)
						{
							templNode.InnerText = "true";
						}
						else
						{
							templNode.InnerText = "false";
						}
					}
					if(templNode.Name == "passgen_s")
					{
						if(PSproperties.passgen_s == true)
						{
							templNode.InnerText = "true";
						}
						else
						{
							templNode.InnerText = "false";
						}
					}
					if(templNode.Name == "backup_every_start")
					{
						if(PSproperties.backupEveryStart == true)
						{
							templNode.InnerText = "true";
						}
						else
						{
							templNode.InnerText = "false";
						}
					}
					if(templNode.Name == "backup_path")
					{
						templNode.InnerText = PSproperties.backupPath;
					}
					if(templNode.Name == "backup_file")
					{
						templNode.InnerText = PSproperties.backupFile;
					}
				}
			}
			fileName = curFolder + "\\PasswordStorage.ini";
			propertyDoc.Save(fileName);
		}

		// USED ALL
		private void LoadTree()
		{
			resetTimer();
			XmlNode storageNode = storageDoc.DocumentElement;
			// A store that failed to load and was not restored has no root: the program is
			// leaving, as Exit does not stop the caller.
			if(storageNode == null)
			{
				return;
			}

			// Root node with icon 4. The handlers treat this icon as the storage itself and never
			// delete or copy it.
			TreeNode tnPSWD = new TreeNode();
			tnPSWD.Text = "Nyx Password Storage";
			tnPSWD.ImageIndex = 4;
			tnPSWD.SelectedImageIndex = 4;

			// In double-click mode the plus/minus glyphs are hidden. menuOptions_Click compares
			// this property with doubleClick to detect a change.
			StorageTree.ShowPlusMinus = !PSproperties.doubleClick;
			// Rebuilt from scratch, so expansion state and selection are lost.
			StorageTree.Nodes.Clear();
			StorageTree.ImageList = IconList;
			StorageTree.Nodes.Add(tnPSWD);
			// Fills the tree from the document element down, then orders every level.
			LoadNode(ref tnPSWD, ref storageNode);
			Sort(ref tnPSWD);
			tnPSWD.Expand();
		}

		// USED ALL
		private void LoadNode(ref TreeNode tn, ref XmlNode xn)
		{
			// Adds a tree node for each "node" child of xn, recursing into folders. Other
			// elements, such as keyword or item fields, are passed over.
			XmlNodeList fNodeList = xn.ChildNodes;
			if(fNodeList != null)
			{
				foreach(XmlNode curNode in fNodeList)
				{
					if(curNode.Name == "node")
					{
						// A syncinfo of "d" marks a node deleted while synchronisation was on. It
						// stays in the file but is not shown.
						if( ( (curNode.Attributes["syncinfo"] == null) || (curNode.Attributes["syncinfo"].InnerText != "d") ) )
						{
							TreeNode cNode = new TreeNode();
							// Folders get icon 5 when closed and 6 when selected.
							if(curNode.Attributes["type"].InnerText == "folder")
							{
								cNode.ImageIndex = 5;
								cNode.SelectedImageIndex = 6;
								cNode.Text = curNode.Attributes["name"].InnerText;
							
								XmlNode iNodes = curNode;
								LoadNode(ref cNode, ref iNodes);
							}
							else
							{
								cNode.Text = curNode.Attributes["name"].InnerText;
								// itemtype n maps to image n + 7, so "3" gives 10. An itemtype
								// outside "0" to "36" matches no case and no image is assigned; a
								// missing attribute throws.
								switch(curNode.Attributes["itemtype"].InnerText)
								{
									case "0":
									{
										cNode.ImageIndex = 7;
										cNode.SelectedImageIndex = 7;
										break;
									}
									case "1":
									{
										cNode.ImageIndex = 8;
										cNode.SelectedImageIndex = 8;
										break;
									}
									case "2":
									{
										cNode.ImageIndex = 9;
										cNode.SelectedImageIndex = 9;
										break;
									}
									case "3":
									{
										cNode.ImageIndex = 10;
										cNode.SelectedImageIndex = 10;
										break;
									}
									case "4":
									{
										cNode.ImageIndex = 11;
										cNode.SelectedImageIndex = 11;
										break;
									}
									case "5":
									{
										cNode.ImageIndex = 12;
										cNode.SelectedImageIndex = 12;
										break;
									}
									case "6":
									{
										cNode.ImageIndex = 13;
										cNode.SelectedImageIndex = 13;
										break;
									}
									case "7":
									{
										cNode.ImageIndex = 14;
										cNode.SelectedImageIndex = 14;
										break;
									}
									case "8":
									{
										cNode.ImageIndex = 15;
										cNode.SelectedImageIndex = 15;
										break;
									}
									case "9":
									{
										cNode.ImageIndex = 16;
										cNode.SelectedImageIndex = 16;
										break;
									}
									case "10":
									{
										cNode.ImageIndex = 17;
										cNode.SelectedImageIndex = 17;
										break;
									}
									case "11":
									{
										cNode.ImageIndex = 18;
										cNode.SelectedImageIndex = 18;
										break;
									}
									case "12":
									{
										cNode.ImageIndex = 19;
										cNode.SelectedImageIndex = 19;
										break;
									}
									case "13":
									{
										cNode.ImageIndex = 20;
										cNode.SelectedImageIndex = 20;
										break;
									}
									case "14":
									{
										cNode.ImageIndex = 21;
										cNode.SelectedImageIndex = 21;
										break;
									}
									case "15":
									{
										cNode.ImageIndex = 22;
										cNode.SelectedImageIndex = 22;
										break;
									}
									case "16":
									{
										cNode.ImageIndex = 23;
										cNode.SelectedImageIndex = 23;
										break;
									}
									case "17":
									{
										cNode.ImageIndex = 24;
										cNode.SelectedImageIndex = 24;
										break;
									}
									case "18":
									{
										cNode.ImageIndex = 25;
										cNode.SelectedImageIndex = 25;
										break;
									}
									case "19":
									{
										cNode.ImageIndex = 26;
										cNode.SelectedImageIndex = 26;
										break;
									}
									case "20":
									{
										cNode.ImageIndex = 27;
										cNode.SelectedImageIndex = 27;
										break;
									}
									case "21":
									{
										cNode.ImageIndex = 28;
										cNode.SelectedImageIndex = 28;
										break;
									}
									case "22":
									{
										cNode.ImageIndex = 29;
										cNode.SelectedImageIndex = 29;
										break;
									}
									case "23":
									{
										cNode.ImageIndex = 30;
										cNode.SelectedImageIndex = 30;
										break;
									}
									case "24":
									{
										cNode.ImageIndex = 31;
										cNode.SelectedImageIndex = 31;
										break;
									}
									case "25":
									{
										cNode.ImageIndex = 32;
										cNode.SelectedImageIndex = 32;
										break;
									}
									case "26":
									{
										cNode.ImageIndex = 33;
										cNode.SelectedImageIndex = 33;
										break;
									}
									case "27":
									{
										cNode.ImageIndex = 34;
										cNode.SelectedImageIndex = 34;
										break;
									}
									case "28":
									{
										cNode.ImageIndex = 35;
										cNode.SelectedImageIndex = 35;
										break;
									}
									case "29":
									{
										cNode.ImageIndex = 36;
										cNode.SelectedImageIndex = 36;
										break;
									}
									case "30":
									{
										cNode.ImageIndex = 37;
										cNode.SelectedImageIndex = 37;
										break;
									}
									case "31":
									{
										cNode.ImageIndex = 38;
										cNode.SelectedImageIndex = 38;
										break;
									}
									case "32":
									{
										cNode.ImageIndex = 39;
										cNode.SelectedImageIndex = 39;
										break;
									}
									case "33":
									{
										cNode.ImageIndex = 40;
										cNode.SelectedImageIndex = 40;
										break;
									}
									case "34":
									{
										cNode.ImageIndex = 41;
										cNode.SelectedImageIndex = 41;
										break;
									}
									case "35":
									{
										cNode.ImageIndex = 42;
										cNode.SelectedImageIndex = 42;
										break;
									}
									case "36":
									{
										cNode.ImageIndex = 43;
										cNode.SelectedImageIndex = 43;
										break;
									}
								}
							}
							tn.Nodes.Add(cNode);
						}
					}
				}
			}
		}

		/// <summary>
		/// Orders tn's children with folders first and each group by text, then sorts each child's
		/// children the same way. Both orderings are selection sorts: for each position i, the
		/// smallest remaining text is found and moved to i.
		/// </summary>
		private void Sort(ref TreeNode tn)
		{
			int nodesCount = tn.Nodes.Count;
			if(nodesCount > 1)
			{
				TreeNodeCollection tnc = tn.Nodes;
				int fcnt = 0;
				// Moves each folder to the front. Removing at i and inserting at 0 shifts only the
				// nodes before i, so the next index is still unvisited. For example, [item, F1,
				// F2] becomes [F1, item, F2], then [F2, F1, item], giving fcnt 2.
				for(int i=0; i < nodesCount; i++)
				{
					if(tnc[i].ImageIndex == 5)
					{
						TreeNode fn = tnc[i];
						tnc.RemoveAt(i);
						tnc.Insert(0, fn);
						fcnt++;
					}
				}
			
				// Sorts positions 0 to fcnt-1, which hold the folders.
				for(int i=0; i < fcnt; i++)
				{
					int cur = i;
					string curString = tnc[cur].Text;
					for(int j=i+1; j < fcnt; j++)
					{
						// CompareTo compares in the current culture, so the order follows that
						// culture's rules rather than character codes.
						if(curString.CompareTo(tnc[j].Text) > 0)
						{
							cur = j;
							curString = tnc[j].Text;
						}
					}
					if(cur != i)
					{
						TreeNode fn = tnc[cur];
						tnc.RemoveAt(cur);
						tnc.Insert(i, fn);
					}
				}
				// Sorts the items that follow the folders.
				for(int i=fcnt; i < nodesCount; i++)
				{
					int cur = i;
					string curString = tnc[cur].Text;
					for(int j=i+1; j < nodesCount; j++)
					{
						if(curString.CompareTo(tnc[j].Text) > 0)
						{
							cur = j;
							curString = tnc[j].Text;
						}
					}
					if(cur != i)
					{
						TreeNode fn = tnc[cur];
						tnc.RemoveAt(cur);
						tnc.Insert(i, fn);
					}
				}

				foreach(TreeNode ctn in tnc)
				{
					TreeNode next = ctn;
					Sort(ref next);
				}
			}
			else if(nodesCount == 1)
			{
				// A single child needs no ordering but may have children of its own.
				TreeNodeCollection tnc = tn.Nodes;
				foreach(TreeNode ctn in tnc)
				{
					TreeNode next = ctn;
					Sort(ref next);
				}
			}
		}

		// USED ALL
		private void menuAbout_Click(object sender, System.EventArgs e)
		{
			// Resets the inactivity clock before and after the modal dialog, so time spent reading
			// it does not count.
			resetTimer();
			CybeNex.About helpAbout = new CybeNex.About("QUABEVIK", QUABEVIKNameVersion, ref this.multiLang);
			helpAbout.ShowDialog();
			resetTimer();
		}

		// USED ALL
		private void StorageTree_DCEvent(object sender, DblClckArgs e)
		{
			// Handler for the tree's DCEvent. It opens the selection in mode 1, as the View menu
			// does.
			viewItem(1);
		}

		// USED Options
		private void p_BackupEvent(object sender, BackupArgs e)
		{
			// Raised by the options dialog. A backup writes the in-memory storage document, with
			// fields encrypted as on disk, to the chosen file; otherwise the user asked to
			// restore.
			if(e.backup)
			{
				storageDoc.Save(e.filename);
				MessageBox.Show(multiLang["ms_backup_finished"], "QUABEVIK", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
			}
			else
			{
				if(p != null)
				{
					// Closed but not disposed: disposing a dialog inside its own modal loop
					// stalls that loop, and the restore dialog would not open.
					p.Close();
					// Clearing p tells menuOptions_Click the dialog is gone, so it skips Dispose.
					p = null;
					BackupDialog(false);
					this.Focus();
				}
			}
		}

		// USED ALL
		private void menuOptions_Click(object sender, System.EventArgs e)
		{
			// Runs the options dialog and, after OK, applies only what changed. The old eos and
			// inactivity values are kept for that comparison.
			resetTimer();
			bool oldEOS = PSproperties.encryptOnlySecure;
			bool oldLeave = PSproperties.leaveIfInactive;
			p = new properties("QUABEVIK.iconres", ref multiLang, ref PSproperties);
			p.BackupEvent += new BackupHandler(this.p_BackupEvent);

			if(p.ShowDialog() == DialogResult.OK)
			{
				Application.DoEvents();
				// eos changed: the whole storage is re-encoded with the same password. With
				// changeStructure set, fields not marked secure are encrypted when eos turns off
				// and decrypted when it turns on.
				if(PSproperties.encryptOnlySecure != oldEOS)
				{
					Cursor.Current = Cursors.WaitCursor;
					ChangePassword(PSproperties.password, PSproperties.password, true);
					Cursor.Current=Cursors.Default;
					SaveStorage();
				}
				// LoadTree sets ShowPlusMinus to the opposite of doubleClick, so equal values mean
				// the setting just changed and the tree is rebuilt.
				if(PSproperties.doubleClick == StorageTree.ShowPlusMinus)
				{
					LoadTree();
				}
			
				// InitToolbar keeps Enabled equal to the shown state, so a mismatch means the
				// option changed.
				if(PSproperties.showToolbar != this.toolBar.Enabled)
				{
					this.InitToolbar();
				}
				// Starts or stops the timer, and restarts the inactivity count, when the option
				// changed.
				if(oldLeave != PSproperties.leaveIfInactive)
				{
					leaveTimer.Enabled = PSproperties.leaveIfInactive;
					resetTimer();
				}
				SaveProperties();
			}
			// p is null here if p_BackupEvent already closed the dialog for a restore.
			if(p != null)
			{
				p.Dispose();
			}
			p = null;
			resetTimer();
			this.BringToFront();
			this.Focus();
		}
		private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			resetTimer();

			// Button positions follow the Add order in InitializeComponent and the icons 0 to 3
			// set in InitToolbar: new item, new folder, view, find next.
			switch(this.toolBar.Buttons.IndexOf(e.Button))
			{
				case 0:
				{
					newItem();
					break;
				}
				case 1:
				{
					NewFolder();
					break;
				}
				case 2:
				{
					viewItem(1);
					break;
				}
				case 3:
				{
					FindItem(true);
					break;
				}
			}
		}
		private void menuCNew_Click(object sender, System.EventArgs e)
		{
			newItem();
		}
		private void menuNewItem_Click(object sender, System.EventArgs e)
		{
			newItem();
		}

		// USED MENUCONTEXT + TOOLBAR
		private void newItem()
		{
			// Adds an item under the selected folder or root, or under the parent of a selected
			// item. With nothing selected, nothing happens.
			resetTimer();
			TreeNode fNode = StorageTree.SelectedNode;
			if(fNode != null)
			{
				if(fNode.ImageIndex != 5 && fNode.ImageIndex != 4)
				{
					fNode = fNode.Parent;
				}
				PSItem psi = new PSItem();
				// Mode 0 opens the editor for a new item, which fills psi through the reference.
				edit editForm = new edit(0, ref multiLang, ref psi, ref PSproperties);
				if(DialogResult.OK == editForm.ShowDialog())
				{
					TreeNode fNewSect = new TreeNode("");
			
					fNewSect.Text = psi.Name;
					// Same itemtype-to-image mapping as LoadNode: type n gets image n + 7.
					switch(psi.ItemType)
					{
						case 0:
						{
							fNewSect.ImageIndex = 7;
							fNewSect.SelectedImageIndex = 7;
							break;
						}
						case 1:
						{
							fNewSect.ImageIndex = 8;
							fNewSect.SelectedImageIndex = 8;
							break;
						}
						case 2:
						{
							fNewSect.ImageIndex = 9;
							fNewSect.SelectedImageIndex = 9;
							break;
						}
						case 3:
						{
							fNewSect.ImageIndex = 10;
							fNewSect.SelectedImageIndex = 10;
							break;
						}
						case 4:
						{
							fNewSect.ImageIndex = 11;
							fNewSect.SelectedImageIndex = 11;
							break;
						}
						case 5:
						{
							fNewSect.ImageIndex = 12;
							fNewSect.SelectedImageIndex = 12;
							break;
						}
						case 6:
						{
							fNewSect.ImageIndex = 13;
							fNewSect.SelectedImageIndex = 13;
							break;
						}
						case 7:
						{
							fNewSect.ImageIndex = 14;
							fNewSect.SelectedImageIndex = 14;
							break;
						}
						case 8:
						{
							fNewSect.ImageIndex = 15;
							fNewSect.SelectedImageIndex = 15;
							break;
						}
						case 9:
						{
							fNewSect.ImageIndex = 16;
							fNewSect.SelectedImageIndex = 16;
							break;
						}
						case 10:
						{
							fNewSect.ImageIndex = 17;
							fNewSect.SelectedImageIndex = 17;
							break;
						}
						case 11:
						{
							fNewSect.ImageIndex = 18;
							fNewSect.SelectedImageIndex = 18;
							break;
						}
						case 12:
						{
							fNewSect.ImageIndex = 19;
							fNewSect.SelectedImageIndex = 19;
							break;
						}
						case 13:
						{
							fNewSect.ImageIndex = 20;
							fNewSect.SelectedImageIndex = 20;
							break;
						}
						case 14:
						{
							fNewSect.ImageIndex = 21;
							fNewSect.SelectedImageIndex = 21;
							break;
						}
						case 15:
						{
							fNewSect.ImageIndex = 22;
							fNewSect.SelectedImageIndex = 22;
							break;
						}
						case 16:
						{
							fNewSect.ImageIndex = 23;
							fNewSect.SelectedImageIndex = 23;
							break;
						}
						case 17:
						{
							fNewSect.ImageIndex = 24;
							fNewSect.SelectedImageIndex = 24;
							break;
						}
						case 18:
						{
							fNewSect.ImageIndex = 25;
							fNewSect.SelectedImageIndex = 25;
							break;
						}
						case 19:
						{
							fNewSect.ImageIndex = 26;
							fNewSect.SelectedImageIndex = 26;
							break;
						}
						case 20:
						{
							fNewSect.ImageIndex = 27;
							fNewSect.SelectedImageIndex = 27;
							break;
						}
						case 21:
						{
							fNewSect.ImageIndex = 28;
							fNewSect.SelectedImageIndex = 28;
							break;
						}
						case 22:
						{
							fNewSect.ImageIndex = 29;
							fNewSect.SelectedImageIndex = 29;
							break;
						}
						case 23:
						{
							fNewSect.ImageIndex = 30;
							fNewSect.SelectedImageIndex = 30;
							break;
						}
						case 24:
						{
							fNewSect.ImageIndex = 31;
							fNewSect.SelectedImageIndex = 31;
							break;
						}
						case 25:
						{
							fNewSect.ImageIndex = 32;
							fNewSect.SelectedImageIndex = 32;
							break;
						}
						case 26:
						{
							fNewSect.ImageIndex = 33;
							fNewSect.SelectedImageIndex = 33;
							break;
						}
						case 27:
						{
							fNewSect.ImageIndex = 34;
							fNewSect.SelectedImageIndex = 34;
							break;
						}
						case 28:
						{
							fNewSect.ImageIndex = 35;
							fNewSect.SelectedImageIndex = 35;
							break;
						}
						case 29:
						{
							fNewSect.ImageIndex = 36;
							fNewSect.SelectedImageIndex = 36;
							break;
						}
						case 30:
						{
							fNewSect.ImageIndex = 37;
							fNewSect.SelectedImageIndex = 37;
							break;
						}
						case 31:
						{
							fNewSect.ImageIndex = 38;
							fNewSect.SelectedImageIndex = 38;
							break;
						}
						case 32:
						{
							fNewSect.ImageIndex = 39;
							fNewSect.SelectedImageIndex = 39;
							break;
						}
						case 33:
						{
							fNewSect.ImageIndex = 40;
							fNewSect.SelectedImageIndex = 40;
							break;
						}
						case 34:
						{
							fNewSect.ImageIndex = 41;
							fNewSect.SelectedImageIndex = 41;
							break;
						}
						case 35:
						{
							fNewSect.ImageIndex = 42;
							fNewSect.SelectedImageIndex = 42;
							break;
						}
						case 36:
						{
							fNewSect.ImageIndex = 43;
							fNewSect.SelectedImageIndex = 43;
							break;
						}
					}
					// The tree node must be attached before SaveNewItem runs, because it finds the
					// target XML folder from the node's ancestors.
					fNode.Nodes.Add(fNewSect);
					SaveNewItem(ref fNewSect, ref psi);
					// Re-sorts only this folder, placing the new item among the others.
					Sort(ref fNode);
					fNode.Expand();
				}
			}
			resetTimer();
		}

		// USED SaveNewItem, Save
		public static string getCurDateTime()
		{
			// Joins year, month, day, hour and minute without padding, so the length varies: month
			// 1 adds one digit and month 11 adds two.
			DateTime now = System.DateTime.Now;
			return "" + now.Year + now.Month + now.Day + now.Hour + now.Minute;
		}

		private static string EscapeXml(string text)
		{
			if(text == null)
			{
				return "";
			}
			// Null becomes empty text. The ampersand is replaced first, so the entities added by
			// the later replacements are not escaped a second time.
			return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("'", "&apos;").Replace("\"", "&quot;");
		}

		// USED newItem
		private void SaveNewItem(ref TreeNode tn, ref PSItem psi)
		{
			// Appends psi as a new node element under the XML folder that matches tn's parent,
			// then saves the storage. Fields to encrypt are replaced with their encrypted text
			// inside psi itself, so the caller's psi holds those values encrypted afterwards.
			resetTimer();
			int depth = 0;
			string[] path;
			TreeNode pnode;
			// Holds tn and each ancestor's text, leaf first.
			path = new string[tn.Level + 1];
			for(pnode = tn; pnode != null; pnode = pnode.Parent)
			{
				path[depth] = pnode.Text;
				depth++;
			}
			XmlNode forder;
			forder = storageDoc.DocumentElement;
			XmlNodeList forderList;

			// Walks down from the document element, skipping the root's own text (the last entry)
			// and tn's text (path[0]). For tn at level 2 under folder Web: path = [tn, Web, root]
			// and depth is 3; one step matches Web, and the loop stops at depth 2.
			while(depth > 2)
			{
				--depth;
				forderList = forder.ChildNodes;
				if(forderList != null)
				{
					foreach(XmlNode xnPath in forderList)
					{
						// Only folders match. The loop does not break, so with two folders of one
						// name the later one is used.
						if((xnPath.Name == "node") && (xnPath.Attributes["type"].InnerText == "folder") && 
							(xnPath.Attributes["name"].InnerText == path[depth-1]))
						{
							forder = xnPath;
						}
					}
				}
			}

			if(forder != null && psi != null)
			{
				string item;
				string decodedText, encryptedText;
				int i;
				string secure;
				XmlDocumentFragment fragment;
				BlowfishLibrary.BlowFish bf = new BlowfishLibrary.BlowFish();
				fragment = storageDoc.CreateDocumentFragment();
				// ItemType -1 marks a folder; NewFolder sets it.
				if(psi.ItemType != -1)
				{
					// syncinfo records when the node was written, using getCurDateTime.
					item = "<node type='item' name='" + EscapeXml(psi.Name) + "' itemtype='" + psi.ItemType + "' syncinfo='" + getCurDateTime() + "'>";
					for(i=0; i < psi.CurCount; i++)
					{
						string lbl;
						secure = psi[i, "Secure"];
						secure = secure.ToLower();
						// A field is encrypted when it is marked secure or when eos is off, the
						// same test viewItem uses to decrypt it.
						if(secure == "true" || (!PSproperties.encryptOnlySecure))
						{
							bf.SetPassword(PSproperties.password);
							encryptedText = "";
							decodedText = psi[i, "Text"];
							if(bf.EncryptStr(ref decodedText, ref encryptedText) == 1)
							{
								psi[i, "Text"] = encryptedText;
							}
						}
						// The label is matched against the current language's strings to pick the
						// element name. A label that matches none is not written.
						lbl = psi[i, "Label"];
						if(lbl == multiLang["email"])
						{
							item = item + "<email secure='" + secure + "'>" + EscapeXml(psi[i, "Text"]) + "</email>";
						}
						if(lbl == multiLang["url"])
						{
							item = item + "<web secure='" + secure + "'>" + EscapeXml(psi[i, "Text"]) + "</web>";
						}
						if(lbl == multiLang["username"])
						{
							item = item + "<uname secure='" + secure + "'>" + EscapeXml(psi[i, "Text"]) + "</uname>";
						}
						if(lbl == multiLang["password"])
						{
							item = item + "<pass secure='" + secure + "'>" + EscapeXml(psi[i, "Text"]) + "</pass>";
						}
						if(lbl == multiLang["account_num"])
						{
							item = item + "<accnt secure='" + secure + "'>" + EscapeXml(psi[i, "Text"]) + "</accnt>";
						}
						if(lbl == multiLang["card_num"])
						{
							item = item + "<card secure='" + secure + "'>" + EscapeXml(psi[i, "Text"]) + "</card>";
						}
						if(lbl == multiLang["pin_num"])
						{
							item = item + "<pin secure='" + secure + "'>" + EscapeXml(psi[i, "Text"]) + "</pin>";
						}
						if(lbl == multiLang["question"])
						{
							item = item + "<question secure='" + secure + "'>" + EscapeXml(psi[i, "Text"]) + "</question>";
						}
						if(lbl == multiLang["answer"])
						{
							item = item + "<answer secure='" + secure + "'>" + EscapeXml(psi[i, "Text"]) + "</answer>";
						}
						if(lbl == multiLang["ip_addr"])
						{
							item = item + "<ip secure='" + secure + "'>" + EscapeXml(psi[i, "Text"]) + "</ip>";
						}
						if(lbl == multiLang["serial_num"])
						{
							item = item + "<serial secure='" + secure + "'>" + EscapeXml(psi[i, "Text"]) + "</serial>";
						}
						if(lbl == multiLang["phone_num"])
						{
							item = item + "<phone secure='" + secure + "'>" + EscapeXml(psi[i, "Text"]) + "</phone>";
						}
					}
					// The memo is always written, and it is encrypted under the same rule as the
					// fields.
					if(psi.SecureMemo == true)
					{
						secure = "true";
					}
					else
					{
						secure = "false";
					}
					if(secure == "true" || (!PSproperties.encryptOnlySecure))
					{
						bf.SetPassword(PSproperties.password);
						encryptedText = "";
						decodedText = psi.Memo;
						if(bf.EncryptStr(ref decodedText, ref encryptedText) == 1)
						{
							psi.Memo = encryptedText;
						}
					}
					item = item + "<memo secure='" + secure + "'>" + EscapeXml(psi.Memo) + "</memo>";
					item = item + "</node>";
				}
				else
				{
					// Folders are written with no content and no children.
					item = "<node type='folder' name='" + EscapeXml(psi.Name) + "' syncinfo ='" + getCurDateTime() + "' ></node>";
				}
				// InnerXml parses item as XML. Names and texts went through EscapeXml, so quotes
				// and angle brackets stay text.
				fragment.InnerXml = item;
				forder.AppendChild(fragment);
			}
			// Each add, edit or new folder rewrites the whole storage file.
			SaveStorage();
		}

		// USED ALL
		private void menuGen_Click(object sender, System.EventArgs e)
		{
			// Shows the password generator with the shared settings object.
			CybeNex.PassGen pg = new CybeNex.PassGen(ref multiLang, ref PSproperties);
			pg.ShowDialog();
		}

		// USED ALL
		private void menuItemView_Click(object sender, System.EventArgs e)
		{
			viewItem(1);
		}

		/// <summary>
		/// Opens the selected entry. The root and folders are only expanded. An item is read from
		/// XML into a PSItem, decrypted, and shown by the edit dialog in mode md (1 from View and
		/// double-click, 2 from Edit). On OK the old XML node is removed and the item is written
		/// anew through SaveNewItem.
		/// </summary>
		private void viewItem(int md)
		{
			resetTimer();
			TreeNode fNode = StorageTree.SelectedNode;
			if(fNode != null)
			{
				if(fNode.ImageIndex == 5 || fNode.ImageIndex == 4)
				{
					fNode.Expand();
				}
				else
				{
					int depth = 0;
					string[] path;
					TreeNode pnode;
					path = new string[fNode.Level + 1];
					for(pnode = fNode; pnode != null; pnode = pnode.Parent)
					{
						path[depth] = pnode.Text;
						depth++;
					}
					XmlNode forder;
					forder = storageDoc.DocumentElement;
					XmlNodeList forderList;
					// Unlike in SaveNewItem, this walk goes down to depth 1, so it ends on the
					// item itself. Any node name matches, and the first match is taken.
					while(depth > 1)
					{
						--depth;
						forderList = forder.ChildNodes;
						if(forderList != null)
						{
							foreach(XmlNode xnPath in forderList)
							{
								if((xnPath.Name == "node") && (xnPath.Attributes["name"].InnerText == path[depth-1]))
								{
									forder = xnPath;
									break;
								}
							}
						}
					}

					PSItem psi = new PSItem();
					forderList = forder.ChildNodes;
					int i = 0;
					psi.Name = forder.Attributes["name"].InnerText;
					// Folders were handled above, so the node is expected to carry an itemtype;
					// int.Parse throws if it does not.
					psi.ItemType = int.Parse(forder.Attributes["itemtype"].InnerText);

					BlowfishLibrary.BlowFish bf = new BlowfishLibrary.BlowFish();
					// Each known field fills the next slot i with its localised label, secure flag
					// and text. A field for which DecryptStr does not return 1 is shown as empty.
					foreach(XmlNode templNode in forderList)
					{
						switch(templNode.Name)
						{
							case "email":
							{
								psi[i, "Label"] = multiLang["email"];
								psi[i, "Secure"] = templNode.Attributes["secure"].InnerText;
								string encodedText, decodedText;
								if(psi[i, "Secure"] == "true" || (!PSproperties.encryptOnlySecure))
								{
									bf.SetPassword(PSproperties.password);
									encodedText = templNode.InnerText;
									decodedText = "";
									if(bf.DecryptStr(ref encodedText, ref decodedText) == 1)
									{
										psi[i, "Text"] = decodedText;
									}
									else
									{
										psi[i, "Text"] = "";
									}
								}			
								else
								{
									psi[i, "Text"] = templNode.InnerText;
								}
								i++;
								break;
							}
							case "web":
							{
								psi[i, "Label"] = multiLang["url"];
								psi[i, "Secure"] = templNode.Attributes["secure"].InnerText;
								string encodedText, decodedText;
								if(psi[i, "Secure"] == "true" || (!PSproperties.encryptOnlySecure))
								{
									bf.SetPassword(PSproperties.password);
									encodedText = templNode.InnerText;
									decodedText = "";
									if(bf.DecryptStr(ref encodedText, ref decodedText) == 1)
									{
										psi[i, "Text"] = decodedText;
									}
									else
									{
										psi[i, "Text"] = "";
									}
								}
								else
								{
									psi[i, "Text"] = templNode.InnerText;
								}
								i++;
								break;
							}
							case "uname":
							{
								psi[i, "Label"] = multiLang["username"];
								psi[i, "Secure"] = templNode.Attributes["secure"].InnerText;
								string encodedText, decodedText;
								if(psi[i, "Secure"] == "true" || (!PSproperties.encryptOnlySecure))
								{
									bf.SetPassword(PSproperties.password);
									encodedText = templNode.InnerText;
									decodedText = "";
									if(bf.DecryptStr(ref encodedText, ref decodedText) == 1)
									{
										psi[i, "Text"] = decodedText;
									}
									else
									{
										psi[i, "Text"] = "";
									}
								}			
								else
								{
									psi[i, "Text"] = templNode.InnerText;
								}
								i++;
								break;
							}
							case "pass":
							{
								psi[i, "Label"] = multiLang["password"];
								psi[i, "Secure"] = templNode.Attributes["secure"].InnerText;
								string encodedText, decodedText;
								if(psi[i, "Secure"] == "true" || (!PSproperties.encryptOnlySecure))
								{
									bf.SetPassword(PSproperties.password);
									encodedText = templNode.InnerText;
									decodedText = "";
									if(bf.DecryptStr(ref encodedText, ref decodedText) == 1)
									{
										psi[i, "Text"] = decodedText;
									}
									else
									{
										psi[i, "Text"] = "";
									}
								}			
								else
								{
									psi[i, "Text"] = templNode.InnerText;
								}
								i++;
								break;
							}
							case "accnt":
							{
								psi[i, "Label"] = multiLang["account_num"];
								psi[i, "Secure"] = templNode.Attributes["secure"].InnerText;
								string encodedText, decodedText;
								if(psi[i, "Secure"] == "true" || (!PSproperties.encryptOnlySecure))
								{
									bf.SetPassword(PSproperties.password);
									encodedText = templNode.InnerText;
									decodedText = "";
									if(bf.DecryptStr(ref encodedText, ref decodedText) == 1)
									{
										psi[i, "Text"] = decodedText;
									}
									else
									{
										psi[i, "Text"] = "";
									}
								}			
								else
								{
									psi[i, "Text"] = templNode.InnerText;
								}
								i++;
								break;
							}
							case "card":
							{
								psi[i, "Label"] = multiLang["card_num"];
								psi[i, "Secure"] = templNode.Attributes["secure"].InnerText;
								string encodedText, decodedText;
								if(psi[i, "Secure"] == "true" || (!PSproperties.encryptOnlySecure))
								{
									bf.SetPassword(PSproperties.password);
									encodedText = templNode.InnerText;
									decodedText = "";
									if(bf.DecryptStr(ref encodedText, ref decodedText) == 1)
									{
										psi[i, "Text"] = decodedText;
									}
									else
									{
										psi[i, "Text"] = "";
									}
								}			
								else
								{
									psi[i, "Text"] = templNode.InnerText;
								}
								i++;
								break;
							}
							case "pin":
							{
								psi[i, "Label"] = multiLang["pin_num"];
								psi[i, "Secure"] = templNode.Attributes["secure"].InnerText;
								string encodedText, decodedText;
								if(psi[i, "Secure"] == "true" || (!PSproperties.encryptOnlySecure))
								{
									bf.SetPassword(PSproperties.password);
									encodedText = templNode.InnerText;
									decodedText = "";
									if(bf.DecryptStr(ref encodedText, ref decodedText) == 1)
									{
										psi[i, "Text"] = decodedText;
									}
									else
									{
										psi[i, "Text"] = "";
									}
								}			
								else
								{
									psi[i, "Text"] = templNode.InnerText;
								}
								i++;
								break;
							}
							case "question":
							{
								psi[i, "Label"] = multiLang["question"];
								psi[i, "Secure"] = templNode.Attributes["secure"].InnerText;
								string encodedText, decodedText;
								if(psi[i, "Secure"] == "true" || (!PSproperties.encryptOnlySecure))
								{
									bf.SetPassword(PSproperties.password);
									encodedText = templNode.InnerText;
									decodedText = "";
									if(bf.DecryptStr(ref encodedText, ref decodedText) == 1)
									{
										psi[i, "Text"] = decodedText;
									}
									else
									{
										psi[i, "Text"] = "";
									}
								}			
								else
								{
									psi[i, "Text"] = templNode.InnerText;
								}
								i++;
								break;
							}
							case "answer":
							{
								psi[i, "Label"] = multiLang["answer"];
								psi[i, "Secure"] = templNode.Attributes["secure"].InnerText;
								string encodedText, decodedText;
								if(psi[i, "Secure"] == "true" || (!PSproperties.encryptOnlySecure))
								{
									bf.SetPassword(PSproperties.password);
									encodedText = templNode.InnerText;
									decodedText = "";
									if(bf.DecryptStr(ref encodedText, ref decodedText) == 1)
									{
										psi[i, "Text"] = decodedText;
									}
									else
									{
										psi[i, "Text"] = "";
									}
								}			
								else
								{
									psi[i, "Text"] = templNode.InnerText;
								}
								i++;
								break;
							}
							case "ip":
							{
								psi[i, "Label"] = multiLang["ip_addr"];
								psi[i, "Secure"] = templNode.Attributes["secure"].InnerText;
								string encodedText, decodedText;
								if(psi[i, "Secure"] == "true" || (!PSproperties.encryptOnlySecure))
								{
									bf.SetPassword(PSproperties.password);
									encodedText = templNode.InnerText;
									decodedText = "";
									if(bf.DecryptStr(ref encodedText, ref decodedText) == 1)
									{
										psi[i, "Text"] = decodedText;
									}
									else
									{
										psi[i, "Text"] = "";
									}
								}			
								else
								{
									psi[i, "Text"] = templNode.InnerText;
								}
								i++;
								break;
							}
							case "serial":
							{
								psi[i, "Label"] = multiLang["serial_num"];
								psi[i, "Secure"] = templNode.Attributes["secure"].InnerText;
								string encodedText, decodedText;
								if(psi[i, "Secure"] == "true" || (!PSproperties.encryptOnlySecure))
								{
									bf.SetPassword(PSproperties.password);
									encodedText = templNode.InnerText;
									decodedText = "";
									if(bf.DecryptStr(ref encodedText, ref decodedText) == 1)
									{
										psi[i, "Text"] = decodedText;
									}
									else
									{
										psi[i, "Text"] = "";
									}
								}
								else
								{
									psi[i, "Text"] = templNode.InnerText;
								}
								i++;
								break;
							}
							case "phone":
							{
								psi[i, "Label"] = multiLang["phone_num"];
								psi[i, "Secure"] = templNode.Attributes["secure"].InnerText;
								string encodedText, decodedText;
								if(psi[i, "Secure"] == "true" || (!PSproperties.encryptOnlySecure))
								{
									bf.SetPassword(PSproperties.password);
									encodedText = templNode.InnerText;
									decodedText = "";
									if(bf.DecryptStr(ref encodedText, ref decodedText) == 1)
									{
										psi[i, "Text"] = decodedText;
									}
									else
									{
										psi[i, "Text"] = "";
									}
								}
								else
								{
									psi[i, "Text"] = templNode.InnerText;
								}
								i++;
								break;
							}
							case "memo":
							{
								// SecureMemo is set to true whenever the memo was decrypted,
								// including when it was encrypted only because eos is off, so
								// saving keeps it encrypted.
								if(templNode.Attributes["secure"].InnerText == "true" || (!PSproperties.encryptOnlySecure))
								{
									psi.SecureMemo = true;
									string encodedText, decodedText;
									bf.SetPassword(PSproperties.password);
									encodedText = templNode.InnerText;
									decodedText = "";
									if(bf.DecryptStr(ref encodedText, ref decodedText) == 1)
									{
										psi.Memo = decodedText;
									}
									else
									{
										psi.Memo = "";
									}
								}
								else
								{
									psi.SecureMemo = false;
									psi.Memo = templNode.InnerText;
								}
								break;
							}
						}
					}
					// Number of fields read; the editor shows slots 0 to i-1.
					psi.CurCount = i;
					edit editForm = new edit(md, ref multiLang, ref psi, ref PSproperties);
					if(DialogResult.OK == editForm.ShowDialog())
					{
						// The old node is removed first. SaveNewItem then appends a fresh node,
						// with a new syncinfo, at the end of the same folder.
						XmlNode fparent = forder.ParentNode;
						fparent.RemoveChild(forder);
						// The existing tree node is reused, so its place and selection are kept
						// while its text and icon change.
						TreeNode fNewSect = fNode;

						fNewSect.Text = psi.Name;
						switch(psi.ItemType)
						{
							case 0:
							{
								fNewSect.ImageIndex = 7;
								fNewSect.SelectedImageIndex = 7;
								break;
							}
							case 1:
							{
								fNewSect.ImageIndex = 8;
								fNewSect.SelectedImageIndex = 8;
								break;
							}
							case 2:
							{
								fNewSect.ImageIndex = 9;
								fNewSect.SelectedImageIndex = 9;
								break;
							}
							case 3:
							{
								fNewSect.ImageIndex = 10;
								fNewSect.SelectedImageIndex = 10;
								break;
							}
							case 4:
							{
								fNewSect.ImageIndex = 11;
								fNewSect.SelectedImageIndex = 11;
								break;
							}
							case 5:
							{
								fNewSect.ImageIndex = 12;
								fNewSect.SelectedImageIndex = 12;
								break;
							}
							case 6:
							{
								fNewSect.ImageIndex = 13;
								fNewSect.SelectedImageIndex = 13;
								break;
							}
							case 7:
							{
								fNewSect.ImageIndex = 14;
								fNewSect.SelectedImageIndex = 14;
								break;
							}
							case 8:
							{
								fNewSect.ImageIndex = 15;
								fNewSect.SelectedImageIndex = 15;
								break;
							}
							case 9:
							{
								fNewSect.ImageIndex = 16;
								fNewSect.SelectedImageIndex = 16;
								break;
							}
							case 10:
							{
								fNewSect.ImageIndex = 17;
								fNewSect.SelectedImageIndex = 17;
								break;
							}
							case 11:
							{
								fNewSect.ImageIndex = 18;
								fNewSect.SelectedImageIndex = 18;
								break;
							}
							case 12:
							{
								fNewSect.ImageIndex = 19;
								fNewSect.SelectedImageIndex = 19;
								break;
							}
							case 13:
							{
								fNewSect.ImageIndex = 20;
								fNewSect.SelectedImageIndex = 20;
								break;
							}
							case 14:
							{
								fNewSect.ImageIndex = 21;
								fNewSect.SelectedImageIndex = 21;
								break;
							}
							case 15:
							{
								fNewSect.ImageIndex = 22;
								fNewSect.SelectedImageIndex = 22;
								break;
							}
							case 16:
							{
								fNewSect.ImageIndex = 23;
								fNewSect.SelectedImageIndex = 23;
								break;
							}
							case 17:
							{
								fNewSect.ImageIndex = 24;
								fNewSect.SelectedImageIndex = 24;
								break;
							}
							case 18:
							{
								fNewSect.ImageIndex = 25;
								fNewSect.SelectedImageIndex = 25;
								break;
							}
							case 19:
							{
								fNewSect.ImageIndex = 26;
								fNewSect.SelectedImageIndex = 26;
								break;
							}
							case 20:
							{
								fNewSect.ImageIndex = 27;
								fNewSect.SelectedImageIndex = 27;
								break;
							}
							case 21:
							{
								fNewSect.ImageIndex = 28;
								fNewSect.SelectedImageIndex = 28;
								break;
							}
							case 22:
							{
								fNewSect.ImageIndex = 29;
								fNewSect.SelectedImageIndex = 29;
								break;
							}
							case 23:
							{
								fNewSect.ImageIndex = 30;
								fNewSect.SelectedImageIndex = 30;
								break;
							}
							case 24:
							{
								fNewSect.ImageIndex = 31;
								fNewSect.SelectedImageIndex = 31;
								break;
							}
							case 25:
							{
								fNewSect.ImageIndex = 32;
								fNewSect.SelectedImageIndex = 32;
								break;
							}
							case 26:
							{
								fNewSect.ImageIndex = 33;
								fNewSect.SelectedImageIndex = 33;
								break;
							}
							case 27:
							{
								fNewSect.ImageIndex = 34;
								fNewSect.SelectedImageIndex = 34;
								break;
							}
							case 28:
							{
								fNewSect.ImageIndex = 35;
								fNewSect.SelectedImageIndex = 35;
								break;
							}
							case 29:
							{
								fNewSect.ImageIndex = 36;
								fNewSect.SelectedImageIndex = 36;
								break;
							}
							case 30:
							{
								fNewSect.ImageIndex = 37;
								fNewSect.SelectedImageIndex = 37;
								break;
							}
							case 31:
							{
								fNewSect.ImageIndex = 38;
								fNewSect.SelectedImageIndex = 38;
								break;
							}
							case 32:
							{
								fNewSect.ImageIndex = 39;
								fNewSect.SelectedImageIndex = 39;
								break;
							}
							case 33:
							{
								fNewSect.ImageIndex = 40;
								fNewSect.SelectedImageIndex = 40;
								break;
							}
							case 34:
							{
								fNewSect.ImageIndex = 41;
								fNewSect.SelectedImageIndex = 41;
								break;
							}
							case 35:
							{
								fNewSect.ImageIndex = 42;
								fNewSect.SelectedImageIndex = 42;
								break;
							}
							case 36:
							{
								fNewSect.ImageIndex = 43;
								fNewSect.SelectedImageIndex = 43;
								break;
							}
						}
						SaveNewItem(ref fNewSect, ref psi);
						// The item's folder, so a renamed item takes its place.
						TreeNode parentNode = fNode.Parent;
						Sort(ref parentNode);
					}
				}
			}
		}
		private void menuCView_Click(object sender, System.EventArgs e)
		{
			viewItem(1);
		}

		/// <summary>
		/// Deletes the selected item or empty folder after confirmation. Without synchronisation
		/// the XML node is removed. With it, the node is kept and marked with syncinfo "d", which
		/// LoadNode hides. The tree node is removed after the file is saved.
		/// </summary>
		private void DeleteNode()
		{
			resetTimer();
			TreeNode fNode = StorageTree.SelectedNode;
			if(fNode != null)
			{
				// The root and folders that have children are refused.
				if(((fNode.Nodes.Count > 0) && (fNode.ImageIndex == 5)) || (fNode.ImageIndex == 4))
				{
					MessageBox.Show(multiLang["nd_nonempty"], "Nyx Password Storage", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
					return;
				}
				else
				{
					int depth = 0;
					string[] path;
					TreeNode pnode;
					path = new string[fNode.Level + 1];
					for(pnode = fNode; pnode != null; pnode = pnode.Parent)
					{
						path[depth] = pnode.Text;
						depth++;
					}
					XmlNode forder;
					forder = storageDoc.DocumentElement;
				
					// Walks to the selected node itself. Any node name matches, and the last match
					// at each level is used.
					while(depth > 1)
					{
						--depth;
						XmlNodeList forderList = forder.ChildNodes;
						if(forderList != null)
						{
							foreach(XmlNode xnPath in forderList)
							{
								if((xnPath.Name == "node") && (xnPath.Attributes["name"].InnerText == path[depth-1]))
								{
									forder = xnPath;
								}
							}
						}
					}

					if(DialogResult.Yes == MessageBox.Show(multiLang["nd_last_chance"], "Nyx Password Storage", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1))
					{
						// With synchronisation on, the node is marked instead of removed, and any
						// existing syncinfo timestamp is overwritten.
						if(PSproperties.syncEnabled == false)
						{
							XmlNode fparent = forder.ParentNode;
							fparent.RemoveChild(forder);
						}
						else
						{
							if(forder.Attributes["syncinfo"] == null)
							{
								XmlAttribute attrSync = storageDoc.CreateAttribute("syncinfo");
								forder.Attributes.Append(attrSync);
							}
							forder.Attributes["syncinfo"].InnerText = "d";
						}
						SaveStorage();
						fNode.Remove();
						// A cut item that is deleted is no longer there to paste.
						if(fNode == bufferTreeNode && bufferMode == 'M')
						{
							bufferMode = 'E';
						}
					}
				}
			}
		}

		/// <summary>
		/// Creates a folder under the selected folder or root, or beside a selected item. With no
		/// selection, the user is asked to select a folder.
		/// </summary>
		private void NewFolder()
		{
			resetTimer();
			TreeNode fNode = StorageTree.SelectedNode;
			if(fNode != null)
			{
				if(fNode.ImageIndex != 5 && fNode.ImageIndex != 4)
				{
					fNode = fNode.Parent;
				}
				cFolder ncf = new cFolder(ref multiLang, "");
				if(DialogResult.Cancel != ncf.ShowDialog())
				{
					PSItem psi = new PSItem();
					TreeNode fNewSect = new TreeNode("");
					fNewSect.Text = ncf.FolderName;
					fNewSect.ImageIndex = 5;
					fNewSect.SelectedImageIndex = 6;
					fNode.Nodes.Add(fNewSect);
					// ItemType -1 makes SaveNewItem write an empty folder element.
					psi.ItemType = -1;
					psi.Name = ncf.FolderName;
					SaveNewItem(ref fNewSect, ref psi);
					Sort(ref fNode);
					fNode.Expand();
				}
				// The dialog is disposed whether or not it was confirmed.
				ncf.Dispose();
				ncf = null;
			}
			else
			{
				MessageBox.Show(multiLang["select_folder"], "Nyx Password Storage", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
			}
		}

		private void menuCDelete_Click(object sender, System.EventArgs e)
		{
			DeleteNode();
		}

		private void menuItemDelete_Click(object sender, System.EventArgs e)
		{
			DeleteNode();
		}

		private void menuItemEdit_Click(object sender, System.EventArgs e)
		{
			viewItem(2);
		}

		private void menuCEdit_Click(object sender, System.EventArgs e)
		{
			viewItem(2);
		}

		private void menuItemNewFolder_Click(object sender, System.EventArgs e)
		{
			NewFolder();
		}

		private void menuCNewFolder_Click(object sender, System.EventArgs e)
		{
			NewFolder();
		}

		/// <summary>
		/// Asks for a new password in mode 1 and re-encrypts the storage from the old password to
		/// it. PSproperties.password is updated last: ChangePassword gets both passwords as
		/// arguments, and later encryptions read the new one from PSproperties.
		/// </summary>
		private void menuPass_Click(object sender, System.EventArgs e)
		{
			enpass ep = new enpass("QUABEVIK.iconres", 1, ref multiLang, ref PSproperties);
			string oldPassword = PSproperties.password;
			if(ep.ShowDialog() != DialogResult.Cancel)
			{
				Cursor.Current = Cursors.WaitCursor;
				ChangePassword(oldPassword, ep.EnteredPassword, false);
				Cursor.Current = Cursors.Default;
				SaveStorage();
				PSproperties.password = ep.EnteredPassword;
			}
			ep.Dispose();
		}

		/// <summary>
		/// Writes the whole storage document to the storage path and file. A root path of "\\" is
		/// handled as in LoadXmlData.
		/// </summary>
		private void SaveStorage()
		{
			resetTimer();
			string fileName = "";
			if(PSproperties.path == "\\")
			{
				fileName = "\\" + PSproperties.file;
			}
			else
			{
				fileName = PSproperties.path + "\\" + PSproperties.file;
			}
			storageDoc.Save(fileName);
		}

		/// <summary>
		/// With changeStructure set, the storage element's eos attribute is first set to match
		/// PSproperties.encryptOnlySecure, and created if missing, before the fields are
		/// re-encoded.
		/// </summary>
		private void ChangePassword(string oldPass, string newPass, bool changeStructure)
		{
			resetTimer();
			XmlNode storageNode = storageDoc.DocumentElement;
			if(changeStructure)
			{
				if(storageNode.Attributes["eos"] == null)
				{
					XmlAttribute xaEOS = storageDoc.CreateAttribute("eos");
					storageNode.Attributes.Append(xaEOS);
				}
				if(PSproperties.encryptOnlySecure)
					storageNode.Attributes["eos"].InnerText = "true";
				else
					storageNode.Attributes["eos"].InnerText = "false";
			}
			// The recursion starts at the document element, so the keyword and every field below
			// it are visited.
			ChangePasswordAtNode(ref storageNode, ref oldPass, ref newPass, changeStructure);
			resetTimer();
		}
		/// <summary>
		/// Recurses through the document, re-encoding text. The keyword and each field with secure
		/// "true" are decrypted with oldPass and encrypted with newPass. Other fields depend on the
		/// mode. With changeStructure, eos off encrypts them with newPass and eos on decrypts them
		/// with oldPass; without it, they are re-encrypted only while eos is off. Elements with no
		/// secure attribute, such as folder and item nodes, are searched for children.
		/// </summary>
		private void ChangePasswordAtNode(ref XmlNode xn, ref string oldPass, ref string newPass, bool changeStructure)
		{
			XmlNodeList fNodeList = xn.ChildNodes;
			if(fNodeList != null)
			{
				foreach(XmlNode curNode in fNodeList)
				{
					if(curNode.Name == "keyword")
					{
						BlowfishLibrary.BlowFish bf;
						bf = new BlowfishLibrary.BlowFish();
						string encodedKW, decodedKW;
						encodedKW = curNode.InnerText;
						decodedKW = "";
						bf.SetPassword(oldPass);
						bf.DecryptStr(ref encodedKW, ref decodedKW);
						bf.SetPassword(newPass);
						bf.EncryptStr(ref decodedKW, ref encodedKW);
						curNode.InnerText = encodedKW;
						bf = null;
					}
					else
					{
						if(curNode.Attributes["secure"] != null)
						{
							if(curNode.Attributes["secure"].InnerText == "true")
							{
								//decrypting with old and encrypting with new
								BlowfishLibrary.BlowFish bf;
								bf = new BlowfishLibrary.BlowFish();
								string encodedKW, decodedKW;
								encodedKW = curNode.InnerText;
								decodedKW = "";
								bf.SetPassword(oldPass);
								bf.DecryptStr(ref encodedKW, ref decodedKW);
								bf.SetPassword(newPass);
								bf.EncryptStr(ref decodedKW, ref encodedKW);
								curNode.InnerText = encodedKW;
								bf = null;
							}
							else
							{
								//not secure but maybe it was secure and we should encrypt or decrypt it
								if(changeStructure == true)
								{
									// menuOptions_Click passes the same password twice, so this
									// branch only switches fields between plain and encrypted. eos
									// has already been changed, so its new value decides the
									// direction.
									if(PSproperties.encryptOnlySecure == false)
									{//encrypt
										BlowfishLibrary.BlowFish bf;
										bf = new BlowfishLibrary.BlowFish();
										string encodedKW, decodedKW;
										encodedKW = "";
										decodedKW = curNode.InnerText;
										bf.SetPassword(newPass);
										bf.EncryptStr(ref decodedKW, ref encodedKW);
										curNode.InnerText = encodedKW;
										bf = null;
									}
									else
									{//decrypt
										BlowfishLibrary.BlowFish bf;
										bf = new BlowfishLibrary.BlowFish();
										string encodedKW, decodedKW;
										encodedKW = curNode.InnerText;
										decodedKW = "";
										bf.SetPassword(oldPass);
										bf.DecryptStr(ref encodedKW, ref decodedKW);
										curNode.InnerText = decodedKW;
										bf = null;
									}
								}
								else
								{//replecing with new pass (for nonsecure items (if they're in our struct))
									// A plain password change: fields that are encrypted only
									// because eos is off must also move to the new password.
									if(PSproperties.encryptOnlySecure == false)
									{//secure all
										BlowfishLibrary.BlowFish bf;
										bf = new BlowfishLibrary.BlowFish();
										string encodedKW, decodedKW;
										encodedKW = curNode.InnerText;
										decodedKW = "";
										bf.SetPassword(oldPass);
										bf.DecryptStr(ref encodedKW, ref decodedKW);
										bf.SetPassword(newPass);
										bf.EncryptStr(ref decodedKW, ref encodedKW);
										curNode.InnerText = encodedKW;
										bf = null;
									}
								}
							}
						}
						else
						{
							XmlNode nextNode = curNode;
							ChangePasswordAtNode(ref nextNode, ref oldPass, ref newPass, changeStructure);
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs every 5000 ms. It exits once the whole minutes elapsed are more than
		/// minuts. For example, with minuts 5 it exits at the first tick after 6 whole minutes
		/// without resetTimer.
		/// </summary>
		private void leaveTimer_Tick(object sender, System.EventArgs e)
		{
			if(PSproperties.leaveIfInactive == true)
			{
				System.TimeSpan elapsed = System.DateTime.Now.Subtract(lastDT);
				if((int)elapsed.TotalMinutes > PSproperties.minuts)
				{
					Application.Exit();
				}
			}
		}

		private void menuItemCopy_Click(object sender, System.EventArgs e)
		{
			copyItem(false);
		}

		private void menuItemCut_Click(object sender, System.EventArgs e)
		{
			copyItem(true);
		}

		/// <summary>
		/// Records the selected item's tree and XML nodes for pasteItem; a cut item moves only when
		/// it is pasted. The buffer is emptied first, so selecting a folder, the root or nothing
		/// leaves it empty.
		/// </summary>
		private void copyItem(bool deleteAfterCopy)
		{
			resetTimer();
			bufferMode = 'E'; //Empty mode (no copy or move operation present)
			TreeNode fNode = StorageTree.SelectedNode;
			if(fNode != null)
			{
				if(fNode.ImageIndex == 5 || fNode.ImageIndex == 4)
				{
					return;
				}
				else
				{
					int depth = 0;
					string[] path;
					TreeNode pnode;
					path = new string[fNode.Level + 1];
					for(pnode = fNode; pnode != null; pnode = pnode.Parent)
					{
						path[depth] = pnode.Text;
						depth++;
					}
					XmlNode forder;
					forder = storageDoc.DocumentElement;
					// Walks to the item itself. Any node name matches, and the last match at each
					// level is used.
					while(depth > 1)
					{
						--depth;
						XmlNodeList forderList = forder.ChildNodes;
						if(forderList != null)
						{
							foreach(XmlNode xnPath in forderList)
							{
								if((xnPath.Name == "node") && (xnPath.Attributes["name"].InnerText == path[depth-1]))
								{
									forder = xnPath;
								}
							}
						}
					}

					
					// The buffer holds the live nodes: pasteItem clones them for a copy and moves
					// them for a cut.
					bufferTreeNode = fNode;
					bufferXmlNode = forder;
					if(deleteAfterCopy)
					{
						bufferMode = 'M'; //Move mode (item has to be deleted from storage when saving)
					}
					else
					{
						bufferMode = 'C'; //Copy mode (item has to be copied when saving)
					}
				}
			}
		}

		private void menuItemPaste_Click(object sender, System.EventArgs e)
		{
			pasteItem();
		}

		/// <summary>
		/// Pastes into the selected folder or root, or into the parent of a selected item. A copy
		/// appends a clone of the XML node with " (copy)" added to its name; a cut moves both the
		/// XML node and the tree node. The buffer is emptied afterwards, so each copy or cut can be
		/// pasted once.
		/// </summary>
		private void pasteItem()
		{
			resetTimer();
			if(bufferMode != 'E')
			{
				TreeNode fNode = StorageTree.SelectedNode;
				if(fNode != null)
				{
					if(fNode.ImageIndex != 5 && fNode.ImageIndex != 4)
					{
						fNode = fNode.Parent;
					}
					int depth = 0;
					string[] path;
					TreeNode pnode;
					path = new string[fNode.Level + 1];
					for(pnode = fNode; pnode != null; pnode = pnode.Parent)
					{
						path[depth] = pnode.Text;
						depth++;
					}
					XmlNode forder;
					forder = storageDoc.DocumentElement;
					while(depth > 1)
					{
						--depth;
						XmlNodeList forderList = forder.ChildNodes;
						if(forderList != null)
						{
							foreach(XmlNode xnPath in forderList)
							{
								if((xnPath.Name == "node") && (xnPath.Attributes["name"].InnerText == path[depth-1]))
								{
									forder = xnPath;
								}
							}
						}
					}

					TreeNode oldParent;
					// Read before a move detaches the tree node from this parent.
					oldParent = bufferTreeNode.Parent;
					if(bufferMode == 'C')
					{
						// Clone copies the whole element with its fields, still encrypted as
						// stored.
						XmlNode copyNode = bufferXmlNode.Clone();
						// "Mail" becomes "Mail (copy)", which keeps the copy distinct from the
						// original when it is pasted into the same folder.
						copyNode.Attributes["name"].InnerText = copyNode.Attributes["name"].InnerText + " (copy)";
						TreeNode newFNode = new TreeNode(copyNode.Attributes["name"].InnerText);
						newFNode.ImageIndex = bufferTreeNode.ImageIndex;
						newFNode.SelectedImageIndex = bufferTreeNode.SelectedImageIndex;
						forder.AppendChild(copyNode);
						fNode.Nodes.Add(newFNode);
					}
					else
					{
						// Appending a node that is already in the document takes it out of its old
						// parent first, so this moves it.
						forder.AppendChild(bufferXmlNode);
						oldParent.Nodes.Remove(bufferTreeNode);
						fNode.Nodes.Add(bufferTreeNode);
					}
					SaveStorage();
					Sort(ref fNode);
					fNode.Expand();

					bufferMode = 'E';
				}
			}
		}

		private void menuCCopy_Click(object sender, System.EventArgs e)
		{
			copyItem(false);
		}

		private void menuCCut_Click(object sender, System.EventArgs e)
		{
			copyItem(true);
		}

		private void menuCPaste_Click(object sender, System.EventArgs e)
		{
			pasteItem();
		}

		/// <summary>
		/// Enables the context-menu entries according to what is selected. The root (image 4) and
		/// folders (5) allow view, new item, new folder, and paste when the buffer holds something,
		/// with delete and rename only for folders. Items allow view, edit, delete, copy and cut.
		/// With no selection the entries keep their last state.
		/// </summary>
		private void OnPopup(object sender, System.EventArgs e)
		{
			TreeNode fNode = StorageTree.SelectedNode;
			if(fNode != null)
			{
				if(fNode.ImageIndex == 5 || fNode.ImageIndex == 4)
				{
					menuCView.Enabled = true;
					menuCEdit.Enabled = false;
					menuCNew.Enabled = true;
					if(fNode.ImageIndex != 4)
					{
						menuCDelete.Enabled = true;
						menuCRename.Enabled = true;
					}
					else
					{
						menuCDelete.Enabled = false;
						menuCRename.Enabled = false;
					}
					menuCNewFolder.Enabled = true;
					if(bufferMode != 'E')
					{
						menuCPaste.Enabled = true;
					}
					else
					{
						menuCPaste.Enabled = false;
					}
					menuCCopy.Enabled = false;
					menuCCut.Enabled = false;
				}
				else
				{
					menuCView.Enabled = true;
					menuCEdit.Enabled = true;
					menuCNew.Enabled = false;
					menuCDelete.Enabled = true;
					menuCNewFolder.Enabled = false;
					menuCRename.Enabled = false;
					menuCPaste.Enabled = false;
					menuCCopy.Enabled = true;
					menuCCut.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Opening the Item menu counts as activity.
		/// </summary>
		private void menuItem_Click(object sender, System.EventArgs e)
		{
			resetTimer();
		}

		/// <summary>
		/// Same rules as OnPopup for the Item menu, except that with no selection each entry it
		/// sets is disabled. Find and Find next are left as they are.
		/// </summary>
		private void OnMainMenuPopup(object sender, System.EventArgs e)
		{
			resetTimer();
			TreeNode fNode = StorageTree.SelectedNode;
			if(fNode != null)
			{
				if(fNode.ImageIndex == 5 || fNode.ImageIndex == 4)
				{
					menuItemView.Enabled = true;
					menuItemEdit.Enabled = false;
					menuNewItem.Enabled = true;
					if(fNode.ImageIndex != 4)
					{
						menuItemDelete.Enabled = true;
						menuItemRename.Enabled = true;
					}
					else
					{
						menuItemDelete.Enabled = false;
						menuItemRename.Enabled = false;
					}
					menuItemNewFolder.Enabled = true;
					if(bufferMode != 'E')
					{
						menuItemPaste.Enabled = true;
					}
					else
					{
						menuItemPaste.Enabled = false;
					}
					menuItemCopy.Enabled = false;
					menuItemCut.Enabled = false;
				}
				else
				{
					menuItemView.Enabled = true;
					menuItemEdit.Enabled = true;
					menuNewItem.Enabled = false;
					menuItemDelete.Enabled = true;
					menuItemNewFolder.Enabled = false;
					menuItemRename.Enabled = false;
					menuItemPaste.Enabled = false;
					menuItemCopy.Enabled = true;
					menuItemCut.Enabled = true;
				}
			}
			else
			{
				menuItemView.Enabled = false;
				menuItemEdit.Enabled = false;
				menuNewItem.Enabled = false;
				menuItemDelete.Enabled = false;
				menuItemNewFolder.Enabled = false;
				menuItemRename.Enabled = false;
				menuItemPaste.Enabled = false;
				menuItemCopy.Enabled = false;
				menuItemCut.Enabled = false;
			}
		}

		private void menuFind_Click(object sender, System.EventArgs e)
		{
			FindItem(false);
		}

		/// <summary>
		/// Runs a new search, or with nextItem the next match. A new search, or Find next with no
		/// template or no earlier results, shows the dialog; otherwise SearchItem continues past
		/// the names in foundStrings. A match selects the first tree node with the found name.
		/// </summary>
		private void FindItem(bool nextItem)
		{
			resetTimer();
			if(nextItem == false || searchTempl == "" || foundStrings.Count == 0)
			{
				foundStrings.Clear();
				FindItem fdf = new FindItem(ref this.multiLang);
				fdf.SearchTemplate = searchTempl;
				// On cancel the previous template is kept, and it is searched again if it is not
				// empty.
				if(fdf.ShowDialog() == DialogResult.OK)
				{
					searchTempl = fdf.SearchTemplate;
					searchCase = fdf.CaseSensivity;
				}
			}
			if(searchTempl != "")
			{
				XmlNode root = storageDoc.DocumentElement;
				Cursor.Current = Cursors.WaitCursor;
				StorageTree.Focus();
				Application.DoEvents();
				// Each call searches from the document element; only foundStrings makes it skip
				// matches already shown.
				XmlNode found = SearchItem(ref root, searchTempl, searchCase);
				Cursor.Current = Cursors.Default;
				if(found != null)
				{
					SelectFoundItem(found.Attributes["name"].InnerText);
					StorageTree.Focus();
				}
				else
				{
					// Earlier results but no new match means the matches are used up. Clearing
					// foundStrings lets the next search start over from the top.
					if(foundStrings.Count != 0)
					{
						MessageBox.Show(multiLang["no_more_found"], "QUABEVIK", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						foundStrings.Clear();
					}
					else
					{
						MessageBox.Show(multiLang["nothing_found"], "QUABEVIK", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
					}
				}
			}
		}

		/// <summary>
		/// Depth-first search from the storage element. A node matches on its name, or for items
		/// also on any child field, decrypted the same way as in viewItem. An item whose name is
		/// already in foundStrings returns null; a folder found before has its children searched.
		/// </summary>
		private XmlNode SearchItem(ref XmlNode searchNode, string searchString, bool caseSensivity)
		{
			XmlNodeList chNode = null;
			XmlNode chxNode = null;
			if((searchNode.Name == "node") || (searchNode.Name == "storage"))
			{
				if(searchNode.Name != "storage")
				{
					string nodeName = searchNode.Attributes["name"].InnerText;
					if(caseSensivity == true)
					{
						// A plain substring test: "ail" matches a name "Mail".
						if(nodeName.IndexOf(searchString) != -1)
						{
							if(foundStrings.IndexOf(nodeName) == -1)
							{
								foundStrings.Add(nodeName);
								return searchNode;
							}
							else if(searchNode.Attributes["type"].InnerText == "item")
							{
								return null;
							}
						}
						else if(searchNode.Attributes["type"].InnerText == "item")
						{
							// An item whose name does not match is tested on its decrypted field
							// values, including the memo.
							if((searchNode.ChildNodes != null) && (searchNode.ChildNodes.Count > 0))
							{
								XmlNodeList xno = searchNode.ChildNodes;
								BlowfishLibrary.BlowFish bf;
								bf = new BlowfishLibrary.BlowFish();
								foreach(XmlNode xn in xno)
								{
									string tempValue;
									// Each child of an item is expected to have a secure
									// attribute, as SaveNewItem writes them.
									if(xn.Attributes["secure"].InnerText == "true" || PSproperties.encryptOnlySecure == false)
									{
										bf.SetPassword(PSproperties.password);
										string xnVal = xn.InnerText;
										tempValue = "";
										bf.DecryptStr(ref xnVal, ref tempValue);
									}
									else
									{
										tempValue = xn.InnerText;
									}
									if(tempValue.IndexOf(searchString) != -1)
									{
										if(foundStrings.IndexOf(nodeName) == -1)
										{
											foundStrings.Add(nodeName);
											return searchNode;
										}
										else
										{
											return null;
										}
									}
								}
								return null;
							}
							else
							{
								return null;
							}
						}
					}
					else //End case sensivity
					{
						if(nodeName.ToLower().IndexOf(searchString.ToLower()) != -1)
						{
							if(foundStrings.IndexOf(nodeName) == -1)
							{
								foundStrings.Add(nodeName);
								return searchNode;
							}
							else if(searchNode.Attributes["type"].InnerText == "item")
							{
								return null;
							}
						}
						else if(searchNode.Attributes["type"].InnerText == "item")
						{
							if((searchNode.ChildNodes != null) && (searchNode.ChildNodes.Count > 0))
							{
								XmlNodeList xno = searchNode.ChildNodes;
								BlowfishLibrary.BlowFish bf;
								bf = new BlowfishLibrary.BlowFish();
								foreach(XmlNode xn in xno)
								{
									string tempValue;
									if(xn.Attributes["secure"].InnerText == "true" || PSproperties.encryptOnlySecure == false)
									{
										bf.SetPassword(PSproperties.password);
										string xnVal = xn.InnerText;
										tempValue = "";
										bf.DecryptStr(ref xnVal, ref tempValue);
									}
									else
									{
										tempValue = xn.InnerText;
									}
									if(tempValue.ToLower().IndexOf(searchString.ToLower()) != -1)
									{
										if(foundStrings.IndexOf(nodeName) == -1)
										{
											foundStrings.Add(nodeName);
											return searchNode;
										}
										else
										{
											return null;
										}
									}
								}
								return null;
							}
							else
							{
								return null;
							}
						}
					}
				}
			}
			else
			{
				return null;
			}
			// Reached only for the storage element and for folders not returned above, so their
			// children are searched.
			chNode = searchNode.ChildNodes;
			if(chNode != null)
			{
				foreach(XmlNode xn in chNode)
				{
					chxNode = xn;
					if(chxNode.Name == "node")
					{
						chxNode = SearchItem(ref chxNode, searchString, caseSensivity);
						if(chxNode != null)
						{
							return chxNode;
						}
					}
				}
			}
			return null;
		}

		private void menuHelp_Click(object sender, System.EventArgs e)
		{
			// Help dialog, disposed once it closes.
			HelpForm hf = new HelpForm(ref multiLang);
			hf.ShowDialog();
			hf.Dispose();
		}

		private void menuSynchro_Click(object sender, System.EventArgs e)
		{
			// The synchroniser gets the same document object. Whatever it changes there is saved
			// afterwards, together with the sync flag it returns.
			// A file at the root is named "\file", as in SaveStorage.
			Synchro pSync = new Synchro(ref multiLang, ref storageDoc, (PSproperties.path == "\\" ? "" : PSproperties.path) + "\\" + PSproperties.file);
			// Yes means the synchroniser reported changes, so the tree is rebuilt. The storage is
			// saved whatever the result.
			if(pSync.ShowDialog() == DialogResult.Yes)
				LoadTree();
			PSproperties.syncEnabled = pSync.Sync;
			SaveStorage();
		}

		private void menuFindNext_Click(object sender, System.EventArgs e)
		{
			FindItem(true);
		}

		private void SelectFoundItem(string name)
		{
			// Starts at the top-level nodes, so the root is checked first and then its
			// descendants.
			TreeNodeCollection tnc = StorageTree.Nodes;
			SelectNodeByText(ref tnc, name);
		}

		/// <summary>
		/// Depth-first in tree order. The first node whose text equals nodeName is selected, and
		/// returning true stops the search at every level.
		/// </summary>
		private bool SelectNodeByText(ref TreeNodeCollection tnc, string nodeName)
		{
			foreach(TreeNode tn in tnc)
			{
				if(tn.Text == nodeName)
				{
					StorageTree.SelectedNode = tn;
					return true;
				}
				else
				{
					if(tn.Nodes.Count > 0)
					{
						TreeNodeCollection ntnc = tn.Nodes;
						if(SelectNodeByText(ref ntnc, nodeName) == true)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Writes each bundled .lng resource to the executable's folder when no file of that name
		/// is there yet, so multiLang can load it. Existing files are left untouched. A failure for
		/// one language is ignored and the next one is tried.
		/// </summary>
		private void CheckUploadLanguages()
		{
			System.Collections.ArrayList langs;
			langs = new ArrayList();
			langs.Add("russian.lng");
			langs.Add("french.lng");
			langs.Add("german.lng");
			langs.Add("spanish.lng");
			langs.Add("greek.lng");
			langs.Add("italian.lng");
			foreach(string lang in langs)
			{
				if(System.IO.File.Exists(curFolder + "\\" + lang) == false)
				{
					try
					{
						System.Reflection.Assembly myAssembly;
						myAssembly = Assembly.GetExecutingAssembly();
						System.IO.Stream inStrm;
						// Resources are looked up as "QUABEVIK." plus the file name. A null stream
						// means that language is not bundled, and it is skipped.
						inStrm = myAssembly.GetManifestResourceStream("QUABEVIK." + lang);
						if(inStrm != null)
						{
							byte[] byteData;
							byteData = new byte[inStrm.Length];
							inStrm.Read(byteData, 0, (Int32)inStrm.Length);
							inStrm.Close();
							System.IO.FileStream outStrm;
							outStrm = System.IO.File.Create(curFolder + "\\" + lang);
							try
							{
								outStrm.Write(byteData, 0, byteData.Length);
							}
							finally
							{
								outStrm.Close();
							}
						}
					}
					catch(Exception)
					{
				
					}
				}
			}
		}

		/// <summary>
		/// Renames the selected folder in both the tree and the XML, then saves. Items are ignored
		/// here, and the menus offer rename only for folders.
		/// </summary>
		private void RenameItem()
		{
			resetTimer();
			TreeNode fNode = StorageTree.SelectedNode;
			if(fNode != null)
			{
				if(fNode.ImageIndex != 5 && fNode.ImageIndex != 4)
				{
					return;
				}
				else
				{
					int depth = 0;
					string[] path;
					TreeNode pnode;
					path = new string[fNode.Level + 1];
					for(pnode = fNode; pnode != null; pnode = pnode.Parent)
					{
						path[depth] = pnode.Text;
						depth++;
					}
					XmlNode forder;
					forder = storageDoc.DocumentElement;
				
					while(depth > 1)
					{
						--depth;
						XmlNodeList forderList = forder.ChildNodes;
						if(forderList != null)
						{
							foreach(XmlNode xnPath in forderList)
							{
								if((xnPath.Name == "node") && (xnPath.Attributes["name"].InnerText == path[depth-1]))
								{
									forder = xnPath;
								}
							}
						}
					}

					// Opens with the current name filled in.
					cFolder ncf = new cFolder(ref multiLang, fNode.Text);
					if(DialogResult.Cancel != ncf.ShowDialog())
					{
						fNode.Text = ncf.FolderName;
						// The node keeps its position. No re-sort follows, so the renamed folder
						// stays where it was until the tree is next sorted.
						forder.Attributes["name"].InnerText = fNode.Text;
						SaveStorage();
					}
				}
			}
		}

		private void menuItemRename_Click(object sender, System.EventArgs e)
		{
			RenameItem();
		}

		private void menuCRename_Click(object sender, System.EventArgs e)
		{
			RenameItem();
		}

		private void AppGotFocus(object sender, System.EventArgs e)
		{
		}
	}
}
