/*
 * Saves and reloads a morph workspace as a pipe-delimited text file holding a source image path, a
 * destination image path and pairs of matching control points. SaveWorkspace writes point i of Src
 * and Dest together on one line. LoadWorkspace replays each line by setting and committing the
 * point on both images in file order, so the pairs line up again by index. Both methods clear the
 * unsaved-data flag when they finish.
 */
using System;
using System.IO;
using System.Drawing;

namespace Morph
{
	public class WorkspaceData
	{
		bool mUnsavedDataExists;
		public WorkspaceData()
		{
			mUnsavedDataExists = false;
		}

		public bool UnsavedDataExists
		{
			get { return mUnsavedDataExists; }
			set { mUnsavedDataExists = value; }
		}

		public bool LoadWorkspace(string WorkspaceName, MorphImage Src, MorphImage Dest)
		{
			int commentPos;
			string[] fields;
			Point pt;
			pt = new Point();

			using (StreamReader sr = new StreamReader(WorkspaceName))
			{

				string buffer;

				while ((buffer = sr.ReadLine()) != null)
				{
					// Before splitting, remove any comments...
					if ((commentPos = buffer.IndexOfAny(new char[] { '#' })) >= 0)
						buffer = buffer.Substring(0, commentPos);

					// The limit of 5 caps a point line at five fields, so "p|10|20|30|40" gives p,
					// 10, 20, 30, 40. A line left empty after comment removal yields one empty
					// field and matches no case.
					fields = buffer.Split(new char[] { '|' }, 5);

					switch (fields[0])
					{
						case "SourceFile":
							Src.LoadImage(fields[1]);
							break;
						case "DestinationFile":
							Dest.LoadImage(fields[1]);
							break;
						case "p":
							pt.X = int.Parse(fields[1]);
							pt.Y = int.Parse(fields[2]);
							Src.SetPointAbsolute(pt);
							Src.CommitPoint();
							pt.X = int.Parse(fields[3]);
							pt.Y = int.Parse(fields[4]);
							Dest.SetPointAbsolute(pt);
							Dest.CommitPoint();
							break;
					}
				}

			}

			// Turn off flags...
			mUnsavedDataExists = false;

			return true;
		}

		public bool SaveWorkspace(string WorkspaceName, MorphImage Src, MorphImage Dest)
		{
			using (StreamWriter Workspace = new StreamWriter(WorkspaceName))
			{
				Workspace.WriteLine("# -----------------------------------");
				Workspace.WriteLine("# Workspace for Morph");
				Workspace.Write("# The date is: ");
				Workspace.WriteLine(DateTime.Now);
				Workspace.WriteLine("# --------------------------------------------------------------");
				Workspace.WriteLine();

				Workspace.WriteLine("SourceFile|" + Src.mFileName);
				Workspace.WriteLine("DestinationFile|" + Dest.mFileName);
				Workspace.WriteLine();
				Workspace.WriteLine("# Src.x Src.y Dest.x Dest.x");

				Point pSrc;
				Point pDest;

				// Dest is indexed with Src's point count, so both images are expected to hold the
				// same number of points.
				for (int i = 0; i < Src.GetNumPoints(); i++)
				{
					pSrc = Src.GetPoint(i);
					Workspace.Write("p|" + pSrc.X + "|" + pSrc.Y);
					pDest = Dest.GetPoint(i);
					Workspace.WriteLine("|" + pDest.X + "|" + pDest.Y);
				}

				// Turn off flags...
				mUnsavedDataExists = false;
			}
			return true;
		}
	}
}
