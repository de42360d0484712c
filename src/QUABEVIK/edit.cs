/*
 * Copies an item's name, type, fields and memo into controls and copies them back only when OK is
 * pressed. Each field becomes a Field row in fields, and its position in that list is its index in
 * the item. That way the reading in the constructor and the writing in okButton_Click line up by
 * index. The secure flags of all rows and of the memo share one handler that re-runs Mask on every
 * text box, and Mask reads the show-hidden setting at each call. In view mode every control is
 * locked.
 */
namespace QUABEVIK
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Windows.Forms;
	using CybeNex;

	/// <summary>
	/// Item form. Mode 0 makes a new item, mode 1 shows one read only, mode 2 edits one. It shows
	/// the name, the type (chosen through IconSelection), the fields (a label, a text and a secure
	/// flag each; "Add field" adds one) and the memo with its secure flag. Secure texts are masked
	/// unless the show-hidden setting is on. OK writes everything back into the PSItem; Cancel
	/// leaves it alone.
	/// </summary>
	public class edit : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.TextBox nameBox;
		private System.Windows.Forms.Button typeButton;
		private System.Windows.Forms.Panel fieldPanel;
		private System.Windows.Forms.Button addButton;
		private System.Windows.Forms.Label labelMemo;
		private System.Windows.Forms.CheckBox memoSecure;
		private System.Windows.Forms.TextBox memoBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		/// <summary>
		/// The captions SaveNewItem knows, in the order the label lists show them.
		/// </summary>
		private static readonly string[] labelKeys = {"email", "url", "username", "password", "account_num", "card_num", "pin_num", "question", "answer", "ip_addr", "serial_num", "phone_num"};

		/// <summary>
		/// One field row: label list, text and secure flag.
		/// </summary>
		private class Field
		{
			public ComboBox Label;
			public TextBox Text;
			public CheckBox Secure;
		}

		private int mode;
		private multilang multiLang;
		private PSItem psi;
		private prop Prop;
		/// <summary>
		/// The type chosen so far; it reaches the item only in okButton_Click, so Cancel keeps the
		/// old type.
		/// </summary>
		private int itemType;
		/// <summary>
		/// Field rows in screen order, top to bottom.
		/// </summary>
		private ArrayList fields;

		public edit(int mode, ref multilang ml, ref PSItem item, ref prop p)
		{
			InitializeComponent();
			this.mode = mode;
			multiLang = ml;
			psi = item;
			Prop = p;
			fields = new ArrayList();

			labelName.Text = multiLang["e_name"];
			addButton.Text = multiLang["e_add_field"];
			labelMemo.Text = multiLang["e_memo"];
			memoSecure.Text = multiLang["e_secure"];
			okButton.Text = multiLang["ok_button"];
			cancelButton.Text = multiLang["cancel_button"];
			switch(mode)
			{
				case 0:
					this.Text = multiLang["new_item"];
					break;
				case 1:
					this.Text = multiLang["view_item"];
					break;
				default:
					this.Text = multiLang["edit_item"];
					break;
			}

			nameBox.Text = psi.Name;
			itemType = psi.ItemType;
			ShowType();
			for(int i = 0; i < psi.CurCount; i++)
			{
				// Secure is kept as a string, and only the exact text "true" counts as set.
				AddField(psi[i, "Label"], psi[i, "Text"], psi[i, "Secure"] == "true");
			}
			memoBox.Text = psi.Memo;
			memoSecure.Checked = psi.SecureMemo;
			Mask(memoBox, psi.SecureMemo);

			// Viewing changes nothing.
			if(mode == 1)
			{
				nameBox.ReadOnly = true;
				typeButton.Enabled = false;
				addButton.Visible = false;
				memoBox.ReadOnly = true;
				memoSecure.Enabled = false;
			}
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.labelName = new System.Windows.Forms.Label();
			this.nameBox = new System.Windows.Forms.TextBox();
			this.typeButton = new System.Windows.Forms.Button();
			this.fieldPanel = new System.Windows.Forms.Panel();
			this.addButton = new System.Windows.Forms.Button();
			this.labelMemo = new System.Windows.Forms.Label();
			this.memoSecure = new System.Windows.Forms.CheckBox();
			this.memoBox = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();

			this.labelName.Location = new System.Drawing.Point(8, 6);
			this.labelName.Size = new System.Drawing.Size(60, 20);
			this.labelName.Text = "Name";
			this.nameBox.Location = new System.Drawing.Point(70, 4);
			this.nameBox.Size = new System.Drawing.Size(162, 22);
			this.typeButton.Location = new System.Drawing.Point(8, 30);
			this.typeButton.Size = new System.Drawing.Size(224, 24);
			this.typeButton.Click += new System.EventHandler(this.typeButton_Click);
			this.fieldPanel.Location = new System.Drawing.Point(8, 58);
			this.fieldPanel.Size = new System.Drawing.Size(224, 110);
			this.fieldPanel.AutoScroll = true;
			this.addButton.Location = new System.Drawing.Point(8, 172);
			this.addButton.Size = new System.Drawing.Size(104, 24);
			this.addButton.Text = "Add field";
			this.addButton.Click += new System.EventHandler(this.addButton_Click);
			this.labelMemo.Location = new System.Drawing.Point(8, 202);
			this.labelMemo.Size = new System.Drawing.Size(100, 20);
			this.labelMemo.Text = "Memo";
			this.memoSecure.Location = new System.Drawing.Point(120, 200);
			this.memoSecure.Size = new System.Drawing.Size(112, 20);
			this.memoSecure.Text = "secure";
			this.memoSecure.CheckedChanged += new System.EventHandler(this.secure_CheckedChanged);
			this.memoBox.Location = new System.Drawing.Point(8, 222);
			this.memoBox.Size = new System.Drawing.Size(224, 60);
			this.memoBox.Multiline = true;
			this.memoBox.ScrollBars = ScrollBars.Vertical;
			this.okButton.Location = new System.Drawing.Point(8, 290);
			this.okButton.Size = new System.Drawing.Size(104, 24);
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			this.cancelButton.Location = new System.Drawing.Point(128, 290);
			this.cancelButton.Size = new System.Drawing.Size(104, 24);
			this.cancelButton.Text = "Cancel";
			this.cancelButton.DialogResult = DialogResult.Cancel;

			this.BackColor = System.Drawing.Color.LightSteelBlue;
			this.ClientSize = new System.Drawing.Size(240, 322);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.memoBox);
			this.Controls.Add(this.memoSecure);
			this.Controls.Add(this.labelMemo);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.fieldPanel);
			this.Controls.Add(this.typeButton);
			this.Controls.Add(this.nameBox);
			this.Controls.Add(this.labelName);
			this.ActiveControl = this.nameBox;
		}
		#endregion

		/// <summary>
		/// The type is shown as the number of its row in IconSelection.
		/// </summary>
		private void ShowType()
		{
			// The type number is padded to two digits, so type 7 shows as "07".
			typeButton.Text = multiLang["e_type"] + " " + itemType.ToString("00");
		}

		private void AddField(string label, string text, bool secure)
		{
			Field f = new Field();
			// Rows are 26 pixels apart. AutoScrollPosition.Y is zero or negative, so adding it
			// places the row inside the scrolled content: with two rows and the panel scrolled by
			// 20 pixels, the new row goes to 2 × 26 − 20 = 32.
			int top = fields.Count * 26 + fieldPanel.AutoScrollPosition.Y;
			f.Label = new ComboBox();
			f.Label.DropDownStyle = ComboBoxStyle.DropDownList;
			f.Label.Location = new System.Drawing.Point(0, top);
			f.Label.Size = new System.Drawing.Size(80, 22);
			foreach(string key in labelKeys)
			{
				f.Label.Items.Add(multiLang[key]);
			}
			// The stored label is matched against the translated captions; an empty or unknown
			// label gives -1, which Math.Max turns into the first caption.
			f.Label.SelectedIndex = Math.Max(0, f.Label.Items.IndexOf(label));
			f.Text = new TextBox();
			f.Text.Location = new System.Drawing.Point(84, top);
			f.Text.Size = new System.Drawing.Size(84, 22);
			f.Text.Text = text;
			f.Secure = new CheckBox();
			f.Secure.Location = new System.Drawing.Point(172, top);
			f.Secure.Size = new System.Drawing.Size(34, 22);
			f.Secure.Checked = secure;
			// Every row's flag goes to the same handler, which re-masks all rows and the memo, not
			// only the row that changed.
			f.Secure.CheckedChanged += new System.EventHandler(this.secure_CheckedChanged);
			Mask(f.Text, secure);
			if(mode == 1)
			{
				f.Label.Enabled = false;
				f.Text.ReadOnly = true;
				f.Secure.Enabled = false;
			}
			fieldPanel.Controls.Add(f.Label);
			fieldPanel.Controls.Add(f.Text);
			fieldPanel.Controls.Add(f.Secure);
			fields.Add(f);
		}

		/// <summary>
		/// Secure texts show as '*' unless the show-hidden setting is on. A multiline box cannot
		/// mask, so a masked memo shows on one line.
		/// </summary>
		private void Mask(TextBox box, bool secure)
		{
			bool hide = secure && !Prop.showHidden;
			// '\0' switches masking off.
			box.PasswordChar = hide ? '*' : '\0';
			if(box == memoBox)
			{
				box.Multiline = !hide;
			}
		}

		private void secure_CheckedChanged(object sender, System.EventArgs e)
		{
			Mask(memoBox, memoSecure.Checked);
			foreach(Field f in fields)
			{
				Mask(f.Text, f.Secure.Checked);
			}
		}

		private void typeButton_Click(object sender, System.EventArgs e)
		{
			IconSelection sel = new IconSelection();
			sel.ShowDialog();
			// -1 means nothing was chosen, so the type stays.
			if(sel.IconIndex != -1)
			{
				itemType = sel.IconIndex;
				ShowType();
			}
			// The picker is disposed only after its IconIndex has been read.
			sel.Dispose();
		}

		private void addButton_Click(object sender, System.EventArgs e)
		{
			AddField("", "", false);
		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			psi.Name = nameBox.Text;
			psi.ItemType = itemType;
			for(int i = 0; i < fields.Count; i++)
			{
				Field f = (Field)fields[i];
				// The label is saved as the shown caption, in the current language.
				psi[i, "Label"] = f.Label.Text;
				psi[i, "Text"] = f.Text.Text;
				// Written as the same "true" and "false" strings the constructor reads back.
				psi[i, "Secure"] = f.Secure.Checked ? "true" : "false";
			}
			psi.Memo = memoBox.Text;
			psi.SecureMemo = memoSecure.Checked;
			// The item has already been changed by the time the form closes, so the caller sees
			// the new values before it checks the result.
			this.DialogResult = DialogResult.OK;
		}
	}
}
