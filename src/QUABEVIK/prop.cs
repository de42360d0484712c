namespace QUABEVIK
{
	/// <summary>
	/// The program's settings, read from PasswordStorage.ini and the data file, and the master
	/// password of the session.
	/// </summary>
	public class prop
	{
		public string lang = "English";
		public string path = "";
		public string file = "PasswordStorage.dat";
		public string backupPath = "";
		public string backupFile = "";
		public string password = "";
		public bool askPassAtStart = true;
		public bool backupEveryStart = false;
		public bool doubleClick = false;
		public bool showToolbar = true;
		public bool showHidden = false;
		public bool leaveIfInactive = false;
		public bool passgen_ul = false;
		public bool passgen_ll = false;
		public bool passgen_d = false;
		public bool passgen_s = false;
		public bool digitPad = false;
		public bool encryptOnlySecure = true;
		public bool syncEnabled = false;
		public short minuts = 5;
		public short passgen_length = 8;
	}
}
