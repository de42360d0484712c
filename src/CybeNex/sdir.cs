/*
 * Lets the user pick a folder by browsing a list or typing a path, and then either an existing
 * file in it (mode 1) or any typed name (mode 2). ShowFolder is the one place that moves to a
 * folder, and it keeps curPath, the path box and the list in step. The constructor, a double tap
 * on a folder row and a typed path all go through it. SubPath builds child and parent paths from
 * curPath in the backslash form, and NativePath converts that form only at the moment of a disk
 * call. OK re-reads the typed path before it checks anything.
 */
namespace CybeNex
{
	using System;
	using System.Drawing;
	using System.IO;
	using System.Reflection;
	using System.Windows.Forms;

	/// <summary>
	/// Folder and file picker. Mode 1 picks an existing file in a folder, mode 2 a folder and a
	/// typed file name. Paths are kept in the program's own form: "\" is the root and subfolders
	/// are "\dir\sub". A double tap opens a folder, ".." goes up, and a path typed into the folder
	/// box is opened with Enter. ShowDialog gives OK or Cancel.
	/// </summary>
	public class sdir : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelPath;
		private System.Windows.Forms.TextBox pathBox;
		private System.Windows.Forms.ListView listView;
		private System.Windows.Forms.Label labelFile;
		private System.Windows.Forms.TextBox fileBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.ImageList imL;
		private multilang multiLang;
		private int mode;
		private string curPath;

		public sdir(int mode, string iconNamespace, ref multilang ml)
		{
			InitializeComponent();
			this.mode = mode;
			multiLang = ml;
			Assembly assem = Assembly.GetExecutingAssembly();
			// The order of these two adds fixes the image indexes the rest of the form relies on:
			// 0 marks a folder row (and ".."), 1 a file row.
			imL.Images.Add(new Icon(assem.GetManifestResourceStream(iconNamespace + ".closed_folder.ico")));
			imL.Images.Add(new Icon(assem.GetManifestResourceStream(iconNamespace + ".doc.ico")));
			listView.SmallImageList = imL;
			labelPath.Text = multiLang["sd_folder"];
			labelFile.Text = multiLang["sd_file"];
			okButton.Text = multiLang["ok_button"];
			cancelButton.Text = multiLang["cancel_button"];
			if(mode == 1)
			{
				this.Text = multiLang["sd_open"];
			}
			else
			{
				this.Text = multiLang["sd_new"];
			}
			// Listing starts at the root, whatever the mode.
			ShowFolder("\\");
		}

		/// <summary>
		/// Setting it pre-fills the file name box.
		/// </summary>
		public string SelectedFile
		{
			get { return fileBox.Text; }
			set { fileBox.Text = value; }
		}

		public string SelectedPath
		{
			get { return curPath; }
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.labelPath = new System.Windows.Forms.Label();
			this.pathBox = new System.Windows.Forms.TextBox();
			this.listView = new System.Windows.Forms.ListView();
			this.labelFile = new System.Windows.Forms.Label();
			this.fileBox = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.imL = new System.Windows.Forms.ImageList();

			this.labelPath.Location = new System.Drawing.Point(8, 4);
			this.labelPath.Size = new System.Drawing.Size(224, 20);
			this.labelPath.Text = "Folder";
			this.pathBox.Location = new System.Drawing.Point(8, 24);
			this.pathBox.Size = new System.Drawing.Size(224, 22);
			this.pathBox.KeyPress += new KeyPressEventHandler(this.OnPathEnter);
			this.listView.Location = new System.Drawing.Point(8, 52);
			this.listView.Size = new System.Drawing.Size(224, 140);
			this.listView.View = System.Windows.Forms.View.List;
			this.listView.MultiSelect = false;
			this.listView.ItemActivate += new System.EventHandler(this.listView_ItemActivate);
			this.listView.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
			this.labelFile.Location = new System.Drawing.Point(8, 198);
			this.labelFile.Size = new System.Drawing.Size(224, 20);
			this.labelFile.Text = "File name";
			this.fileBox.Location = new System.Drawing.Point(8, 218);
			this.fileBox.Size = new System.Drawing.Size(224, 22);
			this.okButton.Location = new System.Drawing.Point(8, 248);
			this.okButton.Size = new System.Drawing.Size(104, 24);
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			this.cancelButton.Location = new System.Drawing.Point(128, 248);
			this.cancelButton.Size = new System.Drawing.Size(104, 24);
			this.cancelButton.Text = "Cancel";
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.imL.ImageSize = new System.Drawing.Size(16, 16);

			this.BackColor = System.Drawing.Color.LightSteelBlue;
			this.ClientSize = new System.Drawing.Size(240, 280);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.fileBox);
			this.Controls.Add(this.labelFile);
			this.Controls.Add(this.listView);
			this.Controls.Add(this.pathBox);
			this.Controls.Add(this.labelPath);
			this.ActiveControl = this.fileBox;
		}
		#endregion

		/// <summary>
		/// Lists ".." (below the root), the subfolders and, in both modes, the files, each in name
		/// order. A folder that cannot be read lists nothing.
		/// </summary>
		private void ShowFolder(string path)
		{
			// curPath is set even if the listing below fails, so a missing folder still becomes
			// the current one; okButton_Click is what rejects it.
			curPath = path;
			pathBox.Text = path;
			listView.Items.Clear();
			if(path != "\\")
			{
				listView.Items.Add(new ListViewItem("..", 0));
			}
			try
			{
				string[] dirs = Directory.GetDirectories(NativePath(path));
				string[] files = Directory.GetFiles(NativePath(path));
				// Both arrays hold full paths under one parent, so sorting them sorts by name;
				// folders are then listed before files.
				Array.Sort(dirs);
				Array.Sort(files);
				foreach(string dir in dirs)
				{
					listView.Items.Add(new ListViewItem(Path.GetFileName(dir), 0));
				}
				foreach(string file in files)
				{
					listView.Items.Add(new ListViewItem(Path.GetFileName(file), 1));
				}
			}
			catch(Exception)
			{
			}
		}

		private static string NativePath(string path)
		{
			return path.Replace('\\', Path.DirectorySeparatorChar);
		}

		/// <summary>
		/// Joins a folder name to the shown path, or goes up one folder for "..".
		/// </summary>
		private string SubPath(string name)
		{
			if(name == "..")
			{
				int last = curPath.LastIndexOf('\\');
				// Going up cuts at the last backslash: "\dir\sub" gives "\dir", while "\dir" gives
				// index 0, which falls back to the root.
				return (last > 0) ? curPath.Substring(0, last) : "\\";
			}
			// At the root no extra separator is added, so "x" gives "\x" rather than two
			// backslashes.
			return (curPath == "\\") ? "\\" + name : curPath + "\\" + name;
		}

		private void listView_ItemActivate(object sender, System.EventArgs e)
		{
			ListViewItem item = listView.SelectedItems[0];
			// Only folder rows, ".." included, navigate; activating a file row does nothing here,
			// since selecting it already put its name in the file box.
			if(item.ImageIndex == 0)
			{
				ShowFolder(SubPath(item.Text));
			}
		}

		private void listView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(listView.SelectedItems.Count == 1 && listView.SelectedItems[0].ImageIndex == 1)
			{
				// Selecting a folder row leaves the typed file name as it was.
				fileBox.Text = listView.SelectedItems[0].Text;
			}
		}

		/// <summary>
		/// A typed path may use "/" or "\"; it is shown in the program's form.
		/// </summary>
		private void OpenTypedPath()
		{
			// For example "/dir/sub/" becomes "\dir\sub"; a lone "\" trims to empty and is mapped
			// back to the root.
			string path = pathBox.Text.Replace('/', '\\').TrimEnd('\\');
			ShowFolder(path == "" ? "\\" : path);
		}

		private void OnPathEnter(object sender, KeyPressEventArgs e)
		{
			if(e.KeyChar == '\r')
			{
				OpenTypedPath();
				// Marking the key handled keeps the Enter character out of the path box.
				e.Handled = true;
			}
		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			// Re-opening the typed path first makes a path typed without Enter count; it also
			// relists that folder.
			OpenTypedPath();
			// Checks stop at the first failure: the folder must exist, in mode 1 the named file
			// must exist in it, and the name must not be empty. With an empty name in mode 1,
			// SubPath yields the folder path plus a backslash, which is not a file, so the
			// missing-file warning shows instead of the empty-name one.
			if(!Directory.Exists(NativePath(curPath)))
			{
				MessageBox.Show(multiLang["sd_no_folder"], this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
			}
			else if(mode == 1 && !File.Exists(NativePath(SubPath(fileBox.Text))))
			{
				MessageBox.Show(multiLang["sd_no_file"], this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
			}
			else if(fileBox.Text == "")
			{
				MessageBox.Show(multiLang["sd_no_name"], this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
			}
			else
			{
				// Setting DialogResult closes the dialog with OK; every warning path leaves it
				// open.
				this.DialogResult = DialogResult.OK;
			}
		}
	}
}
