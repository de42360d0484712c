namespace QUABEVIK
{
	using System.Collections;

	/// <summary>
	/// One item or folder (ItemType -1) as the edit form and the storage exchange it. Fields are
	/// read and written as this[i, "Label"], this[i, "Text"] and this[i, "Secure"] ("true" or
	/// "false"); writing index CurCount, or raising CurCount, adds fields. CurCount is the number
	/// of fields.
	/// </summary>
	public class PSItem
	{
		public string Name = "";
		public int ItemType = 0;
		public string Memo = "";
		public bool SecureMemo = false;
		private ArrayList fields = new ArrayList();

		public int CurCount
		{
			get { return fields.Count; }
			set
			{
				while(fields.Count < value)
				{
					fields.Add(new Hashtable());
				}
			}
		}

		public string this[int i, string field]
		{
			get
			{
				string value = (string)((Hashtable)fields[i])[field];
				return (value == null) ? "" : value;
			}
			set
			{
				if(i >= fields.Count)
				{
					CurCount = i + 1;
				}
				((Hashtable)fields[i])[field] = value;
			}
		}
	}
}
