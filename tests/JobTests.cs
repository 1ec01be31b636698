/*
 * Drives the main window through whole user tasks, one fact per task: starting up, loading images,
 * placing, highlighting, deleting and reverting point pairs, swapping sides, saving and loading
 * workspaces, morphing to JPEG and GIF frames, the About box, exiting and resizing. xUnit builds a
 * new instance for every fact, so each test gets its own temporary directory and starts and ends
 * with morph.ini removed from the local user data path. Most tests begin from Ui.Loaded, whose
 * pair list is the four image corners. The handlers passed to Ui.Answer follow the order in which
 * the dialogs are expected to open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using MorphForm = Morph.Morph;

namespace Morph.Tests
{
	/// <summary>
	/// One test for each job of the program, driven through the main window.
	/// </summary>
	public class JobTests : IDisposable
	{
		/// <summary>
		/// Created again for every test, and removed with everything written into it in Dispose.
		/// </summary>
		readonly string dir = Ui.TempDir();
		/// <summary>
		/// The settings file the window reads at start. The tests read and write it directly to
		/// check what was persisted.
		/// </summary>
		readonly string ini = Path.Combine(Application.LocalUserAppDataPath, "morph.ini");
		// The four corner pairs listed after loading the 40x30 source and the 20x10 target.
		static readonly string[] Corners = { "0 / 0 = 0 / 0", "39 / 0 = 19 / 0", "0 / 29 = 0 / 9", "39 / 29 = 19 / 9" };

		public JobTests()
		{
			// Deleting it first means every test starts from default settings, such as the ten
			// frames checked at start.
			File.Delete(ini);
		}

		public void Dispose()
		{
			// Removed again so that a later test never inherits counters or paths saved here.
			File.Delete(ini);
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// Adds a fifth pair at the centre of both images. A left click sets an edit point in each
		/// image, then a right click on the target commits the pair; a commit needs a point in both
		/// images.
		/// </summary>
		static void AddMiddlePair(MorphForm form)
		{
			MorphImage src = Ui.Source(form), dst = Ui.Target(form);
			Ui.Mouse(src, MouseButtons.Left, src.Width / 2, src.Height / 2);
			Ui.Mouse(dst, MouseButtons.Left, dst.Width / 2, dst.Height / 2);
			Ui.Mouse(dst, MouseButtons.Right, 0, 0);
		}

		[Fact]
		public void Start_OpensTheMainWindowAndReadsMorphIni()
		{
			using (MorphForm form = new MorphForm())
			{
				form.Show();
				// The toolbar holds a separator between Delete and Revert, and its missing text is
				// read as an empty string.
				Assert.Equal(new[] { "File", "About" }, form.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
				Assert.Equal(new[] { "Commit", "Delete", "", "Revert", "Morph" },
					Ui.Get<ToolBar>(form, "toolBar").Buttons.Cast<ToolBarButton>().Select(b => b.Text ?? ""));
				Assert.Equal(2, Ui.Get<Panel>(form, "panel1").Controls.OfType<MorphImage>().Count());
				Assert.Empty(Ui.Pairs(form));
				// Ten frames is the default when morph.ini is absent, which the constructor
				// guarantees.
				Assert.Equal(10, Ui.Get<TransformationSettings>(form, "ts").NumImagesToCreate);
			}

			// A second window must pick up a counter saved between runs. The value 7 differs from
			// the default, so the read is visible.
			TransformationSettings saved = TransformationSettings.Open(ini);
			saved.ImageCounter = 7;
			saved.Save();
			using (MorphForm form = new MorphForm())
				Assert.Equal(7, Ui.Get<TransformationSettings>(form, "ts").ImageCounter);
		}

		[Fact]
		public void LoadImage_FitsItsHalfAndListsTheCorners()
		{
			using (MorphForm form = Ui.Loaded(dir))
			{
				MorphImage src = Ui.Source(form), dst = Ui.Target(form);
				Rectangle panel = Ui.Get<Panel>(form, "panel1").ClientRectangle;
				Assert.Equal(new Size(40, 30), src.Image.Size);
				// The source is fitted into the left half of the panel, keeping its aspect. It
				// fills either the half width or the full height and never overflows, losing at
				// most one pixel to rounding.
				Assert.InRange(Math.Min(panel.Width / 2 - src.Width, panel.Height - src.Height), 0, 1);
				// The target starts in the right half of the panel.
				Assert.InRange(dst.Left, panel.Width / 2, panel.Width);
				Assert.Equal(Corners, Ui.Pairs(form));
			}
		}

		[Fact]
		public void PlacePair_CommitsOnlyWhenBothImagesHaveAPoint()
		{
			using (MorphForm form = Ui.Loaded(dir))
			{
				MorphImage src = Ui.Source(form), dst = Ui.Target(form);
				Ui.Mouse(src, MouseButtons.Left, src.Width / 2, src.Height / 3);
				Assert.True(src.EditPointExists());
				Assert.False(dst.EditPointExists());
				// A right click while only the source has a point leaves the list at the four
				// corners.
				Ui.Mouse(src, MouseButtons.Right, 0, 0);
				Assert.Equal(4, Ui.Pairs(form).Count);

				Ui.Mouse(dst, MouseButtons.Left, dst.Width / 4, dst.Height / 2);
				Ui.Tool(form, "Commit");
				// Pair texts are in image coordinates: the control offset is scaled by image size
				// over control size with integer division. For example, a click at x=100 on a
				// 200-wide control showing the 40-wide source gives 100*40/200 = 20.
				string expected = (src.Width / 2 * 40 / src.Width) + " / " + (src.Height / 3 * 30 / src.Height) + " = "
					+ (dst.Width / 4 * 20 / dst.Width) + " / " + (dst.Height / 2 * 10 / dst.Height);
				Assert.Equal(expected, Ui.Pairs(form)[4]);
				// Committing consumes both edit points.
				Assert.False(src.EditPointExists() || dst.EditPointExists());
			}
		}

		[Fact]
		public void HighlightPair_MarksItRedInBothImages()
		{
			using (MorphForm form = Ui.Loaded(dir))
			{
				AddMiddlePair(form);
				// Index 4 is the pair just added after the four corners.
				Ui.Get<ListBox>(form, "listBox1").SelectedIndex = 4;
				foreach (MorphImage image in new[] { Ui.Source(form), Ui.Target(form) })
				{
					using (Bitmap shot = new Bitmap(image.Width, image.Height))
					{
						image.DrawToBitmap(shot, new Rectangle(0, 0, image.Width, image.Height));
						Point p = image.PointImageToPb(image.GetPoint(4));
						// The pixel checked is two to the right of the pair's point, mapped from
						// image to control coordinates, so it tests the drawn highlight.
						Assert.Equal(Color.Red.ToArgb(), shot.GetPixel(p.X + 2, p.Y).ToArgb());
					}
				}
			}
		}

		[Fact]
		public void DeletePair_LeavesBothImagesAndTheList()
		{
			using (MorphForm form = Ui.Loaded(dir))
			{
				// Index 1 is the second corner, 39 / 0 = 19 / 0. Removing it must shrink both
				// point lists in step with the list box.
				Ui.Get<ListBox>(form, "listBox1").SelectedIndex = 1;
				Ui.Tool(form, "Delete");
				Assert.Equal(new[] { "0 / 0 = 0 / 0", "0 / 29 = 0 / 9", "39 / 29 = 19 / 9" }, Ui.Pairs(form));
				Assert.Equal(3, Ui.Source(form).GetNumPoints());
				Assert.Equal(3, Ui.Target(form).GetNumPoints());
			}
		}

		[Fact]
		public void Revert_AsksFirstThenRestoresTheCorners()
		{
			using (MorphForm form = Ui.Loaded(dir))
			{
				AddMiddlePair(form);
				// Answering No to the confirmation keeps the added pair.
				Ui.Answer(() => Ui.Tool(form, "Revert"), Ui.Press("No"));
				Assert.Equal(5, Ui.Pairs(form).Count);
				Ui.Answer(() => Ui.Tool(form, "Revert"), Ui.Press("Yes"));
				Assert.Equal(Corners, Ui.Pairs(form));
			}
		}

		[Fact]
		public void Swap_ChangesSidesAndAClickGoesToTheImageClicked()
		{
			using (MorphForm form = Ui.Loaded(dir))
			{
				MorphImage red = Ui.Source(form), blue = Ui.Target(form);
				Ui.Menu(form, "Swap Source and Target");
				Assert.Same(blue, Ui.Source(form));
				Assert.True(blue.Left < red.Left);
				// Swapping also exchanges the sides within each pair text: the second corner, 39 /
				// 0 = 19 / 0, becomes 19 / 0 = 39 / 0.
				Assert.Equal("19 / 0 = 39 / 0", Ui.Pairs(form)[1]);

				// A click is routed by the control that was clicked, not by the side it held
				// before the swap.
				Ui.Mouse(blue, MouseButtons.Left, 1, 1);
				Assert.True(blue.EditPointExists());
				Assert.False(red.EditPointExists());
			}
		}

		[Fact]
		public void Workspace_SavedAndLoadedRestoresImagesAndPairs()
		{
			string wsp = Path.Combine(dir, "work.wsp");
			List<string> pairs;
			using (MorphForm form = Ui.Loaded(dir))
			{
				AddMiddlePair(form);
				// Saving names the window after the workspace file.
				Ui.Answer(() => Ui.Menu(form, "Save Workspace"), Ui.File(wsp, "Save"));
				Assert.Equal(wsp, form.Text);
				pairs = Ui.Pairs(form);
			}
			// A fresh window with nothing loaded shows that the pairs and the 20x10 target come
			// from the file alone.
			using (MorphForm form = Ui.Shown(new MorphForm(), dir))
			{
				Ui.Answer(() => Ui.Menu(form, "Load Workspace"), Ui.File(wsp, "Open"));
				Assert.Equal(wsp, form.Text);
				Assert.Equal(pairs, Ui.Pairs(form));
				Assert.Equal(new Size(20, 10), Ui.Target(form).Image.Size);
			}
		}

		/// <summary>
		/// Samples the centre pixel of a written frame, where the middle pair sits.
		/// </summary>
		static Color Middle(string frame)
		{
			using (Bitmap bitmap = new Bitmap(frame))
				return bitmap.GetPixel(bitmap.Width / 2, bitmap.Height / 2);
		}

		static void Near(Color expected, Color actual)
		{
			// Each channel may differ by 40 either way, with the lower bound clamped at zero.
			Assert.InRange(actual.R, Math.Max(0, expected.R - 40), expected.R + 40);
			Assert.InRange(actual.G, Math.Max(0, expected.G - 40), expected.G + 40);
			Assert.InRange(actual.B, Math.Max(0, expected.B - 40), expected.B + 40);
		}

		[Fact]
		public void Morph_WritesTheFramesIntoTheTargetDirectoryAndKeepsTheSettings()
		{
			string outDir = Directory.CreateDirectory(Path.Combine(dir, "out")).FullName;
			using (MorphForm form = Ui.Loaded(dir))
			{
				AddMiddlePair(form);
				Ui.Answer(() => Ui.Tool(form, "Morph"), dialog =>
				{
					SettingsDlg settings = (SettingsDlg)dialog;
					// With three frames, the first must match the source red, the last the target
					// blue, and the middle an even mix near 127, 0, 127.
					settings.NumImagesToCreate = 3;
					settings.TargetPath = outDir;
					Ui.Press("OK")(dialog);
				});
				Assert.Equal(new[] { "morph000.jpg", "morph001.jpg", "morph002.jpg" },
					Directory.GetFiles(outDir).Select(Path.GetFileName).OrderBy(f => f));
				Near(Color.Red, Middle(Path.Combine(outDir, "morph000.jpg")));
				Near(Color.FromArgb(127, 0, 127), Middle(Path.Combine(outDir, "morph001.jpg")));
				Near(Color.Blue, Middle(Path.Combine(outDir, "morph002.jpg")));
				// The progress bar is hidden again once the run ends.
				Assert.False(Ui.Get<ProgressBar>(form, "progressBarImageCreation").Visible);

				// The counter is saved to morph.ini, advanced by the three frames written. The
				// next dialog opens with that counter and with the same target path.
				Assert.Equal(3, TransformationSettings.Open(ini).ImageCounter);
				Ui.Answer(() => Ui.Tool(form, "Morph"), dialog =>
				{
					Assert.Equal(3, ((SettingsDlg)dialog).ImageNumber);
					Assert.Equal(outDir, ((SettingsDlg)dialog).TargetPath);
					Ui.Press("Cancel")(dialog);
				});
			}
		}

		[Fact]
		public void Morph_GifScaledWithDelaunayLines()
		{
			using (MorphForm form = Ui.Loaded(dir))
			{
				Ui.Answer(() => Ui.Tool(form, "Morph"), dialog =>
				{
					SettingsDlg settings = (SettingsDlg)dialog;
					settings.NumImagesToCreate = 2;
					settings.TargetPath = dir;
					settings.TemplateName = "gif{0}";
					settings.ImageFormat = IMAGE_FORMAT.IMAGE_FORMAT_GIF;
					// Scale mode 1 is the percentage mode, which halves the size at 50 as
					// RuleTests checks.
					settings.ScaleButtonToShow = 1;
					// A typed percentage counts once the box loses the focus.
					TextBox percent = Ui.Get<TextBox>(settings, "textBoxTargetSizePercent");
					percent.Focus();
					percent.Text = "50";
					Ui.FindButton(dialog, "OK").Focus();
					settings.DrawDelaunay = true;
					Ui.Press("OK")(dialog);
				});
				using (Bitmap first = new Bitmap(Path.Combine(dir, "gif0.gif")))
				{
					// Half of the 40x30 source gives 20x15. The top row lies along the edge
					// between the two upper corners, so a drawn Delaunay line makes it differ from
					// an inner pixel.
					Assert.Equal(new Size(20, 15), first.Size);
					Assert.NotEqual(first.GetPixel(10, 10).ToArgb(), first.GetPixel(10, 0).ToArgb());
				}
				Assert.True(File.Exists(Path.Combine(dir, "gif1.gif")));
			}
		}

		[Fact]
		public void Morph_EachFrameLooksUpItsOwnTriangles()
		{
			// Gray in, gray or black out: a pixel warped through a triangle of an earlier frame's
			// triangulation samples outside the image and takes a marker color.
			string src = Ui.Picture(dir, "gray1.pic", 40, 30, Color.Gray), dst = Ui.Picture(dir, "gray2.pic", 20, 10, Color.Gray);
			string wsp = Path.Combine(dir, "quad.wsp");
			// Each p line holds the source x and y, then the target x and y. The target points are
			// skewed, so the triangulation changes from frame to frame.
			File.WriteAllLines(wsp, new[] { "SourceFile|" + src, "DestinationFile|" + dst, "p|0|0|9|2", "p|39|0|16|0", "p|0|29|0|5", "p|39|29|11|5" });
			using (MorphForm form = Ui.Shown(new MorphForm(), dir))
			{
				Ui.Answer(() => Ui.Menu(form, "Load Workspace"), Ui.File(wsp, "Open"));
				Ui.Answer(() => Ui.Tool(form, "Morph"), dialog =>
				{
					SettingsDlg settings = (SettingsDlg)dialog;
					settings.NumImagesToCreate = 3;
					settings.TargetPath = dir;
					settings.ImageFormat = IMAGE_FORMAT.IMAGE_FORMAT_GIF;
					Ui.Press("OK")(dialog);
				});
				using (Bitmap frame = new Bitmap(Path.Combine(dir, "morph001.gif")))
				{
					// Every pixel of the middle frame must be gray, with zero saturation.
					for (int x = 0; x < frame.Width; x++)
						for (int y = 0; y < frame.Height; y++)
							Assert.True(frame.GetPixel(x, y).GetSaturation() == 0, x + "," + y);
				}
			}
		}

		[Fact]
		public void Morph_AFrameThatFailsToSaveLeavesTheNextRunFree()
		{
			using (MorphForm form = Ui.Loaded(dir))
			{
				// Runs Morph for two frames into the given directory.
				Action<string> morph = target => Ui.Answer(() => Ui.Tool(form, "Morph"), dialog =>
				{
					((SettingsDlg)dialog).NumImagesToCreate = 2;
					((SettingsDlg)dialog).TargetPath = target;
					Ui.Press("OK")(dialog);
				});
				// A directory that does not exist makes saving a frame throw out of the run.
				Assert.ThrowsAny<Exception>(() => morph(Path.Combine(dir, "missing")));
				Assert.False(Ui.Get<ProgressBar>(form, "progressBarImageCreation").Visible);
				// The second run must still write both frames, so the earlier failure did not
				// block later runs.
				morph(dir);
				Assert.Equal(2, Directory.GetFiles(dir, "*.jpg").Length);
			}
		}

		[Fact]
		public void Morph_WithFewerThanThreePairsWritesNoFrames()
		{
			string outDir = Directory.CreateDirectory(Path.Combine(dir, "out")).FullName;
			using (MorphForm form = Ui.Loaded(dir))
			{
				ListBox list = Ui.Get<ListBox>(form, "listBox1");
				for (int i = 0; i < 2; i++)
				{
					// Deleting index 0 twice leaves two corner pairs, fewer than the three a
					// triangle needs.
					list.SelectedIndex = 0;
					Ui.Tool(form, "Delete");
				}
				Ui.Answer(() => Ui.Tool(form, "Morph"), dialog =>
				{
					((SettingsDlg)dialog).TargetPath = outDir;
					Ui.Press("OK")(dialog);
				}, Ui.Press("OK"));
				Assert.Empty(Directory.GetFiles(outDir));
			}
		}

		[Fact]
		public void About_ShowsTheNameAndOkCloses()
		{
			using (MorphForm form = new MorphForm())
			{
				form.Show();
				string text = null;
				Ui.Answer(() => Ui.Menu(form, "About"), dialog =>
				{
					Assert.IsType<AboutDlg>(dialog);
					// All label texts are joined, so the name may sit in any label.
					text = string.Join(" ", dialog.Controls.OfType<Label>().Select(l => l.Text));
					Ui.Press("OK")(dialog);
				});
				Assert.Contains("Morph", text);
			}
		}

		[Fact]
		public void Exit_AsksFirstAndClosingOffersToSave()
		{
			string wsp = Path.Combine(dir, "exit.wsp");
			MorphForm form = Ui.Loaded(dir);
			// Answering No keeps the window open.
			Ui.Answer(() => Ui.Menu(form, "Exit"), Ui.Press("No"));
			Assert.False(form.IsDisposed);

			// Dialogs are answered in order: Yes to exit, No to the next question, then a file
			// name in the save dialog, which must produce the workspace file.
			Ui.Answer(() => Ui.Menu(form, "Exit"), Ui.Press("Yes"), Ui.Press("No"), Ui.File(wsp, "Save"));
			// Pending window messages are processed before the window is checked as disposed.
			Application.DoEvents();
			Assert.True(form.IsDisposed);
			Assert.True(File.Exists(wsp));
		}

		[Fact]
		public void Resize_RefitsBothImages()
		{
			using (MorphForm form = Ui.Loaded(dir))
			{
				MorphImage src = Ui.Source(form), dst = Ui.Target(form);
				int srcWidth = src.Width, dstWidth = dst.Width;
				form.Size = new Size(form.Width + 400, form.Height + 300);
				// Lets the layout and resize handlers run before the sizes are read.
				Application.DoEvents();
				Rectangle panel = Ui.Get<Panel>(form, "panel1").ClientRectangle;
				Assert.True(src.Width > srcWidth && dst.Width > dstWidth);
				// After the resize, the same fitting rule as after loading must hold.
				Assert.InRange(Math.Min(panel.Width / 2 - src.Width, panel.Height - src.Height), 0, 1);
				Assert.InRange(dst.Left, panel.Width / 2, panel.Width);
			}
		}
	}
}
