using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using MorphForm = Morph.Morph;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Morph.Tests
{
	/// <summary>
	/// Drives the main form as a user does: menus, toolbar, mouse clicks, and the modal dialogs
	/// they open, answered from a timer that ticks inside the dialog's own message loop.
	/// </summary>
	static class Ui
	{
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

		public static T Get<T>(object o, string field)
		{
			return (T)o.GetType().GetField(field, Any).GetValue(o);
		}

		public static void Menu(MorphForm form, string text)
		{
			foreach (MenuItem top in form.Menu.MenuItems)
			{
				if (top.Text == text)
				{
					top.PerformClick();
					return;
				}
				foreach (MenuItem item in top.MenuItems)
				{
					if (item.Text == text)
					{
						item.PerformClick();
						return;
					}
				}
			}
			throw new ArgumentException("no menu item " + text);
		}

		public static void Tool(MorphForm form, string text)
		{
			ToolBar bar = Get<ToolBar>(form, "toolBar");
			foreach (ToolBarButton button in bar.Buttons)
			{
				if (button.Text == text)
				{
					typeof(ToolBar).GetMethod("OnButtonClick", Any).Invoke(bar, new object[] { new ToolBarButtonClickEventArgs(button) });
					return;
				}
			}
			throw new ArgumentException("no tool " + text);
		}

		public static void Mouse(MorphImage image, MouseButtons button, int x, int y)
		{
			typeof(Control).GetMethod("OnMouseDown", Any).Invoke(image, new object[] { new MouseEventArgs(button, 1, x, y, 0) });
		}

		public static MorphImage Source(MorphForm form) { return Get<MorphImage>(form, "pictureBox1"); }
		public static MorphImage Target(MorphForm form) { return Get<MorphImage>(form, "pictureBox2"); }

		public static List<string> Pairs(MorphForm form)
		{
			List<string> lines = new List<string>();
			foreach (object line in Get<ListBox>(form, "listBox1").Items)
				lines.Add(line.ToString());
			return lines;
		}

		/// <summary>
		/// Runs open, answering each modal dialog it shows, in order, with the next answer.
		/// </summary>
		public static void Answer(Action open, params Action<Form>[] answers)
		{
			Queue<Action<Form>> pending = new Queue<Action<Form>>(answers);
			HashSet<Form> answered = new HashSet<Form>();
			Exception failure = null;
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form dialog in Application.OpenForms)
				{
					if (dialog.Modal && dialog.Visible && !answered.Contains(dialog) && pending.Count > 0)
					{
						answered.Add(dialog);
						try { pending.Dequeue()(dialog); }
						catch (Exception ex) { failure = ex; dialog.DialogResult = DialogResult.Cancel; }
						return;
					}
				}
			};
			timer.Start();
			try { open(); }
			finally { timer.Dispose(); }
			if (failure != null)
				throw failure;
			Assert.Empty(pending);
		}

		public static Action<Form> Press(string text)
		{
			return dialog => FindButton(dialog, text).PerformClick();
		}

		/// <summary>
		/// Types a path into a file dialog's name box, which has the focus, and presses its button.
		/// </summary>
		public static Action<Form> File(string path, string button)
		{
			return dialog =>
			{
				dialog.ActiveControl.Text = path;
				FindButton(dialog, button).PerformClick();
			};
		}

		public static Button FindButton(Control parent, string text)
		{
			foreach (Control c in parent.Controls)
			{
				if (c is Button && c.Text.Replace("&", "") == text)
					return (Button)c;
				Button inner = FindButton(c, text);
				if (inner != null)
					return inner;
			}
			return null;
		}

		/// <summary>
		/// Writes a PNG under a name that Mono's file dialog does not take for an image: it makes
		/// thumbnails of images on another thread, and can deadlock when closed meanwhile.
		/// </summary>
		public static string Picture(string dir, string name, int width, int height, Color color)
		{
			string path = Path.Combine(dir, name);
			using (Bitmap bitmap = new Bitmap(width, height))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
					g.Clear(color);
				bitmap.Save(path, ImageFormat.Png);
			}
			return path;
		}

		public static string TempDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "morph-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		/// <summary>
		/// Opens the form's file dialogs in dir, so none starts in a folder that an earlier test
		/// removed.
		/// </summary>
		public static MorphForm Shown(MorphForm form, string dir)
		{
			foreach (FieldInfo field in typeof(MorphForm).GetFields(Any))
			{
				if (typeof(FileDialog).IsAssignableFrom(field.FieldType))
					((FileDialog)field.GetValue(form)).InitialDirectory = dir;
			}
			form.Show();
			return form;
		}

		/// <summary>
		/// A shown main window with a 40x30 red source and a 20x10 blue target loaded.
		/// </summary>
		public static MorphForm Loaded(string dir)
		{
			MorphForm form = Shown(new MorphForm(), dir);
			string src = Picture(dir, "src.pic", 40, 30, Color.Red);
			string dst = Picture(dir, "dst.pic", 20, 10, Color.Blue);
			Answer(() => Menu(form, "Load Source Image"), File(src, "Open"));
			Answer(() => Menu(form, "Load Target Image"), File(dst, "Open"));
			return form;
		}
	}
}
