/*
 * Checks single rules directly on the dialogs, images and helpers, without a loaded window. It
 * covers how the settings dialog derives and clamps sizes and typed values, how an image keeps its
 * committed points, which workspace lines are read, and how a point is located against a
 * triangle's two edges. Private handlers and methods are reached through reflection, so renaming
 * them breaks these tests.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Mgc;
using Xunit;
using MorphForm = Morph.Morph;

namespace Morph.Tests
{
	/// <summary>
	/// The rules that the jobs rest on: the settings dialog's values, the point lists, the
	/// workspace format and the triangle coordinates of the warp.
	/// </summary>
	public class RuleTests
	{
		[Fact]
		public void SettingsSize_OriginalIsUnclampedScaledIsPercentFixedIsTheBox()
		{
			using (SettingsDlg dlg = new SettingsDlg())
			{
				dlg.ImageWidth = 640;
				dlg.ImageHeight = 5000;
				Assert.Equal(new[] { 640, 5000 }, new[] { dlg.ImageWidth, dlg.ImageHeight });

				dlg.ScaleButtonToShow = 1;
				dlg.ScaleValue = 50;
				// Percent mode scales both sides, so 640 and 5000 at 50 give 320 and 2500.
				Assert.Equal(new[] { 320, 2500 }, new[] { dlg.ImageWidth, dlg.ImageHeight });

				dlg.ScaleButtonToShow = 2;
				dlg.ImageHeight = 5000;
				// Fixed mode clamps the height to 4096, while the original mode kept 5000 as set.
				Assert.Equal(4096, dlg.ImageHeight);
			}
		}

		[Fact]
		public void SettingsTypedValues_AreCommittedOrReplaced()
		{
			using (SettingsDlg dlg = new SettingsDlg())
			{
				TextBox frames = Ui.Get<TextBox>(dlg, "textBoxNumImages");
				// Invoking the private Leave handler directly runs the same commit as the box
				// losing focus.
				MethodInfo leave = typeof(SettingsDlg).GetMethod("textBoxNumImages_Leave", BindingFlags.Instance | BindingFlags.NonPublic);
				frames.Text = "7";
				leave.Invoke(dlg, new object[] { frames, EventArgs.Empty });
				Assert.Equal(7, dlg.NumImagesToCreate);
				frames.Text = "99";
				// 99 is rejected and the last good value, 7, is put back.
				leave.Invoke(dlg, new object[] { frames, EventArgs.Empty });
				Assert.Equal("7", frames.Text);
				frames.Text = "many";
				leave.Invoke(dlg, new object[] { frames, EventArgs.Empty });
				// Text that is not a number is replaced by 10.
				Assert.Equal("10", frames.Text);

				Ui.Get<TextBox>(dlg, "textBoxImageCounter").Text = "x";
				// Counter text that is not a number reads as 0, and a JPEG quality of 5 is raised
				// to 10.
				Assert.Equal(0, dlg.ImageNumber);
				dlg.JpgQuality = 5;
				Assert.Equal(10, dlg.JpgQuality);
			}
		}

		[Fact]
		public void Points_CommitOnceAndReadPastTheEndAsEmpty()
		{
			using (MorphImage image = new MorphImage(0))
			{
				image.Init();
				image.SetPointAbsolute(new Point(3, 4));
				image.CommitPoint();
				// A second commit with no edit point adds nothing.
				image.CommitPoint();
				Assert.Equal(1, image.GetNumPoints());
				Assert.False(image.EditPointExists());
				// Reading past the last point gives Point.Empty rather than throwing.
				Assert.Equal(Point.Empty, image.GetPoint(1));
			}
		}

		[Fact]
		public void Workspace_SkipsCommentsAndBlankLines()
		{
			string dir = Ui.TempDir();
			try
			{
				string src = Ui.Picture(dir, "a.pic", 8, 8, Color.Red);
				string wsp = Path.Combine(dir, "w.wsp");
				// Lines starting with # and blank lines are skipped, and a trailing # note on a
				// pair line is ignored. Each p line gives its first two numbers to the source and
				// its last two to the target.
				File.WriteAllLines(wsp, new[] { "# note", "", "SourceFile|" + src, "DestinationFile|" + src,
					"p|1|2|3|4 # first", "#p|9|9|9|9", "p|5|6|7|8" });
				using (MorphImage a = new MorphImage(0))
				using (MorphImage b = new MorphImage(1))
				{
					a.Init();
					b.Init();
					Assert.True(new WorkspaceData().LoadWorkspace(wsp, a, b));
					Assert.Equal(new object[] { new Point(1, 2), new Point(5, 6) }, a.mPointArray.ToArray());
					Assert.Equal(new object[] { new Point(3, 4), new Point(7, 8) }, b.mPointArray.ToArray());
				}
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}

		static Vector2 V(double x, double y)
		{
			Vector2 v = new Vector2();
			v.x = x;
			v.y = y;
			return v;
		}

		[Fact]
		public void RelativePosition_SolvesBothEdgeDirections()
		{
			MethodInfo find = typeof(MorphForm).GetMethod("FindRelativePointPosition", BindingFlags.Instance | BindingFlags.NonPublic);
			using (MorphForm form = new MorphForm())
			{
				// The first edge of the first triangle is horizontal, then vertical.
				foreach (Vector2[] triangle in new[] { new[] { V(0, 0), V(10, 0), V(0, 10) }, new[] { V(0, 0), V(0, 10), V(10, 0) } })
				{
					Delaunay2D del = new Delaunay2D(triangle);
					// The vertex order is set by hand, so the direction of each edge from vertex 0
					// is known.
					del.m_akTriangle[0].m_aiVertex = new[] { 0, 1, 2 };
					// The query point is half the first edge plus a fifth of the second, so the
					// out arguments must come back as 0.5 and 0.2, whichever edge is horizontal.
					object[] args = { del, 0, triangle[1].x / 2 + triangle[2].x / 5, triangle[1].y / 2 + triangle[2].y / 5, 0.0, 0.0 };
					find.Invoke(form, args);
					Assert.Equal(0.5, (double)args[4], 9);
					Assert.Equal(0.2, (double)args[5], 9);
				}
			}
		}
	}
}
