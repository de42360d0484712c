/*
 * Declares the event handler delegates for backup and double-click events.
 */
namespace QUABEVIK
{
	using System.Windows.Forms;

	public delegate void BackupHandler(object sender, BackupArgs e);
	public delegate void DblClckHandler(object sender, DblClckArgs e);
}
