namespace CybeNex
{
	/// <summary>
	/// Puts text on the clipboard, over the Windows Forms clipboard.
	/// </summary>
	public class ClipBoard
	{
		/// <summary>
		/// An empty text is put there too; it does not throw as Clipboard.SetText would.
		/// </summary>
		public static void SetClipboardText(string text)
		{
			System.Windows.Forms.Clipboard.SetDataObject(text, true);
		}
	}
}
