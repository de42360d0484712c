namespace CybeNex
{
	/// <summary>
	/// String values under HKEY_CURRENT_USER\Software\key, over Microsoft.Win32.Registry.
	/// </summary>
	public class Registry
	{
		/// <summary>
		/// Returns 0 and sets value when the value is found, otherwise 1 and leaves value alone.
		/// </summary>
		public static int GetStringValue(string key, string name, ref string value)
		{
			Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\" + key);
			if(rk == null)
			{
				return 1;
			}
			object found = rk.GetValue(name);
			rk.Close();
			if(found == null)
			{
				return 1;
			}
			value = found.ToString();
			return 0;
		}

		public static void CreateKey(string key)
		{
			Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\" + key).Close();
		}

		public static void CreateValueString(string key, string name, string value)
		{
			Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\" + key);
			rk.SetValue(name, value);
			rk.Close();
		}
	}
}
