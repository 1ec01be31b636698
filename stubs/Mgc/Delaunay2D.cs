// Stand-in for the outside Mgc geometry library, which no package registry serves: only the
// members that Morph calls, written from those callers. The triangulation is a real one
// (Bowyer-Watson); points that repeat an earlier point are left out of the triangles.
using System;
using System.Collections.Generic;

namespace Mgc
{
	public class Delaunay2D
	{
		public class Triangle
		{
			public int[] m_aiVertex = new int[3];
		}

		public class Edge
		{
			public int[] m_aiVertex = new int[2];
		}

		public Vector2[] m_akVertex;
		public int m_iTriangleQuantity;
		public Triangle[] m_akTriangle;
		public int m_iEdgeQuantity;
		public Edge[] m_akEdge;

		public Delaunay2D( Vector2[] akVertex )
		{
			m_akVertex = akVertex;
			int n = akVertex.Length;

			// Three extra points far outside the bounding box enclose every vertex.
			double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
			foreach( Vector2 v in akVertex )
			{
				minX = Math.Min( minX, v.x );
				minY = Math.Min( minY, v.y );
				maxX = Math.Max( maxX, v.x );
				maxY = Math.Max( maxY, v.y );
			}
			double size = Math.Max( Math.Max( maxX - minX, maxY - minY ), 1.0 ) * 1000.0;
			double midX = ( minX + maxX ) / 2, midY = ( minY + maxY ) / 2;
			double[] px = new double[n + 3];
			double[] py = new double[n + 3];
			for( int i = 0; i < n; i++ )
			{
				px[i] = akVertex[i].x;
				py[i] = akVertex[i].y;
			}
			px[n] = midX - size;		py[n] = midY - size;
			px[n + 1] = midX + size;	py[n + 1] = midY - size;
			px[n + 2] = midX;			py[n + 2] = midY + size;

			List<int[]> triangles = new List<int[]>();
			triangles.Add( Ccw( px, py, n, n + 1, n + 2 ) );

			for( int i = 0; i < n; i++ )
			{
				if( IsRepeated( px, py, i ) )
					continue;

				// Triangles whose circumcircle holds the point are removed; the edges of the hole
				// that only one of them has are joined to the point.
				List<int[]> bad = triangles.FindAll( t => InCircle( px, py, t, px[i], py[i] ) );
				Dictionary<long, int[]> boundary = new Dictionary<long, int[]>();
				foreach( int[] t in bad )
				{
					for( int e = 0; e < 3; e++ )
					{
						int a = t[e], b = t[( e + 1 ) % 3];
						long key = EdgeKey( a, b );
						if( boundary.ContainsKey( key ) )
							boundary.Remove( key );
						else
							boundary.Add( key, new int[] { a, b } );
					}
					triangles.Remove( t );
				}
				foreach( int[] e in boundary.Values )
					triangles.Add( new int[] { e[0], e[1], i } );
			}

			triangles.RemoveAll( t => t[0] >= n || t[1] >= n || t[2] >= n );

			m_iTriangleQuantity = triangles.Count;
			m_akTriangle = new Triangle[triangles.Count];
			Dictionary<long, Edge> edges = new Dictionary<long, Edge>();
			for( int i = 0; i < triangles.Count; i++ )
			{
				m_akTriangle[i] = new Triangle();
				m_akTriangle[i].m_aiVertex = triangles[i];
				for( int e = 0; e < 3; e++ )
				{
					int a = triangles[i][e], b = triangles[i][( e + 1 ) % 3];
					long key = EdgeKey( a, b );
					if( !edges.ContainsKey( key ) )
					{
						Edge edge = new Edge();
						edge.m_aiVertex[0] = a;
						edge.m_aiVertex[1] = b;
						edges.Add( key, edge );
					}
				}
			}
			m_iEdgeQuantity = edges.Count;
			m_akEdge = new List<Edge>( edges.Values ).ToArray();
		}

		/// <summary>
		/// True when p lies inside triangle abc or on its edge, whichever way abc winds.
		/// </summary>
		public bool InTriangle( Vector2 a, Vector2 b, Vector2 c, Vector2 p )
		{
			double d1 = Cross( a.x, a.y, b.x, b.y, p.x, p.y );
			double d2 = Cross( b.x, b.y, c.x, c.y, p.x, p.y );
			double d3 = Cross( c.x, c.y, a.x, a.y, p.x, p.y );
			bool hasNeg = d1 < 0 || d2 < 0 || d3 < 0;
			bool hasPos = d1 > 0 || d2 > 0 || d3 > 0;
			return !( hasNeg && hasPos );
		}

		private static double Cross( double ax, double ay, double bx, double by, double px, double py )
		{
			return ( bx - ax ) * ( py - ay ) - ( by - ay ) * ( px - ax );
		}

		private static bool IsRepeated( double[] px, double[] py, int i )
		{
			for( int j = 0; j < i; j++ )
			{
				if( px[j] == px[i] && py[j] == py[i] )
					return true;
			}
			return false;
		}

		private static long EdgeKey( int a, int b )
		{
			return ( (long)Math.Min( a, b ) << 32 ) | (uint)Math.Max( a, b );
		}

		private static int[] Ccw( double[] px, double[] py, int a, int b, int c )
		{
			if( Cross( px[a], py[a], px[b], py[b], px[c], py[c] ) < 0 )
				return new int[] { a, c, b };
			return new int[] { a, b, c };
		}

		// Strictly inside the circumcircle of counter-clockwise triangle t.
		private static bool InCircle( double[] px, double[] py, int[] t, double x, double y )
		{
			double ax = px[t[0]] - x, ay = py[t[0]] - y;
			double bx = px[t[1]] - x, by = py[t[1]] - y;
			double cx = px[t[2]] - x, cy = py[t[2]] - y;
			double det = ( ax * ax + ay * ay ) * ( bx * cy - cx * by )
				- ( bx * bx + by * by ) * ( ax * cy - cx * ay )
				+ ( cx * cx + cy * cy ) * ( ax * by - bx * ay );
			return det > 0;
		}
	}
}
