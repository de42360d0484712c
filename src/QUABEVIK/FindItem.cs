/*
 * A modal search dialog. The caller sets SearchTemplate before showing it, and OnLoad copies that
 * text into the edit box and turns on the input panel. Search and Cancel only set DialogResult,
 * which closes the dialog. OnClose then accepts the entry or refuses to close.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using CybeNex;

namespace QUABEVIK
{
	public class FindItem : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox findBox;
		private System.Windows.Forms.CheckBox caseCheckBox;
		private System.Windows.Forms.Button searchButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Label searchLabel;

		/// <summary>
		/// InitializeComponent must run first: it creates the controls and gives them default
		/// texts, and the localized multilang lookups below replace those texts.
		/// </summary>
		public FindItem(ref multilang mLang)
		{
			InitializeComponent();
			multiLang = mLang;
			this.searchLabel.Text = multiLang["search_label"];
			this.caseCheckBox.Text = multiLang["case_sensitive"];
			this.searchButton.Text = multiLang["search_button"];
			this.cancelButton.Text = multiLang["cancel_button"];
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		/// <summary>
		/// Prefills the edit box when the dialog loads. After a close with OK it holds the text
		/// that was typed.
		/// </summary>
		public string SearchTemplate {
			get {return searchTemplate;}
			set {searchTemplate = value;}
		}
		/// <summary>
		/// Read-only. It changes only when a close is accepted.
		/// </summary>
		public bool CaseSensivity {
			get {return caseSensivity;}
		}

		#region Windows Form Designer generated code
		private multilang multiLang;
		private InputPanel inputPanel;
		private string searchTemplate;
		private System.Windows.Forms.ToolBar toolBar;
		private bool caseSensivity;

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FindItem));
			this.findBox = new System.Windows.Forms.TextBox();
			this.caseCheckBox = new System.Windows.Forms.CheckBox();
			this.searchButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.searchLabel = new System.Windows.Forms.Label();
			this.inputPanel = new InputPanel ();
			this.toolBar = new System.Windows.Forms.ToolBar();
			this.findBox.Location = new System.Drawing.Point(16, 30);
			this.findBox.Size = new System.Drawing.Size(208, 22);
			this.findBox.Text = "";
			this.caseCheckBox.Location = new System.Drawing.Point(16, 58);
			this.caseCheckBox.Size = new System.Drawing.Size(224, 20);
			this.caseCheckBox.Text = "case sensitive";
			this.searchButton.Location = new System.Drawing.Point(16, 84);
			this.searchButton.Size = new System.Drawing.Size(96, 24);
			this.searchButton.Text = "Search";
			this.searchButton.Click += new System.EventHandler(this.searchButton_Click);
			this.cancelButton.Location = new System.Drawing.Point(128, 84);
			this.cancelButton.Size = new System.Drawing.Size(96, 24);
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			this.searchLabel.Location = new System.Drawing.Point(16, 8);
			this.searchLabel.Size = new System.Drawing.Size(216, 20);
			this.searchLabel.Text = "Search string";
			this.BackColor = System.Drawing.Color.LightSteelBlue;
			this.Controls.Add(this.searchLabel);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.searchButton);
			this.Controls.Add(this.caseCheckBox);
			this.Controls.Add(this.findBox);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Text = "Find";
			// The device shows the toolbar below the form; here it docks at the bottom.
			this.toolBar.Dock = DockStyle.Bottom;
			this.Controls.Add(toolBar);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.OnClose);
			this.Load += new System.EventHandler(this.OnLoad);
		}

		#endregion
	
		#region Handling events
		/// <summary>
		/// A close that is not Cancel is accepted only with non-empty text. It then copies the text
		/// and the checkbox state into the fields. Every accepted close and every Cancel switches
		/// the input panel off.
		/// </summary>
		private void OnClose(object sender, System.ComponentModel.CancelEventArgs e)
		{	
			if (this.DialogResult!=DialogResult.Cancel) {
				if (findBox.Text != "") {
					searchTemplate = findBox.Text;
					caseSensivity = caseCheckBox.Checked;
					inputPanel.Enabled = false;
					this.DialogResult=DialogResult.OK;
				}
				else {
					MessageBox.Show(multiLang["w_search_empty"], "QUABEVIK", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
					findBox.Focus();
					// Cancelling the close keeps the dialog open, with focus back in the edit box.
					e.Cancel = true;
				}
			}						
			else	
				inputPanel.Enabled = false;		
		}	

		private void searchButton_Click(object sender, System.EventArgs e)
		{
			this.DialogResult=DialogResult.OK;
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			this.DialogResult=DialogResult.Cancel;
		}
		
		/// <summary>
		/// The text is copied here rather than in the constructor, so a SearchTemplate set after
		/// construction still shows.
		/// </summary>
		private void OnLoad(object sender, System.EventArgs e)
		{
			inputPanel.Enabled = true;
			findBox.Text = searchTemplate;
			findBox.Focus();
		}		
		#endregion

	}
}
