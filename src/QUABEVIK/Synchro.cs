/*
 * Lets the user switch a sync flag on an XML storage document and exchange that document through a
 * fixed file, so it can be merged elsewhere. OnLoad reads localized texts and the current flag.
 * Toggling rewrites attributes across the whole tree. Sending saves the document and enables
 * retrieval. Retrieval validates the returned file, reloads it into the caller's document, deletes
 * the file and sets DialogResult to Yes. All of these steps change the one XmlDocument handed in
 * by the caller, and closing while a retrieval is still pending asks the user first.
 */
namespace QUABEVIK {
	using System;
	using System.Drawing;
	using System.Collections;
	using System.Windows.Forms;
	using System.IO;
	using System.Xml;
	/// <summary>
	/// Form for synchronizing stored data with the desktop version.
	/// </summary>
	public class Synchro: Form {
		private System.Windows.Forms.ToolBar toolBar;
		private System.Windows.Forms.ToolBarButton CancelButton;
		private CybeNex.multilang multiLang;
		private string Path2Data;
		private System.Windows.Forms.Button EnableSync;
		private System.Windows.Forms.Button sendData;
		private System.Windows.Forms.Button retrData;
		private System.Windows.Forms.Label labelBS;
		private System.Windows.Forms.Label labelAS;
		/// <summary>
		/// The document belongs to the caller; toggling sync and retrieving data change this same
		/// object in place, so the caller sees the results.
		/// </summary>
		private XmlDocument mainData;
		private bool sync;

		public Synchro(ref CybeNex.multilang mL, ref XmlDocument xmlDoc, string path2data) {
			this.Path2Data = path2data;
			this.multiLang = mL;
			this.mainData = xmlDoc;
			this.sync = false;
			InitializeComponent();
		}

		/// <summary>
		/// Reports the flag as last read from the root's sync attribute in OnLoad or
		/// EnableSync_Click; it is false until the form loads.
		/// </summary>
		public bool Sync {
			get {
				return sync;
			}
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Synchro));
            this.EnableSync = new System.Windows.Forms.Button();
            this.labelBS = new System.Windows.Forms.Label();
            this.sendData = new System.Windows.Forms.Button();
            this.labelAS = new System.Windows.Forms.Label();
            this.retrData = new System.Windows.Forms.Button();
            this.toolBar = new System.Windows.Forms.ToolBar();
            this.CancelButton = new System.Windows.Forms.ToolBarButton();
            this.EnableSync.Location = new System.Drawing.Point(8, 16);
            this.EnableSync.Size = new System.Drawing.Size(224, 24);
            this.EnableSync.Text = "Enable synchronization feature";
            this.EnableSync.Click += new System.EventHandler(this.EnableSync_Click);
            this.labelBS.Location = new System.Drawing.Point(16, 48);
            this.labelBS.Size = new System.Drawing.Size(216, 72);
            this.labelBS.Text = "Before synchronization connect your Pocket PC to PC via ActiveSync. After that y" +
                "ou can push the button below";
            this.labelBS.TextAlign = ContentAlignment.TopCenter;
            this.sendData.Location = new System.Drawing.Point(8, 120);
            this.sendData.Size = new System.Drawing.Size(224, 24);
            this.sendData.Text = "Send data for syncronization";
            this.sendData.Click += new System.EventHandler(this.sendData_Click);
            this.labelAS.Location = new System.Drawing.Point(8, 152);
            this.labelAS.Size = new System.Drawing.Size(224, 72);
            this.labelAS.Text = "Now go to PC version of Nyx Password Storage and choose menu item Sync. After th" +
                "e synchronization will be finished return and push the button below";
            this.labelAS.TextAlign = ContentAlignment.TopCenter;
            this.retrData.Location = new System.Drawing.Point(8, 235);
            this.retrData.Size = new System.Drawing.Size(224, 24);
            this.retrData.Text = "Rerieve synchronized data";
            this.retrData.Click += new System.EventHandler(this.retrData_Click);
            this.toolBar.Buttons.Add(this.CancelButton);
            this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
            // The device shows the toolbar below the form; here it docks at the bottom.
            this.toolBar.Dock = DockStyle.Bottom;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.BackColor = System.Drawing.Color.LightSteelBlue;
            this.Controls.Add(this.retrData);
            this.Controls.Add(this.labelAS);
            this.Controls.Add(this.sendData);
            this.Controls.Add(this.labelBS);
            this.Controls.Add(this.EnableSync);
            this.Controls.Add(this.toolBar);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Text = "QUABEVIK";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.OnClose);
            this.Load += new System.EventHandler(this.OnLoad);

		}
		#endregion

		private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e) {
			Close();
		}

		private void OnLoad(object sender, EventArgs e) {
			this.CancelButton.Text = multiLang["cancel_button"];
			this.sendData.Text = multiLang["send_data_sync"];
			this.retrData.Text = multiLang["retr_data_sync"];
			// Retrieval stays disabled until data has been sent, which enforces the
			// send-then-retrieve order.
			this.retrData.Enabled = false;
			this.labelBS.Text = multiLang["before_sync"];
			this.labelAS.Text = multiLang["before_retr_sync"];
			if (!this.CheckSyncEnabled()) {
				this.sendData.Enabled = false;
				this.sync = false;
				this.EnableSync.Text = multiLang["enable_sync"];
			} else {
				this.sendData.Enabled = true;
				this.sync = true;
				this.EnableSync.Text = multiLang["disable_sync"];
			}
		}

		private bool CheckSyncEnabled() {
			XmlNode root = this.mainData.DocumentElement;
			// The match is exact: a missing root, a missing attribute, or a value such as
			// "Enabled" in a different case all yield false.
			if ((root != null)&&(root.Attributes["sync"] != null)&&(root.Attributes["sync"].InnerText == "enabled")) {
				return true;
			}
			return false;
		}

		private void EnableSync_Click(object sender, EventArgs e) {
			XmlNode root = this.mainData.DocumentElement;
			if (!this.CheckSyncEnabled()) {
				if (root != null) this.EnableSyncNode(ref root);
			} else {
				if (root != null) this.DisableSyncNode(ref root);
			}
			// State is re-read from the document rather than assumed, so with no root element
			// nothing changes and the controls stay disabled.
			if (!this.CheckSyncEnabled()) {
				this.sendData.Enabled = false;
				this.sync = false;
				this.EnableSync.Text = multiLang["enable_sync"];
			} else {
				this.sendData.Enabled = true;
				this.EnableSync.Text = multiLang["disable_sync"];
				this.sync = true;
			}
		}

		/// <summary>
		/// Walks the whole subtree depth-first. It marks the storage root as enabled and
		/// unsynchronized, and stamps every node element's syncinfo with the value from
		/// QUABEVIK.getCurDateTime, replacing any earlier mark.
		/// </summary>
		private void EnableSyncNode(ref XmlNode cNode) {
			if (cNode.Name == "storage") {
				if (cNode.Attributes["sync"] == null) {
					XmlAttribute attr = this.mainData.CreateAttribute("sync");
					cNode.Attributes.Append(attr);
				}
				cNode.Attributes["sync"].InnerText = "enabled";
				cNode.Attributes["version"].InnerText = "1.0.1";
				if (cNode.Attributes["synchronized"] == null) {
					XmlAttribute attr = this.mainData.CreateAttribute("synchronized");
					cNode.Attributes.Append(attr);
				}
				cNode.Attributes["synchronized"].InnerText = "no";
			}
			if (cNode.Name == "node") {
				if (cNode.Attributes["syncinfo"] == null) {
					XmlAttribute attr = this.mainData.CreateAttribute("syncinfo");
					cNode.Attributes.Append(attr);
				}
				cNode.Attributes["syncinfo"].InnerText = QUABEVIK.getCurDateTime();
			}
			XmlNodeList childs = cNode.ChildNodes;
			if (childs != null) {
				foreach (XmlNode n in childs) {
					XmlNode child = n;
					this.EnableSyncNode(ref child);
				}
			}
		}

		/// <summary>
		/// Marks the storage root as disabled and unsynchronized, and removes every node element
		/// whose syncinfo is "d".
		/// </summary>
		private void DisableSyncNode(ref XmlNode cNode) {
			if (cNode.Name == "storage") {
				if (cNode.Attributes["sync"] == null) {
					XmlAttribute attr = this.mainData.CreateAttribute("sync");
					cNode.Attributes.Append(attr);
				}
				cNode.Attributes["sync"].InnerText = "disabled";
				if (cNode.Attributes["synchronized"] == null) {
					XmlAttribute attr = this.mainData.CreateAttribute("synchronized");
					cNode.Attributes.Append(attr);
				}
				cNode.Attributes["synchronized"].InnerText = "no";
			}
			XmlNodeList childs = cNode.ChildNodes;
			if (childs != null) {
				// Children are copied first because a child may remove itself from this node's
				// ChildNodes during recursion, which would disturb a live enumeration.
				ArrayList childList = new ArrayList();
				foreach (XmlNode n in childs) {
					childList.Add(n);
				}
				foreach (XmlNode n in childList) {
					XmlNode child = n;
					this.DisableSyncNode(ref child);
				}
			}
			// This runs after the children, so a removed node's subtree has already been visited
			// and its parent is still attached here.
			if (cNode.Name == "node") {
				if (cNode.Attributes["syncinfo"] == null) {
					XmlAttribute attr = this.mainData.CreateAttribute("syncinfo");
					cNode.Attributes.Append(attr);
				}
				if (cNode.Attributes["syncinfo"].InnerText == "d") {
					XmlNode p = cNode.ParentNode;
					p.RemoveChild(cNode);
				}
			}
		}

		private void sendData_Click(object sender, EventArgs e) {
			// Writes the entire document to a fixed path for the external merge, then flips the
			// buttons so that only retrieval is possible.
			this.mainData.Save("\\My Documents\\npssync.dat");
			this.retrData.Enabled = true;
			this.sendData.Enabled = false;
		}

		private void retrData_Click(object sender, EventArgs e) {
			bool unfinished = false;
			XmlDocument syncData = new XmlDocument();
			// The file is checked in a separate document first, so mainData stays untouched unless
			// the merge is marked finished.
			try {
				syncData.Load("\\My Documents\\npssync.dat");
				XmlNode sRoot = syncData.DocumentElement;
				if (sRoot.Attributes["synchronized"] != null) {
					// The merge counts as finished only when the root has a synchronized attribute
					// and eos is "yes"; a missing eos throws and lands in the catch as unfinished.
					if (sRoot.Attributes["eos"].InnerText == "yes") unfinished = false; else unfinished = true;
				} else unfinished = true;
			} catch (Exception) {
				unfinished = true;
			}
			if (unfinished)
				MessageBox.Show(multiLang["ms_not_sync"], "Nyx Password Storage", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
			else {
				// Reloads the same file into the shared document, replacing its contents.
				this.mainData.Load("\\My Documents\\npssync.dat");
				this.retrData.Enabled = false;
				try {
					File.Delete("\\My Documents\\npssync.dat");
				} catch (Exception) {}
				// Setting DialogResult on a modally shown form closes it; OnClose then sees
				// retrieval disabled and does not prompt.
				this.DialogResult = DialogResult.Yes;
			}
		}

		private void OnClose(object sender, System.ComponentModel.CancelEventArgs e) {
			// Retrieval is pending only after a send without a successful retrieve. Answering No,
			// the default button, cancels closing; Yes discards the exchange file.
			if (this.retrData.Enabled) {
				if (MessageBox.Show(multiLang["ms_not_retr"], "Nyx Password Storage", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No) e.Cancel = true;
				else
					try {
						File.Delete("\\My Documents\\npssync.dat");
					} catch (Exception) {}
			}
		}
	}
}
