/*
 * Asks for one name under a localized label; an empty starting name gives the new-folder title,
 * any other the rename title.
 */
namespace QUABEVIK
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using CybeNex;

	/// <summary>
	/// Asks for a folder name, pre-filled with the given one: empty for a new folder, the current
	/// name for a rename. FolderName holds the text after an OK close.
	/// </summary>
	public class cFolder : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.TextBox nameBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		public cFolder(ref multilang ml, string name)
		{
			InitializeComponent();
			nameBox.Text = name;
			labelName.Text = ml["folder_name"];
			okButton.Text = ml["ok_button"];
			cancelButton.Text = ml["cancel_button"];
			if(name == "")
			{
				this.Text = ml["new_folder"];
			}
			else
			{
				this.Text = ml["rename_item"];
			}
		}

		public string FolderName
		{
			// The text is returned as typed, neither trimmed nor checked, so it may be empty.
			get { return nameBox.Text; }
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Enter confirms and Esc cancels through AcceptButton and CancelButton, and typing starts
		/// in the name box.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelName = new System.Windows.Forms.Label();
			this.nameBox = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();

			this.labelName.Location = new System.Drawing.Point(8, 8);
			this.labelName.Size = new System.Drawing.Size(224, 20);
			this.labelName.Text = "Folder name";
			this.nameBox.Location = new System.Drawing.Point(8, 28);
			this.nameBox.Size = new System.Drawing.Size(224, 22);
			this.okButton.Location = new System.Drawing.Point(8, 60);
			this.okButton.Size = new System.Drawing.Size(104, 24);
			this.okButton.Text = "OK";
			this.okButton.DialogResult = DialogResult.OK;
			this.cancelButton.Location = new System.Drawing.Point(128, 60);
			this.cancelButton.Size = new System.Drawing.Size(104, 24);
			this.cancelButton.Text = "Cancel";
			this.cancelButton.DialogResult = DialogResult.Cancel;

			this.BackColor = System.Drawing.Color.LightSteelBlue;
			this.ClientSize = new System.Drawing.Size(240, 96);
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.nameBox);
			this.Controls.Add(this.labelName);
			this.ActiveControl = this.nameBox;
		}
		#endregion
	}
}
