/*
 * Maps integer icon ids to icon files embedded in the executing assembly and loads them on demand.
 * Each public constant, 0 to 49, names one id. getIcon switches on the id, opens the matching
 * manifest resource stream, builds a new Icon from it and returns it. It returns null when the id
 * has no case or the resource is not found. Nothing is cached, so each call reads the resource
 * again and returns a separate Icon object.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.IO;

namespace QUABEVIK
{
	/// <summary>
	/// Summary description for IconsManager.
	/// </summary>
	public class IconsManager
	{
		// available icon constants
		public const int NewItem		= 0;
		/// <summary>
		/// NewItem through Find (0 to 3) are the four icons HelpForm draws beside its command
		/// labels, in that order.
		/// </summary>
		public const int NewFolder		= 1;
		public const int EditItem		= 2;
		public const int Find			= 3;
		public const int Storage		= 4;
		public const int ClosedFolder	= 5;
		public const int OpenFolder		= 6;
		/// <summary>
		/// Web (7) through Computer (16) are the first ten entries of IconSelection's list, at
		/// positions 0 to 9.
		/// </summary>
		public const int Web			= 7;
		public const int Email			= 8;
		public const int CreditCard		= 9;
		public const int Chat			= 10;
		public const int Info			= 11;
		public const int Login			= 12;
		public const int SerialNumber	= 13;
		public const int Username		= 14;
		public const int GoldBag		= 15;
		public const int Computer		= 16;
		/// <summary>
		/// Ok through Generate (17 to 21) are left out of IconSelection's list, so its position 10
		/// holds Briefcase (22), not 17.
		/// </summary>
		public const int Ok				= 17;
		public const int Cancel			= 18;
		public const int Lock			= 19;
		public const int Unlock			= 20;
		public const int Generate		= 21;
		public const int Briefcase		= 22;
		public const int Book			= 23;
		public const int CD				= 24;
		public const int Chip			= 25;
		public const int Colors			= 26;
		public const int Database		= 27;
		public const int Doc			= 28;
		public const int Doc1			= 29;
		public const int Drive			= 30;
		public const int Event			= 31;
		public const int Exclamation	= 32;
		public const int Globophone		= 33;
		/// <summary>
		/// Help (34) is also left out there while Help2 is kept, so list positions 22 to 36
		/// correspond to ids 35 to 49.
		/// </summary>
		public const int Help			= 34;
		public const int Help2			= 35;
		public const int Info1			= 36;
		public const int Link			= 37;
		public const int Memo			= 38;
		public const int Mouse			= 39;
		public const int Palm			= 40;
		public const int Phone			= 41;
		public const int Picture		= 42;
		public const int Properties		= 43;
		public const int Run			= 44;
		public const int Save			= 45;
		public const int Star			= 46;
		public const int User2			= 47;
		public const int Web2			= 48;
		public const int Window			= 49;

		/// <summary>
		/// getIcon and the constants are static, so callers need no instance.
		/// </summary>
		public IconsManager()
		{
		}

		/// <summary>
		/// Takes one of the constants above. Any other value, including negatives and 50 or more,
		/// falls to the default case and yields null.
		/// </summary>
		public static Icon getIcon(int iconIndex)
		{
			Icon icon;
			// This is the assembly that contains this class, so the .ico files must be embedded in
			// that assembly rather than in the caller's.
			Assembly assem = Assembly.GetExecutingAssembly();
			Stream stream;
			
			switch (iconIndex)
			{
				case NewItem:
				{
					// The name is QUABEVIK, then iconres, then the file name, joined by dots. If
					// the embedded file's resource name differs, this lookup gets no stream and
					// the method returns null.
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.new.ico");	
					break;
				}
				case NewFolder:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.new_folder.ico");	
					break;
				}
				case EditItem:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.edit.ico");	
					break;
				}
				case Find:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.find.ico");	
					break;
				}
				case Storage:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.storage.ico");	
					break;
				}
				case ClosedFolder:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.closed_folder.ico");	
					break;
				}
				case OpenFolder:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.open_folder.ico");	
					break;
				}
				case Web:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.web.ico");	
					break;
				}
				case Email:
				{
					// File names need not match constant names: Email loads mail.ico, Chat loads
					// forumchat.ico and Computer loads pocket.ico.
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.mail.ico");	
					break;
				}
				case CreditCard:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.card.ico");	
					break;
				}
				case Chat:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.forumchat.ico");	
					break;
				}
				case Info:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.info.ico");	
					break;
				}
				case Login:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.login.ico");	
					break;
				}
				case SerialNumber:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.serial.ico");	
					break;
				}
				case Username:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.user.ico");	
					break;
				}
				case GoldBag:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.gold.ico");	
					break;
				}
				case Computer:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.pocket.ico");	
					break;
				}
				case Ok:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.ok.ico");	
					break;
				}
				case Cancel:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.delete.ico");	
					break;
				}
				case Lock:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.lock.ico");	
					break;
				}
				case Unlock:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.unlock.ico");	
					break;
				}
				case Generate:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.generate.ico");	
					break;
				}
				case Briefcase:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.briefcase.ico");	
					break;
				}
				case Book:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.book.ico");	
					break;
				}
				case CD:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.cd.ico");	
					break;
				}
				case Chip:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.chip.ico");	
					break;
				}
				case Colors:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.colors.ico");	
					break;
				}
				case Database:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.database.ico");	
					break;
				}
				case Doc:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.doc.ico");	
					break;
				}
				case Doc1:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.doc1.ico");	
					break;
				}
				case Drive:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.drive.ico");	
					break;
				}
				case Event:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.event.ico");	
					break;
				}
				case Exclamation:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.exclamation.ico");	
					break;
				}
				case Globophone:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.globophone.ico");	
					break;
				}
				case Help:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.help.ico");	
					break;
				}
				case Help2:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.help2.ico");	
					break;
				}
				case Info1:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.info1.ico");	
					break;
				}
				case Link:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.link.ico");	
					break;
				}
				case Memo:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.memo.ico");	
					break;
				}
				case Mouse:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.mouse.ico");	
					break;
				}
				case Palm:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.palm.ico");	
					break;
				}
				case Phone:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.phone.ico");	
					break;
				}
				case Picture:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.picture.ico");	
					break;
				}
				case Properties:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.properties.ico");	
					break;
				}
				case Run:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.run.ico");	
					break;
				}
				case Save:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.save.ico");	
					break;
				}
				case Star:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.star.ico");	
					break;
				}
				case User2:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.user2.ico");	
					break;
				}
				case Web2:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.web2.ico");	
					break;
				}
				case Window:
				{
					stream = assem.GetManifestResourceStream("QUABEVIK.iconres.window.ico");	
					break;
				}
				default:
				{
					// An id without a case gets no stream, and the null check below turns that
					// into a null icon.
					stream = null;
					break;
				}
			}
			
			if (null != stream)
			{
				// The Icon constructor reads the icon data from the stream, so closing the stream
				// on the next line does not affect the returned icon.
				icon = new Icon(stream);
				stream.Close();
			}
			else
			{
				// Callers must check for null; HelpForm leaves the picture box empty in that case.
				icon = null;
			}

			// A new Icon is made on each call and not kept here, so the caller holds the only
			// reference.
			return icon;
		}
	}
}
