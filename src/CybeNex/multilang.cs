namespace CybeNex
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Reflection;
	using System.Text;

	/// <summary>
	/// Translation tables. English is embedded as "<resourceNamespace>.english.lng"; each *.lng
	/// file in the folder adds a language, named after its file ("Russian" for russian.lng). A
	/// table holds one key=value a line, UTF-8. A key the current language lacks falls back to
	/// English, and a key English lacks too comes back as the key itself.
	/// </summary>
	public class multilang
	{
		private string folder;
		private Hashtable english;
		private Hashtable current;
		private string language;

		public multilang(string resourceNamespace, string folder)
		{
			this.folder = folder;
			Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceNamespace + ".english.lng");
			english = ReadTable(new StreamReader(stream, Encoding.UTF8));
			current = english;
			language = "English";
		}

		public string this[string key]
		{
			get
			{
				if(current.ContainsKey(key))
				{
					return (string)current[key];
				}
				if(english.ContainsKey(key))
				{
					return (string)english[key];
				}
				return key;
			}
		}

		/// <summary>
		/// English first, then the languages found in the folder, in name order.
		/// </summary>
		public string[] AvailableLanguages()
		{
			ArrayList names = new ArrayList();
			foreach(string file in Directory.GetFiles(folder, "*.lng"))
			{
				string name = Path.GetFileNameWithoutExtension(file);
				name = name.Substring(0, 1).ToUpper() + name.Substring(1).ToLower();
				if(name != "English")
				{
					names.Add(name);
				}
			}
			names.Sort();
			names.Insert(0, "English");
			return (string[])names.ToArray(typeof(string));
		}

		/// <summary>
		/// A name without a file in the folder leaves English in use.
		/// </summary>
		public void SetLanguage(string name)
		{
			string fileName = Path.Combine(folder, name.ToLower() + ".lng");
			current = english;
			language = "English";
			if(name != "English" && File.Exists(fileName))
			{
				current = ReadTable(new StreamReader(fileName, Encoding.UTF8));
				language = name;
			}
		}

		public string GetLanguage()
		{
			return language;
		}

		private static Hashtable ReadTable(StreamReader reader)
		{
			Hashtable table = new Hashtable();
			string line;
			while((line = reader.ReadLine()) != null)
			{
				int split = line.IndexOf('=');
				if(split > 0)
				{
					table[line.Substring(0, split).Trim()] = line.Substring(split + 1);
				}
			}
			reader.Close();
			return table;
		}
	}
}
