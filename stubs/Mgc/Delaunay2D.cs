// Stand-in for the outside Mgc geometry library, which no package registry serves: only the
// members that Morph calls, written from those callers. The triangulation is a real one: the
// vertices are swept in x order into a triangulation of their convex hull, whose edges are then
// flipped until no vertex lies inside any triangle's circumcircle. A vertex that repeats another
// is left out of the triangles.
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
			List<int[]> triangles = new List<int[]>();

			List<int> sorted = new List<int>();
			for( int i = 0; i < akVertex.Length; i++ )
				sorted.Add( i );
			sorted.Sort( ( i, j ) => akVertex[i].x != akVertex[j].x ? akVertex[i].x.CompareTo( akVertex[j].x ) : akVertex[i].y.CompareTo( akVertex[j].y ) );
			List<int> order = new List<int>();
			foreach( int i in sorted )
			{
				if( order.Count == 0 || akVertex[order[order.Count - 1]].x != akVertex[i].x || akVertex[order[order.Count - 1]].y != akVertex[i].y )
					order.Add( i );
			}

			// The first vertices that share a line are joined to the first one off it.
			int first = 2;
			while( first < order.Count && Orient( order[0], order[1], order[first] ) == 0 )
				first++;
			List<int> hull = new List<int>();
			if( first < order.Count )
			{
				bool left = Orient( order[0], order[1], order[first] ) > 0;
				for( int i = 0; i < first; i++ )
					hull.Add( order[left ? i : first - 1 - i] );
				for( int i = 0; i + 1 < first; i++ )
					triangles.Add( new int[] { hull[i], hull[i + 1], order[first] } );
				hull.Add( order[first] );
			}

			// Each later vertex lies outside the hull so far: every hull edge it sees gets a
			// triangle, and the vertex takes the place of that run of edges in the hull.
			for( int k = first + 1; k < order.Count; k++ )
			{
				int q = order[k], h = hull.Count, start = -1;
				bool[] visible = new bool[h];
				for( int i = 0; i < h; i++ )
				{
					visible[i] = Orient( hull[i], hull[( i + 1 ) % h], q ) < 0;
					if( visible[i] )
						triangles.Add( new int[] { hull[( i + 1 ) % h], hull[i], q } );
				}
				for( int i = 0; i < h; i++ )
				{
					if( visible[i] && !visible[( i + h - 1 ) % h] )
						start = i;
				}
				if( start < 0 )
					continue;
				int end = start;
				while( visible[( end + 1 ) % h] )
					end = ( end + 1 ) % h;
				List<int> next = new List<int>();
				for( int i = ( end + 1 ) % h; i != start; i = ( i + 1 ) % h )
					next.Add( hull[i] );
				next.Add( hull[start] );
				next.Add( q );
				hull = next;
			}

			// Lawson's flips: an edge whose opposite vertex lies inside the circumcircle of the
			// triangle on its other side is replaced by the other diagonal.
			Dictionary<long, int> owner = new Dictionary<long, int>();
			bool flipped = true;
			while( flipped )
			{
				flipped = false;
				owner.Clear();
				for( int t = 0; t < triangles.Count; t++ )
				{
					for( int e = 0; e < 3; e++ )
						owner[DirectedKey( triangles[t][e], triangles[t][( e + 1 ) % 3] )] = t;
				}
				for( int t = 0; t < triangles.Count && !flipped; t++ )
				{
					for( int e = 0; e < 3 && !flipped; e++ )
					{
						int a = triangles[t][e], b = triangles[t][( e + 1 ) % 3], c = triangles[t][( e + 2 ) % 3];
						int u;
						if( !owner.TryGetValue( DirectedKey( b, a ), out u ) )
							continue;
						int d = triangles[u][0] + triangles[u][1] + triangles[u][2] - a - b;
						if( InCircle( a, b, c, d ) )
						{
							triangles[t] = new int[] { a, d, c };
							triangles[u] = new int[] { d, b, c };
							flipped = true;
						}
					}
				}
			}

			m_iTriangleQuantity = triangles.Count;
			m_akTriangle = new Triangle[triangles.Count];
			List<Edge> edges = new List<Edge>();
			for( int t = 0; t < triangles.Count; t++ )
			{
				m_akTriangle[t] = new Triangle();
				m_akTriangle[t].m_aiVertex = triangles[t];
				for( int e = 0; e < 3; e++ )
				{
					int a = triangles[t][e], b = triangles[t][( e + 1 ) % 3];
					// An inner edge is listed from the side where it runs from the lower index, a
					// hull edge from its only side.
					if( a < b || !owner.ContainsKey( DirectedKey( b, a ) ) )
					{
						Edge edge = new Edge();
						edge.m_aiVertex[0] = a;
						edge.m_aiVertex[1] = b;
						edges.Add( edge );
					}
				}
			}
			m_iEdgeQuantity = edges.Count;
			m_akEdge = edges.ToArray();
		}

		/// <summary>
		/// True when p lies inside triangle abc or on its edge, whichever way abc winds.
		/// </summary>
		public bool InTriangle( Vector2 a, Vector2 b, Vector2 c, Vector2 p )
		{
			double d1 = Cross( a, b, p );
			double d2 = Cross( b, c, p );
			double d3 = Cross( c, a, p );
			bool hasNeg = d1 < 0 || d2 < 0 || d3 < 0;
			bool hasPos = d1 > 0 || d2 > 0 || d3 > 0;
			return !( hasNeg && hasPos );
		}

		// Positive when p lies left of the line from a to b.
		private static double Cross( Vector2 a, Vector2 b, Vector2 p )
		{
			return ( b.x - a.x ) * ( p.y - a.y ) - ( b.y - a.y ) * ( p.x - a.x );
		}

		private double Orient( int a, int b, int p )
		{
			return Cross( m_akVertex[a], m_akVertex[b], m_akVertex[p] );
		}

		private long DirectedKey( int a, int b )
		{
			return (long)a * m_akVertex.Length + b;
		}

		// Whether d lies inside the circumcircle of the counter-clockwise triangle abc, by more
		// than the rounding of the determinant, so that no flip is ever undone.
		private bool InCircle( int a, int b, int c, int d )
		{
			Vector2 p = m_akVertex[d];
			double ax = m_akVertex[a].x - p.x, ay = m_akVertex[a].y - p.y;
			double bx = m_akVertex[b].x - p.x, by = m_akVertex[b].y - p.y;
			double cx = m_akVertex[c].x - p.x, cy = m_akVertex[c].y - p.y;
			double a2 = ax * ax + ay * ay, b2 = bx * bx + by * by, c2 = cx * cx + cy * cy;
			double det = a2 * ( bx * cy - cx * by ) - b2 * ( ax * cy - cx * ay ) + c2 * ( ax * by - bx * ay );
			double bound = a2 * ( Math.Abs( bx * cy ) + Math.Abs( cx * by ) ) + b2 * ( Math.Abs( ax * cy ) + Math.Abs( cx * ay ) )
				+ c2 * ( Math.Abs( ax * by ) + Math.Abs( bx * ay ) );
			return det > bound * 1e-12;
		}
	}
}
