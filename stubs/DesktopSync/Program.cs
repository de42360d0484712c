// Stand-in for the desktop side of synchronization, the PC program that the device hands its
// data to. It does not merge anything: it marks the npssync.dat the device sent as done, as
// Synchro's retrieve checks it (on its root: synchronized, and eos="yes").
// Run it after "Send data": mono DesktopSync.exe [file], the file being "/My Documents/npssync.dat"
// when none is named.
using System.Xml;

namespace DesktopSync
{
	public class Program
	{
		public static void Main(string[] args)
		{
			string fileName = (args.Length > 0) ? args[0] : "/My Documents/npssync.dat";
			XmlDocument doc = new XmlDocument();
			doc.Load(fileName);
			XmlElement root = doc.DocumentElement;
			root.SetAttribute("synchronized", "yes");
			root.SetAttribute("eos", "yes");
			doc.Save(fileName);
		}
	}
}
