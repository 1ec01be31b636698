/*
 * Morphs one image into another by way of paired control points. The user places points on two
 * MorphImage boxes: a left click sets an uncommitted edit point, and a right click or Commit
 * stores the pair. The list box mirrors these pairs. Morph reads the output settings from a dialog
 * and then builds each frame in turn. For each frame it blends the point positions with integer
 * weights, triangulates them with Delaunay2D, maps every output pixel through its triangle back
 * into both images, blends the two colors and saves the file. The point lists of pictureBox1 and
 * pictureBox2 must stay the same length and in the same order, and the cached-triangle fields
 * carry state from one pixel to the next within a frame.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Mgc;

namespace Morph
{
	/// <summary>
	/// Main form of the image morphing tool.
	/// </summary>
	public class Morph : System.Windows.Forms.Form
	{
		/// <summary>
		/// Holds the unsaved-data flag that exit, revert, load and close check, and reads and
		/// writes workspace files with both image boxes.
		/// </summary>
		private WorkspaceData		Workspace;
		/// <summary>
		/// Loaded from morph.ini in the constructor, copied into and back out of the settings
		/// dialog, and saved before and after each run.
		/// </summary>
		private TransformationSettings ts;
		/// <summary>
		/// Guards against a second run starting while one is going, which the Application.DoEvents
		/// calls in TransformImages would otherwise allow.
		/// </summary>
		private bool				TransformationInProgress;

        /// <summary>
        /// Scratch vertices for the linear triangle scan in LocatePointInTriangle.
        /// </summary>
        private Vector2		a;
		private Vector2		b; 
		private Vector2		c;
        /// <summary>
        /// Vertices of the last triangle found, tested first for the next pixel.
        /// </summary>
        private Vector2		sa;
		private Vector2		sb; 
		private Vector2		sc;
		/// <summary>
		/// Below this size, xb counts as zero in FindRelativePointPosition, and the solve divides
		/// by yb instead.
		/// </summary>
		private static readonly double ms_fEpsilon = 0.00001; 

		/// <summary>
		/// Index of the cached triangle, where -1 means no cache. FrameManager resets it before
		/// each frame because the triangle indices change with each triangulation.
		/// </summary>
		private int			sFoundTriangleIndex = -1;

        private MorphImage		  pictureBox1;
        private MorphImage		  pictureBox2;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.OpenFileDialog openFileImage;
        private System.Windows.Forms.MenuItem menuItemLoadSourceImage;
        private System.Windows.Forms.MenuItem menuItemLoadTargetImage;
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ToolBarButton toolBar_CommitPoint;
        private System.Windows.Forms.ToolBarButton toolBar_DeletePoint;
        private System.Windows.Forms.ToolBar toolBar;
        private System.Windows.Forms.ToolBarButton toolBar_Morph;
        private System.Windows.Forms.MenuItem menuItem6;
        private System.Windows.Forms.MenuItem menuItem7;
        private System.Windows.Forms.MenuItem menuItemLoadWorkspace;
        private System.Windows.Forms.MenuItem menuItemSaveWorkspace;
        private System.Windows.Forms.OpenFileDialog openFileWorkspace;
        private System.Windows.Forms.SaveFileDialog saveFileWorkspace;
        private System.Windows.Forms.ToolBarButton toolBar_Revert;
        private System.Windows.Forms.ToolBarButton toolBarButton2;
        private System.Windows.Forms.ProgressBar progressBarImageCreation;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem menuItemSwapImages;
        private System.Windows.Forms.MenuItem menuItemExit;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Morph()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			try
			{
				// Init Image Picture Boxes
				pictureBox1 = new MorphImage(0); 
				// Identity 0 marks the source box and 1 the target box, and SwapImages reassigns
				// these.
				pictureBox2 = new MorphImage(1);

				// Both boxes share panel1 with the progress bar, and RepositionImages gives each
				// box half of the panel's width.
				panel1.Controls.Add(pictureBox1);
				panel1.Controls.Add(pictureBox2);

				// One handler serves both boxes and uses sender to act on the box that was
				// clicked.
				pictureBox1.MouseDown += new MouseEventHandler(pictureBox_MouseDown);
				pictureBox2.MouseDown += new MouseEventHandler(pictureBox_MouseDown);

				Workspace = new WorkspaceData();

				// Set end points : The click routine will check so it's not possible to 
				//to have more No1 points than No2 points.
				pictureBox1.Init();
				pictureBox2.Init();

				TransformationInProgress = false;

				// Read In Settings
				ts = TransformationSettings.Open( System.IO.Path.Combine( Application.LocalUserAppDataPath, "morph.ini" ) );
                
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItemLoadWorkspace = new System.Windows.Forms.MenuItem();
            this.menuItemSaveWorkspace = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuItemSwapImages = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItemLoadSourceImage = new System.Windows.Forms.MenuItem();
            this.menuItemLoadTargetImage = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuItemExit = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.openFileImage = new System.Windows.Forms.OpenFileDialog();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panel1 = new System.Windows.Forms.Panel();
            this.progressBarImageCreation = new System.Windows.Forms.ProgressBar();
            this.toolBar = new System.Windows.Forms.ToolBar();
            this.toolBar_CommitPoint = new System.Windows.Forms.ToolBarButton();
            this.toolBar_DeletePoint = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
            this.toolBar_Revert = new System.Windows.Forms.ToolBarButton();
            this.toolBar_Morph = new System.Windows.Forms.ToolBarButton();
            this.openFileWorkspace = new System.Windows.Forms.OpenFileDialog();
            this.saveFileWorkspace = new System.Windows.Forms.SaveFileDialog();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.menuItem3});
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemLoadWorkspace,
            this.menuItemSaveWorkspace,
            this.menuItem6,
            this.menuItemSwapImages,
            this.menuItem2,
            this.menuItemLoadSourceImage,
            this.menuItemLoadTargetImage,
            this.menuItem7,
            this.menuItemExit});
            this.menuItem1.Text = "File";
            // 
            // menuItemLoadWorkspace
            // 
            this.menuItemLoadWorkspace.Index = 0;
            this.menuItemLoadWorkspace.Text = "Load Workspace";
            this.menuItemLoadWorkspace.Click += new System.EventHandler(this.menuItemLoadWorkspace_Click);
            // 
            // menuItemSaveWorkspace
            // 
            this.menuItemSaveWorkspace.Index = 1;
            this.menuItemSaveWorkspace.Text = "Save Workspace";
            this.menuItemSaveWorkspace.Click += new System.EventHandler(this.menuItemSaveWorkspace_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.Index = 2;
            this.menuItem6.Text = "-";
            // 
            // menuItemSwapImages
            // 
            this.menuItemSwapImages.Index = 3;
            this.menuItemSwapImages.Text = "Swap Source and Target";
            this.menuItemSwapImages.Click += new System.EventHandler(this.menuItemSwapImages_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 4;
            this.menuItem2.Text = "-";
            // 
            // menuItemLoadSourceImage
            // 
            this.menuItemLoadSourceImage.Index = 5;
            this.menuItemLoadSourceImage.Text = "Load Source Image";
            this.menuItemLoadSourceImage.Click += new System.EventHandler(this.menuItemLoadImageSource_Click);
            // 
            // menuItemLoadTargetImage
            // 
            this.menuItemLoadTargetImage.Index = 6;
            this.menuItemLoadTargetImage.Text = "Load Target Image";
            this.menuItemLoadTargetImage.Click += new System.EventHandler(this.menuItemLoadImageTarget_Click);
            // 
            // menuItem7
            // 
            this.menuItem7.Index = 7;
            this.menuItem7.Text = "-";
            // 
            // menuItemExit
            // 
            this.menuItemExit.Index = 8;
            this.menuItemExit.Text = "Exit";
            this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 1;
            this.menuItem3.Text = "About";
            this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
            // 
            // listBox1
            // 
            this.listBox1.Dock = System.Windows.Forms.DockStyle.Left;
            this.listBox1.Location = new System.Drawing.Point(0, 42);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(120, 485);
            this.listBox1.TabIndex = 0;
            this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
            // 
            // splitter1
            // 
            this.splitter1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.splitter1.Location = new System.Drawing.Point(120, 42);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(4, 495);
            this.splitter1.TabIndex = 1;
            this.splitter1.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.progressBarImageCreation);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(124, 42);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(644, 495);
            this.panel1.TabIndex = 2;
            this.panel1.Move += new System.EventHandler(this.panel1_Move);
            // 
            // progressBarImageCreation
            // 
            this.progressBarImageCreation.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressBarImageCreation.Location = new System.Drawing.Point(0, 472);
            this.progressBarImageCreation.Name = "progressBarImageCreation";
            this.progressBarImageCreation.Size = new System.Drawing.Size(644, 23);
            this.progressBarImageCreation.TabIndex = 0;
            this.progressBarImageCreation.Visible = false;
            // 
            // toolBar
            // 
            this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.toolBar_CommitPoint,
            this.toolBar_DeletePoint,
            this.toolBarButton2,
            this.toolBar_Revert,
            this.toolBar_Morph});
            this.toolBar.DropDownArrows = true;
            this.toolBar.Location = new System.Drawing.Point(0, 0);
            this.toolBar.Name = "toolBar";
            this.toolBar.ShowToolTips = true;
            this.toolBar.Size = new System.Drawing.Size(768, 42);
            this.toolBar.TabIndex = 0;
            this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
            // 
            // toolBar_CommitPoint
            // 
            this.toolBar_CommitPoint.Text = "Commit";
            this.toolBar_CommitPoint.ToolTipText = "Commit Points";
            // 
            // toolBar_DeletePoint
            // 
            this.toolBar_DeletePoint.Text = "Delete";
            this.toolBar_DeletePoint.ToolTipText = "Delete Points";
            // 
            // toolBarButton2
            // 
            this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // toolBar_Revert
            // 
            this.toolBar_Revert.Text = "Revert";
            this.toolBar_Revert.ToolTipText = "Clear all points and add corners.";
            // 
            // toolBar_Morph
            // 
            this.toolBar_Morph.Text = "Morph";
            this.toolBar_Morph.ToolTipText = "Morph";
            // 
            // openFileWorkspace
            // 
            this.openFileWorkspace.DefaultExt = "wsp";
            this.openFileWorkspace.Filter = "wsp files (*.wsp)|*.wsp|All files (*.*)|*.*";
            this.openFileWorkspace.Title = "Load Workspace ";
            // 
            // saveFileWorkspace
            // 
            this.saveFileWorkspace.DefaultExt = "wsp";
            this.saveFileWorkspace.Filter = "wsp files (*.wsp)|*.wsp|All files (*.*)|*.*";
            this.saveFileWorkspace.Title = "Save Workspace";
            // 
            // Morph
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(768, 537);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.toolBar);
            this.Menu = this.mainMenu1;
            this.Name = "Morph";
            this.Text = "Morph";
            this.Resize += new System.EventHandler(this.Morph_Resize);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Morph_Closing);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Runs the message loop until the form closes.
			Application.Run(new Morph());
		}

		/// <summary>
		/// The prompt appears only when there is unsaved data. Close still raises Closing, so
		/// Morph_Closing asks again afterwards.
		/// </summary>
		private void menuItemExit_Click(object sender, System.EventArgs e)
		{
			// Query for unsaved files
			if (Workspace.UnsavedDataExists == true)
			{
				if (MessageBox.Show("Unsaved Data exists! Do you really want to quit without saving?", 
					"Really quit?", 
					MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
					return;
			}
			
			this.Close();
		}

		/// <summary>
		/// Swaps the box references and resets their identities, so pictureBox1 is always the
		/// source. Each point list moves with its box, so the pairs stay aligned. The list is
		/// rebuilt because it prints pictureBox1's point first.
		/// </summary>
		private void SwapImages()
		{
			MorphImage Tmp = pictureBox1;
			pictureBox1 = pictureBox2;
			pictureBox2 = Tmp;
			pictureBox1.Identity = 0;
			pictureBox2.Identity = 1;
			RepositionImages();

			UpdateListBox();

		}

		/// <summary>
		/// Each box may take half the panel width and the full height. ScaleImage decides how the
		/// image fits within that.
		/// </summary>
		private void RepositionImages()
		{
			// Rescale the Images

			int MaxPictureBoxWidth = ( panel1.ClientRectangle.Width ) / 2;
			int MaxPictureBoxHeigth = ( panel1.ClientRectangle.Height );

			pictureBox1.ScaleImage(MaxPictureBoxWidth, MaxPictureBoxHeigth);
			pictureBox2.ScaleImage(MaxPictureBoxWidth, MaxPictureBoxHeigth);
		}

		private void Morph_Resize(object sender, System.EventArgs e)
		{
			RepositionImages();
		}

		/// <summary>
		/// A left click places an uncommitted point in the clicked box. A right click commits a
		/// pair only if both boxes have one, but it marks the data unsaved either way.
		/// </summary>
		private void pictureBox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			switch(e.Button)
			{
				case MouseButtons.Left:
				{
					((MorphImage)sender).SetPoint(new Point(e.X, e.Y));
				}
					break;
				case MouseButtons.Right:
				{
					CommitPoints();
					Workspace.UnsavedDataExists = true;
				}
					break;
			}
		
		}

		/// <summary>
		/// Points from the old image no longer match it, so both boxes are cleared and the four
		/// corner pairs are added again.
		/// </summary>
		private void menuItemLoadImageSource_Click(object sender, System.EventArgs e)
		{
			openFileImage.Title = "Load Source Image";

			if (openFileImage.ShowDialog() == DialogResult.OK)
			{
				pictureBox1.LoadImage(openFileImage.FileName);
				RepositionImages();
				pictureBox1.ResetPoints();
				pictureBox2.ResetPoints();
				AddCorners();
				Workspace.UnsavedDataExists = true;
			}
		
		}

		/// <summary>
		/// Mirrors the source loader for the target box, with the same reset of both point lists
		/// and the corners.
		/// </summary>
		private void menuItemLoadImageTarget_Click(object sender, System.EventArgs e)
		{
			openFileImage.Title = "Load Target Image";

			if (openFileImage.ShowDialog() == DialogResult.OK)
			{
				pictureBox2.LoadImage(openFileImage.FileName);
				RepositionImages();
				pictureBox1.ResetPoints();
				pictureBox2.ResetPoints();
				AddCorners();
				Workspace.UnsavedDataExists = true;
			}
		}

		private void panel1_Move(object sender, System.EventArgs e)
		{
			RepositionImages();
		}

		/// <summary>
		/// Commits only when both sides have an edit point, so both lists grow together and index i
		/// refers to the same pair on each side.
		/// </summary>
		private void CommitPoints()
		{
			if ( pictureBox1.EditPointExists() && pictureBox2.EditPointExists() )
			{
				pictureBox1.CommitPoint();
				pictureBox2.CommitPoint();
				UpdateListBox();
				Workspace.UnsavedDataExists = true;
			}
		}

		/// <summary>
		/// The row count comes from pictureBox1. Row i shows pair i as "x / y = x2 / y2", for
		/// example "0 / 0 = 0 / 0", and Delete and HighlightMarker rely on that index.
		/// </summary>
		public void UpdateListBox()
		{
			int Npoints = pictureBox1.GetNumPoints();
			// Clear the listbox and update it
			listBox1.Items.Clear();
			for (int i = 0; i < Npoints; i++)
			{
				Point KPoint = pictureBox1.GetPoint( i );
				Point KPoint2 = pictureBox2.GetPoint( i );

				string str = KPoint.X + " / " + KPoint.Y + " = " + KPoint2.X + " / " + KPoint2.Y;

				listBox1.Items.Add(str);
			}

		}

		/// <summary>
		/// Adds the corners (0,0), (W-1,0), (0,H-1) and (W-1,H-1) of each image in its own size,
		/// committing them pairwise. For a 640x480 source and an 800x600 target, the second pair is
		/// "639 / 0 = 799 / 0". The triangulation then reaches the image corners, not just the hull
		/// of the clicked points.
		/// </summary>
		public void AddCorners()
		{
			// Set Corners
			pictureBox1.SetPointAbsolute(new Point(0, 0));
			pictureBox1.CommitPoint();
			pictureBox2.SetPointAbsolute(new Point(0, 0));
			pictureBox2.CommitPoint();

			pictureBox1.SetPointAbsolute(new Point(pictureBox1.Image.Width-1, 0));
			pictureBox1.CommitPoint();
			pictureBox2.SetPointAbsolute(new Point(pictureBox2.Image.Width-1, 0));
			pictureBox2.CommitPoint();

			pictureBox1.SetPointAbsolute(new Point(0, pictureBox1.Image.Height-1));
			pictureBox1.CommitPoint();
			pictureBox2.SetPointAbsolute(new Point(0, pictureBox2.Image.Height-1));
			pictureBox2.CommitPoint();

			pictureBox1.SetPointAbsolute(new Point(pictureBox1.Image.Width-1, pictureBox1.Image.Height-1));
			pictureBox1.CommitPoint();
			pictureBox2.SetPointAbsolute(new Point(pictureBox2.Image.Width-1, pictureBox2.Image.Height-1));
			pictureBox2.CommitPoint();

			UpdateListBox();
			Workspace.UnsavedDataExists = true;
		}

		/// <summary>
		/// SelectedIndex is -1 when nothing is selected, and that value is passed on to both boxes
		/// as given.
		/// </summary>
		private void listBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			pictureBox1.HighlightMarker( listBox1.SelectedIndex );
			pictureBox2.HighlightMarker( listBox1.SelectedIndex );
		}

		/// <summary>
		/// Buttons are dispatched by their Text, so renaming a button's caption stops its branch
		/// from running.
		/// </summary>
		private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if (e.Button.Text == "Commit")
			{
				CommitPoints();
				Workspace.UnsavedDataExists = true;
			}
			else if (e.Button.Text == "Delete")
			{
				// Deletes the same index from both boxes to keep the pairs aligned.
				if (listBox1.SelectedIndex >= 0)
				{
					pictureBox1.DeletePoint( listBox1.SelectedIndex );
					pictureBox2.DeletePoint( listBox1.SelectedIndex );
					Workspace.UnsavedDataExists = true;
				}
				UpdateListBox();
			}
			else if (e.Button.Text == "Morph")
			{
				// Get settings and Morph!
				GetSettingsAndGo(pictureBox1, pictureBox2);
			}
			else if (e.Button.Text == "Revert")
			{
				if (Workspace.UnsavedDataExists == true)
				{
					if (MessageBox.Show("Unsaved Data exists! Do you really want to revert?", 
						"Really quit?", 
						MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
						return;
				}

				// Resets only when both images have a file name. Afterwards the four-corner state
				// counts as saved.
				if ((pictureBox1.mFileName != string.Empty) && (pictureBox2.mFileName != string.Empty))
				{
					pictureBox1.ResetPoints();
					pictureBox2.ResetPoints();
					AddCorners();
					UpdateListBox();
					Workspace.UnsavedDataExists = false;
				}
			}
		}

		/// <summary>
		/// Seeds the dialog from ts, proposing the larger width and height of the two images as the
		/// output size. Nothing runs unless the user presses OK.
		/// </summary>
		private void GetSettingsAndGo(MorphImage ImgSrc, MorphImage ImgDest)
		{
			// Give the current settings to the dialogbox
			SettingsDlg KSettingsDlg = new SettingsDlg();
			KSettingsDlg.NumImagesToCreate = ts.NumImagesToCreate;
			KSettingsDlg.DrawDelaunay = ts.DrawDelaunay;
			KSettingsDlg.ImageWidth = Math.Max(ImgDest.Image.Width, ImgSrc.Image.Width);
			KSettingsDlg.ImageHeight = Math.Max(ImgDest.Image.Height, ImgSrc.Image.Height);
			KSettingsDlg.TemplateName = ts.TemplateName;
			KSettingsDlg.TargetPath = ts.TargetPath;
			KSettingsDlg.ScaleValue = ts.ScaleValue;
			KSettingsDlg.ScaleButtonToShow = ts.ScaleButtonToShow;
			KSettingsDlg.ImageNumber = ts.ImageCounter;
			KSettingsDlg.JpgQuality = ts.JpgQuality;
			KSettingsDlg.ImageFormat = ts.ImageFormat;

			if ( KSettingsDlg.ShowDialog() == DialogResult.OK )
			{
				// Updata member variables,
				ts.TargetHeight = KSettingsDlg.ImageHeight;
				ts.TargetWidth= KSettingsDlg.ImageWidth; 
				ts.OriginalImageHeight = KSettingsDlg.OriginalImageHeight;
				ts.OriginalImageWidth = KSettingsDlg.OriginalImageWidth;
				ts.DrawDelaunay = KSettingsDlg.DrawDelaunay;
				ts.NumImagesToCreate = KSettingsDlg.NumImagesToCreate;
				// k and l always sum to N-1, so multiplying by 1/(N-1) gives a weighted average.
				// With N=5 the divider is 0.25, and frame 1 uses weights 3 for the source and 1
				// for the target, which is 0.75 source plus 0.25 target.
				ts.Divider = 1.0 / (ts.NumImagesToCreate - 1.0);
				ts.TargetPath = KSettingsDlg.TargetPath;
				ts.TemplateName = KSettingsDlg.TemplateName;
				ts.ScaleButtonToShow = KSettingsDlg.ScaleButtonToShow;
				ts.ScaleValue = KSettingsDlg.ScaleValue;
				ts.ImageCounter = KSettingsDlg.ImageNumber;
				ts.JpgQuality = KSettingsDlg.JpgQuality;
				ts.ImageFormat = KSettingsDlg.ImageFormat;
				// Persisting here keeps the chosen settings even if the run fails.
				ts.Save();

				TransformImages(ImgSrc, ImgDest, ts);
			}

		}

		private void TransformImages(MorphImage ImgSrc, MorphImage ImgDest, TransformationSettings ts)
		{
			if (TransformationInProgress)
				return;

			TransformationInProgress = true;

			// A triangulation needs at least three points. The flag is cleared before returning so
			// Morph can be tried again.
			if (ImgSrc.GetNumPoints() < 3)
			{
				MessageBox.Show("You need at least 3 points to do something useful! I won't let you go on :-)");
				TransformationInProgress = false;
				return;
			}
			
			// Create work images from the loaded images
			Bitmap DestBitmap				= new Bitmap( ImgDest.Image );
			// Frames are built from copies, so the displayed images are never written to. The
			// target is ARGB at the size chosen in the dialog.
			Bitmap SrcBitmap				= new Bitmap( ImgSrc.Image  );
			Bitmap TargetBitmap				= new Bitmap( ts.TargetWidth, ts.TargetHeight, PixelFormat.Format32bppArgb );
			
			// Work buffer for calculation
			int nSrcPointsToSend			= ImgSrc.GetNumPoints();
			// Allocated once and overwritten by FrameManager in each frame.
			Vector2[] WorkVertices			= new Vector2[nSrcPointsToSend];
			for (int i = 0; i < nSrcPointsToSend; i++)
			{
				WorkVertices[i]	= new Vector2();
			}

			Application.DoEvents();

			progressBarImageCreation.Maximum = ts.NumImagesToCreate;
			progressBarImageCreation.Value = 0;
			progressBarImageCreation.Visible = true;

			// For not having to change the original algo
			int k = 0;
			// k counts up from 0 as the target's weight while l counts down from N-1 as the
			// source's weight. Frame 0 is therefore the pure source and the last frame is the pure
			// target.
			int l = ts.NumImagesToCreate - 1;

			int count = ts.NumImagesToCreate;
			// A frame that fails to save still releases the bitmaps and the flag, so later runs
			// are not blocked.
			try
			{
				for (int i = 0; i < count; i++)
				{
					FrameManager(SrcBitmap, 
						DestBitmap, 
						TargetBitmap, 
						ImgSrc.mPointArray, 
						ImgDest.mPointArray, 
						WorkVertices, 
						l,
						k,
						ts);

					// SaveTarget advances ts.ImageCounter, so each frame gets the next number.
					SaveTarget(TargetBitmap, ts);

					// Set from k before it is incremented, so the bar ends at N-1 against a
					// Maximum of N.
					progressBarImageCreation.Value = k;

					// Keeps the window responsive between frames, while TransformationInProgress
					// blocks a nested Morph.
					Application.DoEvents();
				
					k++;
					l--;
				}
			}
			finally
			{
				progressBarImageCreation.Visible = false;

				// Clean Up
				DestBitmap.Dispose();
				SrcBitmap.Dispose();
				TargetBitmap.Dispose();
			
				// Config
				ts.Save();

				TransformationInProgress = false;
			}
		}

		/// <summary>
		/// Writes the frame to TargetPath under a name built from TemplateName and the counter, as
		/// JPEG at the set quality or as GIF.
		/// </summary>
		private void SaveTarget( Bitmap TargetBitmap, TransformationSettings ts)
		{
			string Suffix;

			switch (ts.ImageFormat)
			{
				case IMAGE_FORMAT.IMAGE_FORMAT_JPG:
				{
					Suffix = ".jpg";
				}
					break;
				case IMAGE_FORMAT.IMAGE_FORMAT_GIF:
				{
					Suffix = ".gif";
				}
					break;
				default:
				{
					// For any other format, neither save branch below runs, so no file is written,
					// but the counter still advances.
					Suffix = "unknow";
				}
					break;
			}

			// TemplateName is a composite format string that receives the counter, which is then
			// post-incremented. The template "frame{0:000}" with counter 7 gives "frame007.jpg",
			// and the next call uses 8.
			string FullPath = System.IO.Path.Combine(ts.TargetPath, string.Format(ts.TemplateName, ts.ImageCounter++) + Suffix);

            if (ts.ImageFormat == IMAGE_FORMAT.IMAGE_FORMAT_JPG)
			{
				ImageCodecInfo myImageCodecInfo;
				System.Drawing.Imaging.Encoder myEncoder;
				EncoderParameter myEncoderParameter;
				EncoderParameters myEncoderParameters;

				// Get an ImageCodecInfo object that represents the JPEG codec.
				myImageCodecInfo = GetEncoderInfo("image/jpeg");

				// Create an Encoder object based on the GUID
				// for the Quality parameter category.
				myEncoder = System.Drawing.Imaging.Encoder.Quality;
            
				// Create an EncoderParameters object.
				// An EncoderParameters object has an array of EncoderParameter
				// objects. In this case, there is only one
				// EncoderParameter object in the array.
				myEncoderParameters = new EncoderParameters(1);

				// The Quality encoder takes a long value, so the setting is widened before it is
				// passed.
				myEncoderParameter = new EncoderParameter(myEncoder, (long)ts.JpgQuality); // last is quality 1-100
				myEncoderParameters.Param[0] = myEncoderParameter;
				
				TargetBitmap.Save(FullPath, myImageCodecInfo, myEncoderParameters);
			}
			else if (ts.ImageFormat == IMAGE_FORMAT.IMAGE_FORMAT_GIF)
			{
				TargetBitmap.Save(FullPath, ImageFormat.Gif);
			}
		}

		/// <summary>
		/// Scans the installed GDI+ encoders for the given MIME type, returns the first match, or
		/// returns null if none matches.
		/// </summary>
		private static ImageCodecInfo GetEncoderInfo(String mimeType)
		{
			int j;
			ImageCodecInfo[] encoders;
			encoders = ImageCodecInfo.GetImageEncoders();
			for(j = 0; j < encoders.Length; ++j)
			{
				if(encoders[j].MimeType == mimeType)
					return encoders[j];
			}
			return null;
		}

		/// <summary>
		/// Builds one frame, blending the point positions by the two weights, triangulating them,
		/// filling the pixels and optionally drawing the mesh.
		/// </summary>
		private void FrameManager(Bitmap SrcBitmap,
				 Bitmap DestBitmap,
				 Bitmap TargetBitmap,
				 ArrayList	SrcPoints, 
				 ArrayList	DestPoints,
				 Vector2[] WorkVertices,
				 int WeightSrc,
				 int WeightDest, 
				 TransformationSettings ts)
		{
			int nSrcPointsToSend = SrcPoints.Count;
			// Centers each image on the original canvas from the dialog. With an original width of
			// 800 and a target width of 640, the offset is 80.
			int DestXOffset = (ts.OriginalImageWidth - DestBitmap.Width) / 2;
			int DestYOffset = (ts.OriginalImageHeight - DestBitmap.Height) / 2;
			int SrcXOffset  = (ts.OriginalImageWidth - SrcBitmap.Width) / 2;
			int SrcYOffset  = (ts.OriginalImageHeight - SrcBitmap.Height) / 2;
			// Get the TargetWidth WIthout offsets
			double TargetWidthWithoutOffset = (double)ts.TargetWidth / ts.OriginalImageWidth;
			double TargetHeightWithoutOffset  = (double)ts.TargetHeight / ts.OriginalImageHeight;

			for (int ii = 0; ii < nSrcPointsToSend; ii++)
			{
				// Get X and Y
				WorkVertices[ii].x	= TargetWidthWithoutOffset * ts.Divider * ((((Point)DestPoints[ii]).X + DestXOffset) * WeightDest + (((Point)SrcPoints[ii]).X + SrcXOffset) * WeightSrc);
				WorkVertices[ii].y	= TargetHeightWithoutOffset * ts.Divider * ((((Point)DestPoints[ii]).Y + DestYOffset) * WeightDest + (((Point)SrcPoints[ii]).Y + SrcYOffset) * WeightSrc);
			}

			// InterpolateFrame reads triangle vertex indices straight into SrcPoints and
			// DestPoints, so it relies on those indices following the order of WorkVertices.
			Delaunay2D delPoints = new Delaunay2D(WorkVertices);
			// The cached triangle belongs to the last frame's triangulation.
			sFoundTriangleIndex = -1;

			// Interpolate and draw points
			InterpolateFrame(SrcBitmap, 
				DestBitmap, 
				TargetBitmap, 
				SrcPoints, 
				DestPoints, 
				delPoints, 
				WeightSrc, 
				WeightDest,
				ts.Divider);

			// Draw triangles
			if (ts.DrawDelaunay)
				DrawDelaunayLinesIntoTarget(TargetBitmap, delPoints, WorkVertices);
		}

		/// <summary>
		/// Draws every Delaunay edge in light salmon over the finished frame, truncating the vertex
		/// coordinates to whole pixels.
		/// </summary>
		private void DrawDelaunayLinesIntoTarget(Bitmap TargetBitmap, Delaunay2D delPoints, Vector2[] WorkVertices)
		{
			Graphics KGraphics = Graphics.FromImage(TargetBitmap);
			SolidBrush KBrush = new SolidBrush(Color.LightSalmon);
			Pen KPen = new Pen(KBrush, 1);

			for(int i = 0; i < delPoints.m_iEdgeQuantity; i++)
			{
				KGraphics.DrawLine(KPen, 
					(int)WorkVertices[delPoints.m_akEdge[i].m_aiVertex[0]].x,
					(int)WorkVertices[delPoints.m_akEdge[i].m_aiVertex[0]].y,
					(int)WorkVertices[delPoints.m_akEdge[i].m_aiVertex[1]].x,
					(int)WorkVertices[delPoints.m_akEdge[i].m_aiVertex[1]].y);

			}

			// Clean Up
			KPen.Dispose();
			KBrush.Dispose();
			KGraphics.Dispose();
		}

		/// <summary>
		/// Samples each image in its own unscaled point coordinates. The s and t found in the
		/// blended triangle are reused on the matching source and target triangles.
		/// </summary>
		private void InterpolateFrame(Bitmap SrcBitmap, 
									  Bitmap DestBitmap,
									  Bitmap TargetBitmap,
									  ArrayList	SrcPoints, 
									  ArrayList	DestPoints,
									  Delaunay2D	delPoints,
									  int WeightSrc,
									  int WeightDest,
									  double divider)
		{
			Color targetColor	= Color.Black;
			Color srcColor		= Color.Black;
			Color destColor	    = Color.Black;

				// Loop through each pixel in the image and locate it
				// in the triangulation.
				int FoundTriangleIndex		= -1;
				Vector2 searchPoint	    = new Vector2();
				double s = 0.0;
				double t =0.0;
			
			// The loop runs column by column, so each pixel is usually a vertical neighbor of the
			// last one, and the cached triangle often still contains it.
			for(int x = 0; x < TargetBitmap.Width; x++)
				{
					for(int y = 0; y < TargetBitmap.Height; y++)
					{
					// Locate point in subdivision
						searchPoint.x = x;
						searchPoint.y = y;
						FoundTriangleIndex = LocatePointInTriangle( delPoints,
							searchPoint);

					// Pixels outside every triangle are painted black.
					if (FoundTriangleIndex < 0)
					{
						targetColor = Color.Black;
					}
					else
					{
				   
					// Find the relative point positon in the destination triangle
						FindRelativePointPosition(delPoints, 
							FoundTriangleIndex, 
							x, 
							y, 
							ref s, 
							ref t);
					// Calc Counters and denominators
						int Rdenom, Gdenom, Bdenom;

						Point SPoint1	= (Point)SrcPoints[delPoints.m_akTriangle[FoundTriangleIndex].m_aiVertex[0]];
						Point SPoint2	= (Point)SrcPoints[delPoints.m_akTriangle[FoundTriangleIndex].m_aiVertex[1]];
						Point SPoint3	= (Point)SrcPoints[delPoints.m_akTriangle[FoundTriangleIndex].m_aiVertex[2]];

						GetRelativePixelColor(SrcBitmap, 
							SPoint1, 
							SPoint2, 
							SPoint3, 
							s, 
							t, 
							ref srcColor);

						Point DPoint1	= (Point)DestPoints[delPoints.m_akTriangle[FoundTriangleIndex].m_aiVertex[0]];
						Point DPoint2	= (Point)DestPoints[delPoints.m_akTriangle[FoundTriangleIndex].m_aiVertex[1]];
						Point DPoint3	= (Point)DestPoints[delPoints.m_akTriangle[FoundTriangleIndex].m_aiVertex[2]];

						GetRelativePixelColor(DestBitmap, 
							DPoint1, 
							DPoint2, 
							DPoint3, 
							s, 
							t, 
							ref destColor);

						// With N=5 and k=1, a target red of 200 and a source red of 100 give
						// (200*1+100*3)*0.25=125. Since the weights sum to N-1, the result stays
						// within 0 to 255, and the alpha is 255.
						Rdenom = (int)((destColor.R * WeightDest + srcColor.R * WeightSrc) * divider);
						Gdenom = (int)((destColor.G * WeightDest + srcColor.G * WeightSrc) * divider);
						Bdenom = (int)((destColor.B * WeightDest + srcColor.B * WeightSrc) * divider);

						targetColor = Color.FromArgb(Rdenom, Gdenom, Bdenom);
					}
					TargetBitmap.SetPixel(x, y, targetColor);
				}
					}

		}

			/// <summary>
			/// Solves P - V0 = s*(V1-V0) + t*(V2-V0) by eliminating one axis, choosing the branch
			/// that avoids dividing by a near-zero xb. For V0=(0,0), V1=(10,0), V2=(0,10) and
			/// P=(3,4), the else branch gives k=0, t=0.4 and s=0.3.
			/// </summary>
			private void FindRelativePointPosition(Delaunay2D delPoints, int FoundTriangleIndex, double px, double py, ref double s, ref double t)
			{
				int nV0 = delPoints.m_akTriangle[FoundTriangleIndex].m_aiVertex[0];
				int nV1 = delPoints.m_akTriangle[FoundTriangleIndex].m_aiVertex[1];
				int nV2 = delPoints.m_akTriangle[FoundTriangleIndex].m_aiVertex[2];

				double xb, yb, xc, yc, k;
				double x0  = delPoints.m_akVertex[nV0].x;
				double y0  = delPoints.m_akVertex[nV0].y;

				xb = delPoints.m_akVertex[nV1].x - x0;
				yb = delPoints.m_akVertex[nV1].y - y0;
				xc = delPoints.m_akVertex[nV2].x - x0;
				yc = delPoints.m_akVertex[nV2].y - y0;

				// Store relative positions in s and t
				if(Math.Abs(xb) <= ms_fEpsilon)
				{
					// Here xb is about zero, so k = xb/yb removes the x term and the y edge is
					// used instead.
					k = xb / yb;
					t = (px - x0 + k * (y0 - py)) / (xc - yc * k);
					s = (py - y0 - t * yc) / yb;
				}
				else
				{
					k = yb / xb;
					t = (py - y0 + k * (x0 - px)) / (yc - xc * k);
					s = (px - x0 - t * xc) / xb;
				}

			}

			/// <summary>
			/// Rebuilds the point A + s*(B-A) + t*(C-A) in this image, truncated to whole pixels.
			/// With A=(0,0), B=(10,0), C=(0,10), s=0.3 and t=0.4, it reads the pixel at (3,4).
			/// </summary>
			private void GetRelativePixelColor(Bitmap DestBitmap, 
				Point PointA, 
				Point PointB, 
				Point PointC, 
				double s, 
				double t, 
				ref Color TargetColor)
			{	
				int xb = PointB.X - PointA.X;
				int yb = PointB.Y - PointA.Y;
				int xc = PointC.X - PointA.X;
				int yc = PointC.Y - PointA.Y;

				int px = PointA.X + (int)(s * xb + t * xc);
				int py = PointA.Y + (int)(s * yb + t * yc);
				
				// A point outside the bitmap gets a marker color instead of a sample: red for px <
				// 0, blue for py < 0, green for px >= Width and yellow for py >= Height. Only the
				// first test that matches applies.
				if (px < 0)
				{
					TargetColor = Color.Red;
					px = 0;
				}
				else if (py < 0)
				{
					TargetColor = Color.Blue;
					py = 0;
				}
				else if (px >= DestBitmap.Width)
				{
					TargetColor = Color.Green;
					px= DestBitmap.Width-1;
				}
				else if (py >= DestBitmap.Height)
				{
					TargetColor = Color.Yellow;
					py = DestBitmap.Height -1;
				}
				else
				{
					TargetColor = DestBitmap.GetPixel( px, py );
				}

			}

			/// <summary>
			/// Tries the cached triangle first, then scans all triangles in order and caches the
			/// first that contains the point. It returns -1 if none does.
			/// </summary>
			private int LocatePointInTriangle(Delaunay2D delPoints,
				Vector2 searchPoint)
			{
				int FoundPolyIndex = -1;

				// Fast N Dirty caching. Check it we still are in the same triangle
				if (sFoundTriangleIndex >= 0 )
				{		
					if (delPoints.InTriangle(sa, sb, sc, searchPoint))
						return sFoundTriangleIndex;
				}

				for(int i = 0; i < delPoints.m_iTriangleQuantity; i++)
				{
					a				= delPoints.m_akVertex[delPoints.m_akTriangle[i].m_aiVertex[0]];
					b				= delPoints.m_akVertex[delPoints.m_akTriangle[i].m_aiVertex[1]];
					c				= delPoints.m_akVertex[delPoints.m_akTriangle[i].m_aiVertex[2]];

					if (delPoints.InTriangle(a, b, c, searchPoint))
					{
						sa = a;
						sb = b;
						sc = c;
						sFoundTriangleIndex = i;
						return i;
					}
				}
			
				return FoundPolyIndex;
			}

		/// <summary>
		/// Asks first when there is unsaved data, then loads both boxes from the file, rebuilds the
		/// list and layout, and shows the path as the title.
		/// </summary>
		private void menuItemLoadWorkspace_Click(object sender, System.EventArgs e)
		{
			// Query for unsaved files
			if (Workspace.UnsavedDataExists == true)
			{
				if (MessageBox.Show("Unsaved Data exists! Do you really want to lose your changes?", 
					"Really Load?", 
					MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
					return;
			}

			// Load Workspace
			if (openFileWorkspace.ShowDialog() == DialogResult.OK)
			{

				Workspace.LoadWorkspace(openFileWorkspace.FileName,
					pictureBox1,
					pictureBox2);

				UpdateListBox();
				RepositionImages();
				this.Text = openFileWorkspace.FileName;
			}
		}

		private void menuItemSaveWorkspace_Click(object sender, System.EventArgs e)
		{
			// Save Workspace
			if (saveFileWorkspace.ShowDialog() == DialogResult.OK)
			{
				// Saves both boxes and their points to the chosen file, and shows its path as the
				// title.
				Workspace.SaveWorkspace(saveFileWorkspace.FileName,
					pictureBox1,
					pictureBox2);
				this.Text = saveFileWorkspace.FileName;
			}
		
		}

		/// <summary>
		/// When there is unsaved data, Yes discards the changes and closes. No offers a save
		/// dialog, but the close still goes ahead, since e.Cancel is never set.
		/// </summary>
		private void Morph_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Query for unsaved files
			if (Workspace.UnsavedDataExists)
			{
				if (MessageBox.Show("Unsaved Data exists! Do you really want to lose your changes?", 
					"Really quit?", 
					MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
					return;

				// Give the Save File Dialog
				if (saveFileWorkspace.ShowDialog() == DialogResult.OK)
				{
					Workspace.SaveWorkspace(saveFileWorkspace.FileName,
						pictureBox1,
						pictureBox2);
					this.Text = saveFileWorkspace.FileName;
				}
			}
		}

		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			// Shows the About box modally.
			AboutDlg KDlg = new AboutDlg();
			KDlg.ShowDialog();
		}

		private void menuItemSwapImages_Click(object sender, System.EventArgs e)
		{
			SwapImages();			
		}

	}
}
