/*
 * Holds the morph output settings as public fields and stores them as XML through XmlSerializer.
 * Open reads a settings file, or falls back to the constructor defaults when the file does not
 * exist. In both cases it remembers the path, so a later Save writes back to the same file.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace Morph
{
	public enum IMAGE_FORMAT
	{
		IMAGE_FORMAT_JPG,
		IMAGE_FORMAT_GIF
	}

	public class TransformationSettings
	{
		public int TargetWidth;
		public int TargetHeight;

		public int OriginalImageWidth;
		public int OriginalImageHeight;

		public bool DrawDelaunay = false;

		public int NumImagesToCreate;
		public double Divider;

		public string TargetPath;

		public string TemplateName;

		public int ScaleValue;
		public int ScaleButtonToShow;

		public int ImageCounter;

		public IMAGE_FORMAT ImageFormat;

		public int JpgQuality;

		private string _settings_filename;

		public TransformationSettings()
		{
			NumImagesToCreate = 10;

			ScaleValue = 100;
			ScaleButtonToShow = 0;	// button 1

			this.ImageFormat = IMAGE_FORMAT.IMAGE_FORMAT_JPG;

			this.JpgQuality = 50;

			// Composite format string in which {0:000} pads a number to three digits, so
			// formatting 7 with it gives morph007.
			this.TemplateName = "morph{0:000}";
		}

		public void Save()
		{
			StreamWriter sw = null;

			try
			{
				XmlSerializer writer = new XmlSerializer(typeof(TransformationSettings));
				sw = new StreamWriter(this._settings_filename);
				writer.Serialize(sw, this);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (sw != null) sw.Close();
			}
		}

		public static TransformationSettings Open(string Filename)
		{
			TransformationSettings ts;

			FileStream fs = null;

			try
			{
				XmlSerializer reader = new XmlSerializer(typeof(TransformationSettings));
				fs = new FileStream(Filename, FileMode.Open);
				XmlReaderSettings readerSettings = new XmlReaderSettings();
				readerSettings.DtdProcessing = DtdProcessing.Ignore;
				readerSettings.XmlResolver = null;
				ts = (TransformationSettings)reader.Deserialize(XmlReader.Create(fs, readerSettings));
				// The private path is not serialized, so it has to be set here for Save to know
				// where to write.
				ts._settings_filename = Filename;
			}
			catch (FileNotFoundException)
			{
				// Only a missing file falls back to defaults; other read or XML errors still reach
				// the caller.
				ts = new TransformationSettings();
				ts._settings_filename = Filename;
			}
			finally
			{
				if (fs != null) fs.Close();
			}

			return ts;
		}
	}
}
