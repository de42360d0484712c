// Stand-in for Microsoft.WindowsCE.Forms.InputPanel, the Pocket PC's soft keyboard. Off the
// device there is no soft keyboard, so it only keeps the Enabled state that the forms set.
namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel
	{
		private bool enabled;

		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}
	}
}
