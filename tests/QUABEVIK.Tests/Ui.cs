using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace QUABEVIK.Tests
{
	/// <summary>
	/// Drives the program as a person does: its dialogs are modal, so a Windows Forms timer
	/// answers each one as it opens, in the order the test gives. Everything runs on a thread of
	/// its own, so an Application.Exit of the program ends only that test's forms.
	/// </summary>
	public class Ui
	{
		public static readonly string ExeFolder = Path.GetDirectoryName(typeof(QUABEVIK).Assembly.Location);
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "quabevik-" + Guid.NewGuid().ToString("N"));
		public readonly ArrayList Messages = new ArrayList();
		public QUABEVIK Main;
		private ArrayList steps = new ArrayList();
		private System.Windows.Forms.Timer timer;
		private DateTime lastStep;
		private string failure;
		private static string answerError;

		/// <summary>
		/// Starts from a clean machine: no settings, language files or autobackup beside the exe,
		/// English in the registry unless language is null.
		/// </summary>
		public Ui(string language = "English")
		{
			foreach(string file in Directory.GetFiles(ExeFolder))
			{
				if(file.EndsWith(".ini") || file.EndsWith(".lng") || file.EndsWith(".datb"))
				{
					System.IO.File.Delete(file);
				}
			}
			Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree("Software\\QUABEVIK", false);
			if(language != null)
			{
				CybeNex.Registry.CreateValueString("QUABEVIK", "Language", language);
			}
			Directory.CreateDirectory(Dir);
		}

		public string DataFile { get { return Path.Combine(Dir, "t.dat"); } }

		/// <summary>
		/// Points PasswordStorage.ini at Dir/t.dat; settings it lacks get their defaults.
		/// </summary>
		public void WriteSettings(string extra = "")
		{
			System.IO.File.WriteAllText(Path.Combine(ExeFolder, "PasswordStorage.ini"), "<property><path>" + Dir + "</path><file>t.dat</file><count>1</count>" + extra + "</property>");
		}

		/// <summary>
		/// Runs body on its own thread with the given dialog answers and fails with the first
		/// failure on the way: an exception, an unanswered dialog or an answer left unused.
		/// </summary>
		public void Run(Action body, params Func<Form, bool>[] answers)
		{
			Exception error = null;
			Thread thread = new Thread(delegate()
			{
				try
				{
					answerError = null;
					timer = new System.Windows.Forms.Timer();
					timer.Interval = 50;
					timer.Tick += Tick;
					Expect(answers);
					body();
					if(Main != null && !Main.IsDisposed)
					{
						Main.Dispose();
					}
					timer.Dispose();
				}
				catch(Exception e)
				{
					error = e;
				}
			});
			thread.Start();
			thread.Join();
			if(error != null && failure == null)
			{
				throw new Exception("The run failed", error);
			}
			Assert.True(answerError == null, answerError);
			Assert.True(failure == null, failure);
			Assert.True(steps.Count == 0, steps.Count + " answers left unused");
		}

		/// <summary>
		/// Queues more answers, for dialogs that the next call opens.
		/// </summary>
		public void Expect(params Func<Form, bool>[] answers)
		{
			foreach(Func<Form, bool> answer in answers)
			{
				steps.Add(answer);
			}
			lastStep = DateTime.Now;
			timer.Start();
		}

		private void Tick(object sender, EventArgs e)
		{
			Form top = null;
			foreach(Form f in Application.OpenForms)
			{
				if(f.Visible && f.Modal)
				{
					top = f;
				}
			}
			if(top == null && steps.Count > 0 && DateTime.Now - lastStep > TimeSpan.FromSeconds(60))
			{
				// A stalled loop with no dialog to answer cannot be ended from here.
				Console.Error.WriteLine("Stalled with " + steps.Count + " answers left");
				Environment.Exit(1);
			}
			// An answer acts after its tick, so the next waits until it has.
			if(top == null || DateTime.Now - lastStep < TimeSpan.FromMilliseconds(300))
			{
				return;
			}
			if(steps.Count > 0)
			{
				Func<Form, bool> answer = (Func<Form, bool>)steps[0];
				steps.RemoveAt(0);
				if(answer(top))
				{
					lastStep = DateTime.Now;
					return;
				}
				steps.Insert(0, answer);
			}
			if(DateTime.Now - lastStep > TimeSpan.FromSeconds(20))
			{
				// Unanswered: note it and close the dialog, so the run can end.
				if(failure == null)
				{
					failure = "No answer for " + top.GetType().Name + " " + Text(top) + " after " + string.Join(" / ", (string[])Messages.ToArray(typeof(string)));
				}
				top.DialogResult = DialogResult.Cancel;
			}
		}

		/// <summary>
		/// Starts the program as Main does, answering its start dialogs.
		/// </summary>
		public void Start(params Func<Form, bool>[] answers)
		{
			Expect(answers);
			Main = new QUABEVIK();
			Main.Show();
		}

		public static object Get(object o, string field)
		{
			return o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
		}

		public static object Call(object o, string method, params object[] args)
		{
			foreach(MethodInfo m in o.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic))
			{
				if(m.Name == method && m.DeclaringType == o.GetType() && m.GetParameters().Length == args.Length)
				{
					return m.Invoke(o, args);
				}
			}
			throw new MissingMethodException(o.GetType().Name, method);
		}

		public void Menu(string item)
		{
			((MenuItem)Get(Main, item)).PerformClick();
		}

		public TreeView Tree
		{
			get { return (TreeView)Get(Main, "StorageTree"); }
		}

		/// <summary>
		/// Selects the first tree node with this text.
		/// </summary>
		public TreeNode Select(string text)
		{
			Call(Main, "SelectFoundItem", text);
			Assert.Equal(text, Tree.SelectedNode.Text);
			return Tree.SelectedNode;
		}

		public static XmlDocument Load(string file)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			return doc;
		}

		/// <summary>
		/// Decrypts a stored text with the password; it must decrypt.
		/// </summary>
		public static string Decrypt(string cipher, string password)
		{
			string plain = "";
			BlowfishLibrary.BlowFish bf = new BlowfishLibrary.BlowFish();
			bf.SetPassword(password);
			Assert.Equal(1, bf.DecryptStr(ref cipher, ref plain));
			return plain;
		}

		public XmlDocument Data()
		{
			return Load(DataFile);
		}

		/// <summary>
		/// The text of a message box, or the title of another form.
		/// </summary>
		public static string Text(Form f)
		{
			FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
			return (text != null) ? (string)text.GetValue(f) : f.Text;
		}

		/// <summary>
		/// Answers a message box, keeping its text in Messages.
		/// </summary>
		public Func<Form, bool> Message(DialogResult answer = DialogResult.OK)
		{
			return delegate(Form f)
			{
				if(f.GetType().Name != "MessageBoxForm")
				{
					return false;
				}
				Messages.Add(Text(f));
				Later(f, delegate() { f.DialogResult = answer; });
				return true;
			};
		}

		/// <summary>
		/// Answers a form of type T: act fills it, then it closes with the given result.
		/// </summary>
		public static Func<Form, bool> On<T>(Action<T> act, DialogResult result = DialogResult.OK) where T : Form
		{
			return delegate(Form f)
			{
				if(!(f is T))
				{
					return false;
				}
				Later(f, delegate()
				{
					act((T)f);
					if(f.Visible && result != DialogResult.None)
					{
						f.DialogResult = result;
					}
				});
				return true;
			};
		}

		/// <summary>
		/// Runs an answer after the tick, from the dialog's own loop: what it opens is answered by
		/// later ticks.
		/// </summary>
		private static void Later(Form f, MethodInvoker act)
		{
			f.BeginInvoke((MethodInvoker)delegate()
			{
				try
				{
					act();
				}
				catch(Exception e)
				{
					answerError = e.ToString();
				}
			});
		}

		public static void Press(object f, string button)
		{
			((Button)Get(f, button)).PerformClick();
		}

		public static void Set(object f, string field, string text)
		{
			((Control)Get(f, field)).Text = text;
		}

		/// <summary>
		/// Answers enpass with a password, and the same confirmation in mode 1.
		/// </summary>
		public static Func<Form, bool> Password(string password)
		{
			return On<enpass>(delegate(enpass f)
			{
				Set(f, "textBoxPass", password);
				Set(f, "textBoxPass2", password);
			});
		}

		/// <summary>
		/// Answers sdir with a folder and a file name.
		/// </summary>
		public static Func<Form, bool> File(string folder, string file)
		{
			return On<CybeNex.sdir>(delegate(CybeNex.sdir f)
			{
				Assert.Same(Get(f, "fileBox"), f.ActiveControl);
				Set(f, "pathBox", folder);
				f.SelectedFile = file;
				Press(f, "okButton");
			}, DialogResult.None);
		}

		/// <summary>
		/// Opens a new store in Dir with this password.
		/// </summary>
		public void Open(string password = "secret")
		{
			WriteSettings();
			Start(Password(password));
		}
	}
}
