/*
 * Shows the given language names with the first one chosen and closes only through OK, so Lang
 * always names one of them.
 */
namespace QUABEVIK
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// First-run language choice. No language is loaded yet, so its texts are English. Lang holds
	/// the chosen name after an OK close.
	/// </summary>
	public class ChLang : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelLang;
		private System.Windows.Forms.ListBox listLang;
		private System.Windows.Forms.Button okButton;

		public ChLang(ref string[] languages)
		{
			InitializeComponent();
			listLang.Items.AddRange(languages);
			// The array needs at least one name, since index 0 of an empty list cannot be
			// selected.
			listLang.SelectedIndex = 0;
		}

		public string Lang
		{
			get { return (string)listLang.SelectedItem; }
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.labelLang = new System.Windows.Forms.Label();
			this.listLang = new System.Windows.Forms.ListBox();
			this.okButton = new System.Windows.Forms.Button();

			this.labelLang.Location = new System.Drawing.Point(8, 8);
			this.labelLang.Size = new System.Drawing.Size(224, 20);
			this.labelLang.Text = "Choose your language";
			this.listLang.Location = new System.Drawing.Point(8, 32);
			this.listLang.Size = new System.Drawing.Size(224, 160);
			this.okButton.Location = new System.Drawing.Point(68, 200);
			this.okButton.Size = new System.Drawing.Size(104, 24);
			this.okButton.Text = "OK";
			this.okButton.DialogResult = DialogResult.OK;

			this.BackColor = System.Drawing.Color.LightSteelBlue;
			this.ClientSize = new System.Drawing.Size(240, 232);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.listLang);
			this.Controls.Add(this.labelLang);
			this.Text = "Language";
		}
		#endregion
	}
}
