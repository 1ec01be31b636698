/*
 * Shows a picture stretched to fill the control and keeps a list of feature points chosen on it,
 * stored in image pixel coordinates. A point is first held as a pending edit point, marked by -1
 * coordinates when absent, and only joins the list when committed. Init must run before the other
 * members, since it creates the point list and a placeholder bitmap that LoadImage later disposes.
 * On every paint, the stored points and the pending point are converted back to control
 * coordinates and drawn over the image.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Diagnostics;

namespace Morph
{
	public class MorphImage : PictureBox
	{
		private int mIdentity;

		// filename for picture
		public string mFileName;
		// features chesen from this picture
		public ArrayList mPointArray;
		// point we are working on (because we haven't committed it)
		private Point mEditPoint;
		// a point to highlight
		private int mHighlightedPoint;

		// max number of points
		private readonly int NUM_POINTS = 50;

		public int Identity
		{
			// to know if this is the left or right image control
			get{ return mIdentity;}
			set{ mIdentity = value;}
		}

		public MorphImage( int Identity )
		{
			mIdentity = Identity;
		}

		public void Init()
		{
			if( mPointArray != null )
				mPointArray.Clear();

			// Replaces any earlier list, so Init also clears all chosen points.
			mPointArray = new ArrayList( NUM_POINTS );
			mFileName = "";
			mEditPoint.X = -1;
			mEditPoint.Y = -1;
			mHighlightedPoint = -1;

			// A 1x1 placeholder keeps Image non-null for the scale conversions and for the Dispose
			// in LoadImage.
			Image = new Bitmap( 1, 1 );
			SizeMode = PictureBoxSizeMode.StretchImage;
			Invalidate();
		}

		public void LoadImage( string filename )
		{
			mFileName = filename;
			Image OldImage = Image;
			// Loading a new picture drops every point, because the old points belong to the old
			// picture.
			Image = new Bitmap( filename );
			OldImage.Dispose();
			SizeMode = PictureBoxSizeMode.StretchImage;

			ResetPoints();

			Invalidate();
		}

		public void ScaleImage( int width, int height )
		{
			// image aspect ratio
			double ar = (double)width/Image.Width;
			double ar2 = (double)height/Image.Height;

			// The smaller ratio keeps the aspect ratio and fits both sides, e.g. a 400x200 image
			// in a 300x300 area gives scale 0.75, size 300x150 and Top 75.
			double scale = Math.Min( ar, ar2 );

			Width = (int)(Image.Width*scale);
			Height = (int)(Image.Height*scale);

			// Identity 0 is centred in the area starting at x 0, any other identity in the next
			// area to its right, offset by width.
			if( mIdentity == 0 )
				Left = width/2 - Width/2;
			else
				Left = width/2 - Width/2 + width;

			Top = height/2 - Height/2;
		}

		public void SetPoint( Point p )
		{
			// Mouse positions arrive in control coordinates; SetPointAbsolute skips this step for
			// points already in image coordinates.
			PointPbToImage( ref p );
			Trace.WriteLine( "Set Point " + p.X + "," + p.Y );
			mEditPoint = p;
			Invalidate();
		}

		public void SetPointAbsolute( Point p )
		{
			Trace.WriteLine( "Set Point " + p.X + "," + p.Y );
			mEditPoint = p;
			Invalidate();
		}

		public void CommitPoint()
		{
			Trace.WriteLine( "Commit Point " );
			// Negative X means no edit point, so a commit without one does nothing.
			if( mEditPoint.X >= 0 )
			{
				mPointArray.Add( mEditPoint );
				mEditPoint.X = -1;
				mEditPoint.Y = -1;
				Invalidate();
			}
		}

		public bool EditPointExists()
		{
			return ( mEditPoint.X >= 0 );
		}

		public void DeletePoint( int i )
		{
			mPointArray.RemoveAt( i );
			// Removing a point shifts later indices, so the highlight is cleared.
			mHighlightedPoint = -1;
			Invalidate();
		}

		public void ResetPoints()
		{
			mPointArray.Clear();
			mHighlightedPoint = -1;
			Invalidate();
		}

		public int GetNumPoints()
		{
			return mPointArray.Count;
		}

		public Point GetPoint( int i )
		{
			// An index past the end yields Point.Empty instead of an error.
			if( i > mPointArray.Count-1 )
				return Point.Empty;
			else
				return (Point)mPointArray[i];
		}

		// translate a point in the picturebox into the image point
		public void PointPbToImage( ref Point p )
		{
			// Multiplying before dividing keeps integer precision, e.g. X 10 in a 300-wide control
			// over a 600-wide image gives 20.
			if( p.X != 0 )
				p.X = p.X * Image.Width/Width;

			if( p.Y != 0 )
				p.Y = p.Y * Image.Height/Height;
		}

		// translate a point in the image into the picture box point
		public Point PointImageToPb( Point p )
		{
			Point pNew = new Point();
			if( p.X != 0 )
				pNew.X = p.X * Width/Image.Width;
			else
				pNew.X = 0;

			if( p.Y != 0 )
				pNew.Y = p.Y * Height/Image.Height;
			else
				pNew.Y = 0;
			return pNew;
		}

		public void RenderMarkers( Graphics g )
		{
			SolidBrush red = new SolidBrush( Color.Red );
			SolidBrush blue = new SolidBrush( Color.Blue );
			SolidBrush green = new SolidBrush( Color.LightGreen );
			SolidBrush white = new SolidBrush( Color.White );
			SolidBrush black = new SolidBrush( Color.Black );

			// for each point, draw it
			Point p = new Point();
			for( int i = 0; i < mPointArray.Count; i++ )
			{
				p = PointImageToPb( (Point)mPointArray[i] );
				// Each marker is a 7-pixel disc centred on the point with a 3-pixel dot: red for
				// the highlighted point, light green for the others, blue with white for the
				// pending point.
				if( i == mHighlightedPoint )
				{
					g.FillEllipse( red, p.X-3, p.Y-3, 7, 7 );
					g.FillEllipse( black, p.X-1, p.Y-1, 3, 3 );
				}
				else
				{	
					g.FillEllipse( green, p.X-3, p.Y-3, 7, 7 );
					g.FillEllipse( black, p.X-1, p.Y-1, 3, 3 );
				}
			}

			// draw the point being worked on
			// scale it back to the picture box
			if( EditPointExists() )
			{
				p = PointImageToPb( mEditPoint );

				g.FillEllipse( blue, p.X-3, p.Y-3, 7, 7 );
				g.FillEllipse( white, p.X-1, p.Y-1, 3, 3 );
			}

			red.Dispose();
			white.Dispose();
			blue.Dispose();
			green.Dispose();
			black.Dispose();
		}

		public void HighlightMarker( int i )
		{
			// Passing -1 also passes this check and clears the highlight.
			if( i < mPointArray.Count )
			{
				mHighlightedPoint = i;
				Invalidate();
			}
		}			

		protected override void OnPaint( PaintEventArgs e )
		{
			// The base draws the picture first, so the markers appear on top of it.
			base.OnPaint( e );
			RenderMarkers( e.Graphics );
		}
	}
}
