/*
 * A TreeView that fills nodes on demand: when a node's only child is a "[fake]" placeholder,
 * expanding it is cancelled and the node is reported through DCEvent instead. When plus/minus
 * glyphs are hidden, expanding a node gives its childless children a placeholder, so they can be
 * reported in turn.
 */
using System;
using System.Windows.Forms;

namespace QUABEVIK
{
	//	================================================================================================================
	public class DblClckArgs : EventArgs
	{
		public TreeNode	Node;
	}
	//	================================================================================================================
	public class DblClkTree : TreeView
	{
		TreeNode selNode = null;

		public event DblClckHandler DCEvent;
		protected virtual void OnDCEvent(DblClckArgs e)
		{
			DCEvent(this, e);
		}
		//--------------------------------------------
		protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
		{
			base.OnBeforeExpand(e);
			
			// Cancelling leaves the placeholder in place, so the DCEvent handler must replace it.
			if (e.Node.Nodes.Count == 1 && e.Node.Nodes[0].Text == "[fake]")
			{
				e.Cancel = true;
				selNode = e.Node;
				DblClckArgs args = new DblClckArgs();
				args.Node = e.Node;
				OnDCEvent(args);
			}
			if (e.Node.Nodes.Count > 0)
			{
				if(!ShowPlusMinus)
				{
					foreach(TreeNode subNode in e.Node.Nodes)
					{
						// Skips the storage root, placeholders, nodes whose two image indices
						// differ, and nodes that already have children.
						if(subNode.Text!="Evlatia Password Storage")
						if(subNode.Text!="[fake]")
							if(subNode.ImageIndex ==subNode.SelectedImageIndex)
							if(subNode.Nodes.Count==0)
							{
								TreeNode fake = new TreeNode("[fake]");
								subNode.Nodes.Add(fake);
							}
					}
				}
			}
		}
		//--------------------------------------------
	}
}
//	================================================================================================================
