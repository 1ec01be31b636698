/*
 * A settings dialog that gathers options for writing a sequence of generated images: how many to
 * make, whether to draw delaunay lines, target folder, file name template, start counter, format
 * with JPG quality, and output size. The caller assigns the public properties, shows the form, and
 * reads them back after OK or Cancel, which close it through their DialogResult. The track bars
 * hold the authoritative counts, quality and scale, while their text boxes mirror them and are
 * reconciled on Scroll and Leave. The size radio buttons enable the matching inputs and recompute
 * the width and height boxes from OriginalImageWidth/Height and the scale percent.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Morph
{
	public class SettingsDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.GroupBox groupBoxFiles;
		private System.Windows.Forms.GroupBox groupBoxImageSize;
		private System.Windows.Forms.GroupBox groupBoGeneration;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox checkBoxInsertDelaunay;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserTargetDirectory;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button buttonSelectTargetDirectory;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox textBoxBasename;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.GroupBox groupBoxFileFormat;
		private System.Windows.Forms.TrackBar trackBar2;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox textBoxNumImages;
		private System.Windows.Forms.TrackBar trackBar3;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.TextBox textBoxJpgQuality;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.TextBox textBoxTargetPath;
		private System.Windows.Forms.TextBox textBoxTargetSizePercent;
		private System.Windows.Forms.RadioButton radioButtonJpg;
		private System.Windows.Forms.RadioButton radioButtonGif;
		private System.Windows.Forms.RadioButton radioButtonSizeOriginal;
		private System.Windows.Forms.RadioButton radioButtonSizeScaled;
		private System.Windows.Forms.RadioButton radioButtonSizeFixed;
		private System.Windows.Forms.Label labelQuality;
		private System.Windows.Forms.Label labelNote;
		private System.Windows.Forms.NumericUpDown numericUpDownWidth;
		private System.Windows.Forms.NumericUpDown numericUpDownHeight;
		/// <summary>
		/// Unscaled source dimensions that the Original and Scaled size modes derive from; the
		/// ImageWidth/ImageHeight setters overwrite them.
		/// </summary>
		public int OriginalImageWidth;
		public int OriginalImageHeight;
		private System.Windows.Forms.TrackBar trackBarNumImages;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox textBoxImageCounter;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SettingsDlg()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Used by the size handlers until a caller assigns ImageWidth and ImageHeight.
			this.OriginalImageWidth = 10;
			this.OriginalImageHeight = 10;

			// These run after InitializeComponent, so the CheckedChanged handlers are already
			// wired and fire here, putting the quality and size controls into the JPG and Original
			// states.
			this.radioButtonJpg.Checked = true;
			this.radioButtonSizeOriginal.Checked = true;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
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
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.groupBoxFiles = new System.Windows.Forms.GroupBox();
			this.textBoxImageCounter = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.groupBoxFileFormat = new System.Windows.Forms.GroupBox();
			this.label12 = new System.Windows.Forms.Label();
			this.textBoxJpgQuality = new System.Windows.Forms.TextBox();
			this.labelNote = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.trackBar2 = new System.Windows.Forms.TrackBar();
			this.labelQuality = new System.Windows.Forms.Label();
			this.radioButtonGif = new System.Windows.Forms.RadioButton();
			this.radioButtonJpg = new System.Windows.Forms.RadioButton();
			this.label4 = new System.Windows.Forms.Label();
			this.textBoxBasename = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.buttonSelectTargetDirectory = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.textBoxTargetPath = new System.Windows.Forms.TextBox();
			this.groupBoxImageSize = new System.Windows.Forms.GroupBox();
			this.numericUpDownHeight = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownWidth = new System.Windows.Forms.NumericUpDown();
			this.label11 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.textBoxTargetSizePercent = new System.Windows.Forms.TextBox();
			this.trackBar3 = new System.Windows.Forms.TrackBar();
			this.radioButtonSizeFixed = new System.Windows.Forms.RadioButton();
			this.radioButtonSizeScaled = new System.Windows.Forms.RadioButton();
			this.radioButtonSizeOriginal = new System.Windows.Forms.RadioButton();
			this.groupBoGeneration = new System.Windows.Forms.GroupBox();
			this.checkBoxInsertDelaunay = new System.Windows.Forms.CheckBox();
			this.textBoxNumImages = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.trackBarNumImages = new System.Windows.Forms.TrackBar();
			this.folderBrowserTargetDirectory = new System.Windows.Forms.FolderBrowserDialog();
			this.groupBoxFiles.SuspendLayout();
			this.groupBoxFileFormat.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBar2)).BeginInit();
			this.groupBoxImageSize.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownHeight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownWidth)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBar3)).BeginInit();
			this.groupBoGeneration.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBarNumImages)).BeginInit();
			this.SuspendLayout();
			// 
			// buttonOk
			// 
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.Location = new System.Drawing.Point(384, 520);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(104, 24);
			this.buttonOk.TabIndex = 0;
			this.buttonOk.Text = "OK";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(496, 520);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(96, 24);
			this.buttonCancel.TabIndex = 1;
			this.buttonCancel.Text = "Cancel";
			// 
			// groupBoxFiles
			// 
			this.groupBoxFiles.Controls.Add(this.textBoxImageCounter);
			this.groupBoxFiles.Controls.Add(this.label5);
			this.groupBoxFiles.Controls.Add(this.groupBoxFileFormat);
			this.groupBoxFiles.Controls.Add(this.label4);
			this.groupBoxFiles.Controls.Add(this.textBoxBasename);
			this.groupBoxFiles.Controls.Add(this.label3);
			this.groupBoxFiles.Controls.Add(this.buttonSelectTargetDirectory);
			this.groupBoxFiles.Controls.Add(this.label2);
			this.groupBoxFiles.Controls.Add(this.textBoxTargetPath);
			this.groupBoxFiles.Location = new System.Drawing.Point(8, 128);
			this.groupBoxFiles.Name = "groupBoxFiles";
			this.groupBoxFiles.Size = new System.Drawing.Size(584, 224);
			this.groupBoxFiles.TabIndex = 2;
			this.groupBoxFiles.TabStop = false;
			this.groupBoxFiles.Text = "Files";
			// 
			// textBoxImageCounter
			// 
			this.textBoxImageCounter.Location = new System.Drawing.Point(384, 56);
			this.textBoxImageCounter.Name = "textBoxImageCounter";
			this.textBoxImageCounter.Size = new System.Drawing.Size(120, 20);
			this.textBoxImageCounter.TabIndex = 8;
			this.textBoxImageCounter.Text = "0";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(296, 56);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(88, 16);
			this.label5.TabIndex = 7;
			this.label5.Text = "Start counting at";
			// 
			// groupBoxFileFormat
			// 
			this.groupBoxFileFormat.Controls.Add(this.label12);
			this.groupBoxFileFormat.Controls.Add(this.textBoxJpgQuality);
			this.groupBoxFileFormat.Controls.Add(this.labelNote);
			this.groupBoxFileFormat.Controls.Add(this.label7);
			this.groupBoxFileFormat.Controls.Add(this.label6);
			this.groupBoxFileFormat.Controls.Add(this.trackBar2);
			this.groupBoxFileFormat.Controls.Add(this.labelQuality);
			this.groupBoxFileFormat.Controls.Add(this.radioButtonGif);
			this.groupBoxFileFormat.Controls.Add(this.radioButtonJpg);
			this.groupBoxFileFormat.Location = new System.Drawing.Point(8, 120);
			this.groupBoxFileFormat.Name = "groupBoxFileFormat";
			this.groupBoxFileFormat.Size = new System.Drawing.Size(568, 96);
			this.groupBoxFileFormat.TabIndex = 6;
			this.groupBoxFileFormat.TabStop = false;
			this.groupBoxFileFormat.Text = "File format";
			// 
			// label12
			// 
			this.label12.Location = new System.Drawing.Point(336, 16);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(16, 16);
			this.label12.TabIndex = 8;
			this.label12.Text = "%";
			// 
			// textBoxJpgQuality
			// 
			this.textBoxJpgQuality.Enabled = false;
			this.textBoxJpgQuality.Location = new System.Drawing.Point(304, 16);
			this.textBoxJpgQuality.Name = "textBoxJpgQuality";
			this.textBoxJpgQuality.Size = new System.Drawing.Size(32, 20);
			this.textBoxJpgQuality.TabIndex = 7;
			this.textBoxJpgQuality.Text = "50";
			// 
			// labelNote
			// 
			this.labelNote.Location = new System.Drawing.Point(240, 72);
			this.labelNote.Name = "labelNote";
			this.labelNote.Size = new System.Drawing.Size(312, 16);
			this.labelNote.TabIndex = 6;
			this.labelNote.Text = "Note: 50% is just fine. Small pictures and good image quality.";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(144, 16);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(32, 16);
			this.label7.TabIndex = 5;
			this.label7.Text = "10%";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(520, 16);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(40, 16);
			this.label6.TabIndex = 4;
			this.label6.Text = "100%";
			// 
			// trackBar2
			// 
			this.trackBar2.Location = new System.Drawing.Point(136, 32);
			this.trackBar2.Maximum = 100;
			this.trackBar2.Minimum = 10;
			this.trackBar2.Name = "trackBar2";
			this.trackBar2.Size = new System.Drawing.Size(424, 45);
			this.trackBar2.TabIndex = 3;
			this.trackBar2.Value = 50;
			this.trackBar2.Scroll += new System.EventHandler(this.trackBar2_Scroll);
			// 
			// labelQuality
			// 
			this.labelQuality.Location = new System.Drawing.Point(72, 40);
			this.labelQuality.Name = "labelQuality";
			this.labelQuality.Size = new System.Drawing.Size(72, 16);
			this.labelQuality.TabIndex = 2;
			this.labelQuality.Text = "JPG-Quality";
			// 
			// radioButtonGif
			// 
			this.radioButtonGif.Location = new System.Drawing.Point(16, 64);
			this.radioButtonGif.Name = "radioButtonGif";
			this.radioButtonGif.Size = new System.Drawing.Size(48, 24);
			this.radioButtonGif.TabIndex = 1;
			this.radioButtonGif.Text = "gif";
			this.radioButtonGif.CheckedChanged += new System.EventHandler(this.radioButtonGif_CheckedChanged);
			// 
			// radioButtonJpg
			// 
			this.radioButtonJpg.Location = new System.Drawing.Point(16, 32);
			this.radioButtonJpg.Name = "radioButtonJpg";
			this.radioButtonJpg.Size = new System.Drawing.Size(48, 24);
			this.radioButtonJpg.TabIndex = 0;
			this.radioButtonJpg.Text = "jpg";
			this.radioButtonJpg.CheckedChanged += new System.EventHandler(this.radioButtonJpg_CheckedChanged);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(112, 88);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(312, 16);
			this.label4.TabIndex = 5;
			this.label4.Text = "morph{0:000} -> filenames will be morph000, morph001 ...";
			// 
			// textBoxBasename
			// 
			this.textBoxBasename.Location = new System.Drawing.Point(112, 56);
			this.textBoxBasename.Name = "textBoxBasename";
			this.textBoxBasename.Size = new System.Drawing.Size(128, 20);
			this.textBoxBasename.TabIndex = 4;
			this.textBoxBasename.Text = "morph{0:000}";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(48, 56);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(64, 16);
			this.label3.TabIndex = 3;
			this.label3.Text = "Basename";
			// 
			// buttonSelectTargetDirectory
			// 
			this.buttonSelectTargetDirectory.Location = new System.Drawing.Point(536, 24);
			this.buttonSelectTargetDirectory.Name = "buttonSelectTargetDirectory";
			this.buttonSelectTargetDirectory.Size = new System.Drawing.Size(40, 24);
			this.buttonSelectTargetDirectory.TabIndex = 2;
			this.buttonSelectTargetDirectory.Text = "...";
			this.buttonSelectTargetDirectory.Click += new System.EventHandler(this.buttonSelectTargetDirectory_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(24, 24);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(88, 23);
			this.label2.TabIndex = 1;
			this.label2.Text = "Target directory";
			// 
			// textBoxTargetPath
			// 
			this.textBoxTargetPath.Location = new System.Drawing.Point(112, 24);
			this.textBoxTargetPath.Name = "textBoxTargetPath";
			this.textBoxTargetPath.Size = new System.Drawing.Size(416, 20);
			this.textBoxTargetPath.TabIndex = 0;
			this.textBoxTargetPath.Text = "";
			// 
			// groupBoxImageSize
			// 
			this.groupBoxImageSize.Controls.Add(this.numericUpDownHeight);
			this.groupBoxImageSize.Controls.Add(this.numericUpDownWidth);
			this.groupBoxImageSize.Controls.Add(this.label11);
			this.groupBoxImageSize.Controls.Add(this.label10);
			this.groupBoxImageSize.Controls.Add(this.label9);
			this.groupBoxImageSize.Controls.Add(this.textBoxTargetSizePercent);
			this.groupBoxImageSize.Controls.Add(this.trackBar3);
			this.groupBoxImageSize.Controls.Add(this.radioButtonSizeFixed);
			this.groupBoxImageSize.Controls.Add(this.radioButtonSizeScaled);
			this.groupBoxImageSize.Controls.Add(this.radioButtonSizeOriginal);
			this.groupBoxImageSize.Location = new System.Drawing.Point(8, 368);
			this.groupBoxImageSize.Name = "groupBoxImageSize";
			this.groupBoxImageSize.Size = new System.Drawing.Size(584, 144);
			this.groupBoxImageSize.TabIndex = 3;
			this.groupBoxImageSize.TabStop = false;
			this.groupBoxImageSize.Text = "Target Image Size";
			// 
			// numericUpDownHeight
			// 
			this.numericUpDownHeight.Location = new System.Drawing.Point(344, 112);
			this.numericUpDownHeight.Maximum = new System.Decimal(new int[] {
																				4096,
																				0,
																				0,
																				0});
			this.numericUpDownHeight.Minimum = new System.Decimal(new int[] {
																				1,
																				0,
																				0,
																				0});
			this.numericUpDownHeight.Name = "numericUpDownHeight";
			this.numericUpDownHeight.Size = new System.Drawing.Size(80, 20);
			this.numericUpDownHeight.TabIndex = 9;
			this.numericUpDownHeight.Value = new System.Decimal(new int[] {
																			  1,
																			  0,
																			  0,
																			  0});
			// 
			// numericUpDownWidth
			// 
			this.numericUpDownWidth.Location = new System.Drawing.Point(176, 112);
			this.numericUpDownWidth.Maximum = new System.Decimal(new int[] {
																			   4096,
																			   0,
																			   0,
																			   0});
			this.numericUpDownWidth.Minimum = new System.Decimal(new int[] {
																			   1,
																			   0,
																			   0,
																			   0});
			this.numericUpDownWidth.Name = "numericUpDownWidth";
			this.numericUpDownWidth.Size = new System.Drawing.Size(80, 20);
			this.numericUpDownWidth.TabIndex = 8;
			this.numericUpDownWidth.Value = new System.Decimal(new int[] {
																			 1,
																			 0,
																			 0,
																			 0});
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(296, 112);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(40, 16);
			this.label11.TabIndex = 7;
			this.label11.Text = "Height";
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(136, 112);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(40, 16);
			this.label10.TabIndex = 6;
			this.label10.Text = "Width";
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(552, 64);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(16, 16);
			this.label9.TabIndex = 5;
			this.label9.Text = "%";
			// 
			// textBoxTargetSizePercent
			// 
			this.textBoxTargetSizePercent.Location = new System.Drawing.Point(496, 64);
			this.textBoxTargetSizePercent.Name = "textBoxTargetSizePercent";
			this.textBoxTargetSizePercent.Size = new System.Drawing.Size(56, 20);
			this.textBoxTargetSizePercent.TabIndex = 4;
			this.textBoxTargetSizePercent.Text = "100";
			this.textBoxTargetSizePercent.Leave += new System.EventHandler(this.textBoxTargetSizePercent_Leave);
			// 
			// trackBar3
			// 
			this.trackBar3.LargeChange = 100;
			this.trackBar3.Location = new System.Drawing.Point(88, 56);
			this.trackBar3.Maximum = 500;
			this.trackBar3.Minimum = 1;
			this.trackBar3.Name = "trackBar3";
			this.trackBar3.Size = new System.Drawing.Size(400, 45);
			this.trackBar3.TabIndex = 3;
			this.trackBar3.TickFrequency = 10;
			this.trackBar3.Value = 100;
			this.trackBar3.Scroll += new System.EventHandler(this.trackBar3_Scroll);
			// 
			// radioButtonSizeFixed
			// 
			this.radioButtonSizeFixed.Location = new System.Drawing.Point(16, 104);
			this.radioButtonSizeFixed.Name = "radioButtonSizeFixed";
			this.radioButtonSizeFixed.Size = new System.Drawing.Size(88, 24);
			this.radioButtonSizeFixed.TabIndex = 2;
			this.radioButtonSizeFixed.Text = "Fixed Size";
			this.radioButtonSizeFixed.CheckedChanged += new System.EventHandler(this.radioButtonSizeFixed_CheckedChanged);
			// 
			// radioButtonSizeScaled
			// 
			this.radioButtonSizeScaled.Location = new System.Drawing.Point(16, 56);
			this.radioButtonSizeScaled.Name = "radioButtonSizeScaled";
			this.radioButtonSizeScaled.Size = new System.Drawing.Size(72, 32);
			this.radioButtonSizeScaled.TabIndex = 1;
			this.radioButtonSizeScaled.Text = "Scaled";
			this.radioButtonSizeScaled.CheckedChanged += new System.EventHandler(this.radioButtonSizeScaled_CheckedChanged);
			// 
			// radioButtonSizeOriginal
			// 
			this.radioButtonSizeOriginal.Location = new System.Drawing.Point(16, 24);
			this.radioButtonSizeOriginal.Name = "radioButtonSizeOriginal";
			this.radioButtonSizeOriginal.Size = new System.Drawing.Size(176, 24);
			this.radioButtonSizeOriginal.TabIndex = 0;
			this.radioButtonSizeOriginal.Text = "Like input images (100 %)";
			this.radioButtonSizeOriginal.CheckedChanged += new System.EventHandler(this.radioButtonSizeOriginal_CheckedChanged);
			// 
			// groupBoGeneration
			// 
			this.groupBoGeneration.Controls.Add(this.checkBoxInsertDelaunay);
			this.groupBoGeneration.Controls.Add(this.textBoxNumImages);
			this.groupBoGeneration.Controls.Add(this.label1);
			this.groupBoGeneration.Controls.Add(this.trackBarNumImages);
			this.groupBoGeneration.Location = new System.Drawing.Point(8, 8);
			this.groupBoGeneration.Name = "groupBoGeneration";
			this.groupBoGeneration.Size = new System.Drawing.Size(584, 112);
			this.groupBoGeneration.TabIndex = 5;
			this.groupBoGeneration.TabStop = false;
			this.groupBoGeneration.Text = "Image Generation";
			// 
			// checkBoxInsertDelaunay
			// 
			this.checkBoxInsertDelaunay.Location = new System.Drawing.Point(16, 80);
			this.checkBoxInsertDelaunay.Name = "checkBoxInsertDelaunay";
			this.checkBoxInsertDelaunay.Size = new System.Drawing.Size(336, 24);
			this.checkBoxInsertDelaunay.TabIndex = 3;
			this.checkBoxInsertDelaunay.Text = "Insert delaunay lines (interesting, but not really useful)";
			// 
			// textBoxNumImages
			// 
			this.textBoxNumImages.Location = new System.Drawing.Point(528, 40);
			this.textBoxNumImages.Name = "textBoxNumImages";
			this.textBoxNumImages.Size = new System.Drawing.Size(48, 20);
			this.textBoxNumImages.TabIndex = 2;
			this.textBoxNumImages.Text = "10";
			this.textBoxNumImages.TextChanged += new System.EventHandler(this.textBoxNumImages_TextChanged);
			this.textBoxNumImages.Leave += new System.EventHandler(this.textBoxNumImages_Leave);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(440, 23);
			this.label1.TabIndex = 1;
			this.label1.Text = "How many images do you want to generate? Note: Minimum is two!";
			// 
			// trackBarNumImages
			// 
			this.trackBarNumImages.Location = new System.Drawing.Point(8, 40);
			this.trackBarNumImages.Maximum = 50;
			this.trackBarNumImages.Minimum = 2;
			this.trackBarNumImages.Name = "trackBarNumImages";
			this.trackBarNumImages.Size = new System.Drawing.Size(512, 45);
			this.trackBarNumImages.TabIndex = 0;
			this.trackBarNumImages.Value = 10;
			this.trackBarNumImages.Scroll += new System.EventHandler(this.trackBarNumImages_Scroll);
			// 
			// folderBrowserTargetDirectory
			// 
			this.folderBrowserTargetDirectory.Description = "Select Target Directory";
			// 
			// SettingsDlg
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(602, 552);
			this.ControlBox = false;
			this.Controls.Add(this.groupBoGeneration);
			this.Controls.Add(this.groupBoxImageSize);
			this.Controls.Add(this.groupBoxFiles);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOk);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SettingsDlg";
			this.Text = "Settings";
			this.groupBoxFiles.ResumeLayout(false);
			this.groupBoxFileFormat.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.trackBar2)).EndInit();
			this.groupBoxImageSize.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownHeight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownWidth)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBar3)).EndInit();
			this.groupBoGeneration.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.trackBarNumImages)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// NumericUpDown.Value throws ArgumentOutOfRangeException outside Minimum..Maximum (1..4096
		/// here), so every computed size is passed through this first. For example, a width of 5000
		/// becomes 4096, and 1% of 50 (50*1/100 = 0) becomes 1.
		/// </summary>
		private static decimal ClampToRange(NumericUpDown box, int value)
		{
			decimal result = value;
			if(result < box.Minimum)
				result = box.Minimum;
			if(result > box.Maximum)
				result = box.Maximum;
			return result;
		}

		private void trackBarNumImages_Scroll(object sender, System.EventArgs e)
		{
			textBoxNumImages.Text = trackBarNumImages.Value.ToString();
		}

		private void buttonSelectTargetDirectory_Click(object sender, System.EventArgs e)
		{
			// Opens the browser at the folder currently typed, and the text changes only if the
			// user confirms.
			this.folderBrowserTargetDirectory.SelectedPath = textBoxTargetPath.Text;
			if(folderBrowserTargetDirectory.ShowDialog() == DialogResult.OK)
			{
				textBoxTargetPath.Text = folderBrowserTargetDirectory.SelectedPath;
			}
		}

		private void trackBar2_Scroll(object sender, System.EventArgs e)
		{
			// The quality text box is disabled in the designer, so it only displays the track bar
			// value.
			this.textBoxJpgQuality.Text = this.trackBar2.Value.ToString();
		}

		private void trackBar3_Scroll(object sender, System.EventArgs e)
		{
			this.textBoxTargetSizePercent.Text = this.trackBar3.Value.ToString();
			// Integer arithmetic that multiplies before dividing, so small percentages do not
			// collapse to zero early. For example, 333 at 150% gives 49950/100 = 499.
			this.numericUpDownWidth.Value = ClampToRange(this.numericUpDownWidth, this.OriginalImageWidth * this.trackBar3.Value / 100);
			this.numericUpDownHeight.Value = ClampToRange(this.numericUpDownHeight, this.OriginalImageHeight * this.trackBar3.Value / 100);
		}

		/// <summary>
		/// A typed percentage in the track bar's 1..500 range moves the track bar; the text and the
		/// size then follow the track bar, so other text reverts.
		/// </summary>
		private void textBoxTargetSizePercent_Leave(object sender, System.EventArgs e)
		{
			int val;
			// TryParse avoids exceptions on junk text, and the range check is needed because
			// TrackBar.Value throws outside 1..500.
			if(Int32.TryParse(this.textBoxTargetSizePercent.Text, out val) && val >= this.trackBar3.Minimum && val <= this.trackBar3.Maximum)
				this.trackBar3.Value = val;
			trackBar3_Scroll(sender, e);
		}

		private void radioButtonJpg_CheckedChanged(object sender, System.EventArgs e)
		{
			this.labelQuality.Enabled = true;
			this.trackBar2.Enabled = true;
			this.labelNote.Enabled = true;
		}

		private void radioButtonGif_CheckedChanged(object sender, System.EventArgs e)
		{
			this.labelQuality.Enabled = false;
			this.trackBar2.Enabled = false;
			this.labelNote.Enabled = false;
		}

		/// <summary>
		/// Original mode shows the source size in the numeric boxes and locks both the scale and
		/// fixed-size inputs.
		/// </summary>
		private void radioButtonSizeOriginal_CheckedChanged(object sender, System.EventArgs e)
		{
			this.numericUpDownWidth.Enabled = false;
			this.numericUpDownHeight.Enabled = false;
			this.trackBar3.Enabled = false;
			this.textBoxTargetSizePercent.Enabled = false;

			this.numericUpDownWidth.Value = ClampToRange(this.numericUpDownWidth, this.OriginalImageWidth);
			this.numericUpDownHeight.Value = ClampToRange(this.numericUpDownHeight, this.OriginalImageHeight);
		}

		private void radioButtonSizeScaled_CheckedChanged(object sender, System.EventArgs e)
		{
			this.numericUpDownWidth.Enabled = false;
			this.numericUpDownHeight.Enabled = false;
			this.trackBar3.Enabled = true;
			this.textBoxTargetSizePercent.Enabled = true;

			// Recomputes from the current percent so the boxes show the scaled size as soon as
			// this mode is chosen.
			this.numericUpDownWidth.Value = ClampToRange(this.numericUpDownWidth, this.OriginalImageWidth * this.trackBar3.Value / 100);
			this.numericUpDownHeight.Value = ClampToRange(this.numericUpDownHeight, this.OriginalImageHeight * this.trackBar3.Value / 100);
		}

		/// <summary>
		/// Fixed mode keeps whatever sizes the previous mode left in the boxes as the starting
		/// point for user edits.
		/// </summary>
		private void radioButtonSizeFixed_CheckedChanged(object sender, System.EventArgs e)
		{
			this.numericUpDownWidth.Enabled = true;
			this.numericUpDownHeight.Enabled = true;
			this.trackBar3.Enabled = false;
			this.textBoxTargetSizePercent.Enabled = false;
		}

		// getters  + setters
		public int ImageWidth
		{
			get
			{
				// Only Fixed mode reads the clamped box. Original returns the field as is, and
				// Scaled returns the raw product, so a width of 3 at 10% yields 3*10/100 = 0.
				if(this.radioButtonSizeFixed.Checked == true) 
					return (int)this.numericUpDownWidth.Value;
				else if(this.radioButtonSizeOriginal.Checked == true)
					return this.OriginalImageWidth;
				return (this.OriginalImageWidth * this.trackBar3.Value / 100);
			}

			set
			{
				// Updates the base for later scaling and the box, but leaves the selected size
				// mode unchanged.
				this.OriginalImageWidth = value;
				this.numericUpDownWidth.Value = ClampToRange(this.numericUpDownWidth, value);
			}
		}

		public int ImageHeight
		{	
			get
			{
				if(this.radioButtonSizeFixed.Checked == true) 
					return (int)this.numericUpDownHeight.Value;
				else if(this.radioButtonSizeOriginal.Checked == true)
					return this.OriginalImageHeight;
				return (this.OriginalImageHeight * this.trackBar3.Value / 100);
			}

			set
			{
				this.OriginalImageHeight = value;
				this.numericUpDownHeight.Value = ClampToRange(this.numericUpDownHeight, value);
			}
		}

		public bool DrawDelaunay
		{
			get
			{
				return this.checkBoxInsertDelaunay.Checked;
			}
			set
			{
				this.checkBoxInsertDelaunay.Checked = value;
			}
		}

		public int NumImagesToCreate
		{
			get
			{
				return this.trackBarNumImages.Value;
			}
			set
			{
				// No clamping here. TrackBar.Value throws for values outside 2..50.
				this.trackBarNumImages.Value = value;
				this.textBoxNumImages.Text = value.ToString();
			}
		}

		public string TargetPath
		{
			get
			{
				return this.textBoxTargetPath.Text;
			}
			set
			{
				this.textBoxTargetPath.Text = value;
			}
		}

		public string TemplateName
		{
			get
			{
				return this.textBoxBasename.Text;
			}
			set
			{
				this.textBoxBasename.Text = value;
			}
		}

		public int ScaleValue
		{
			get
			{
				return this.trackBar3.Value;
			}
			set
			{
				// Only values above 1 are applied, so 1 and lower are silently ignored. Values
				// above 500 make TrackBar.Value throw. The width and height boxes are not
				// recomputed here.
				if(value > this.trackBar3.Minimum)
				{
					this.trackBar3.Value = value;
					this.textBoxTargetSizePercent.Text = value.ToString();
				}
			}
		}

		/// <summary>
		/// Encodes the size mode as 0 = Original, 1 = Scaled, 2 = Fixed. The setter ignores other
		/// numbers, and checking a button runs its CheckedChanged handler.
		/// </summary>
		public int ScaleButtonToShow
		{
			get
			{
				if(this.radioButtonSizeOriginal.Checked == true)
					return 0;
				else if(this.radioButtonSizeScaled.Checked == true)
					return 1;
				else
					return 2;
			}

			set
			{
				switch(value)
				{
					case 0:
						this.radioButtonSizeOriginal.Checked = true;
						break;
					case 1:
						this.radioButtonSizeScaled.Checked = true;
						break;
					case 2:
						this.radioButtonSizeFixed.Checked = true;
						break;
				}
			}

		}
	
		public int ImageNumber
		{
			get
			{
				int result = 0;
				try
				{
					// Empty, non-numeric or overflowing text throws, and the value is then
					// reported as 0.
					result = Int32.Parse(this.textBoxImageCounter.Text);
				}
				catch(Exception)
				{
					result = 0;
				}
				return result;
			}

			set
			{
				this.textBoxImageCounter.Text = value.ToString();
			}
		}

		public int JpgQuality
		{
			get
			{
				return this.trackBar2.Value;
			}
			set
			{
				// Clamps to the track bar's 10..100, so 150 becomes 100 and 0 becomes 10, before
				// updating both the track bar and its text.
				if(value < this.trackBar2.Minimum) 
					value = this.trackBar2.Minimum;
				if(value > this.trackBar2.Maximum) 
					value = this.trackBar2.Maximum;
				this.trackBar2.Value = value;
				this.textBoxJpgQuality.Text = value.ToString();
			}
		}

		public IMAGE_FORMAT ImageFormat
		{
			get
			{
				// Anything other than a checked JPG button is reported as GIF. The setter leaves
				// the selection unchanged for other enum values.
				if(this.radioButtonJpg.Checked == true) 
					return IMAGE_FORMAT.IMAGE_FORMAT_JPG;
				else
					return IMAGE_FORMAT.IMAGE_FORMAT_GIF;
			}
			set
			{
				switch(value)
				{
					case IMAGE_FORMAT.IMAGE_FORMAT_JPG:
						this.radioButtonJpg.Checked = true;
						break;
					case IMAGE_FORMAT.IMAGE_FORMAT_GIF:
						this.radioButtonGif.Checked = true;
						break;
				}
			}
		}

		private void textBoxNumImages_TextChanged(object sender, System.EventArgs e)
		{
			
		}

		/// <summary>
		/// Text in the track bar's 2..50 range is committed. Out-of-range numbers revert to the
		/// track bar's value, and unparsable text sets both to 10.
		/// </summary>
		private void textBoxNumImages_Leave(object sender, System.EventArgs e)
		{
			try
			{
				int val = Int32.Parse(this.textBoxNumImages.Text);
				if(val >= this.trackBarNumImages.Minimum && val <= this.trackBarNumImages.Maximum)
				{
					this.trackBarNumImages.Value = val;
				}
				else
				{
					this.textBoxNumImages.Text = this.trackBarNumImages.Value.ToString();
				}
			}
			catch(Exception)
			{
				// Falls back to the designer default of 10, which lies inside the 2..50 range.
				this.trackBarNumImages.Value = 10;
				this.textBoxNumImages.Text = "10";
			}
		}
	}
}
