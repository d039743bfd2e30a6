using System;
using System.Collections.Generic;

namespace WMGeo
{
	/// <summary>A crossing of the route network with the edges that meet there.</summary>
	public class RouteVertex
	{
		public int ID { get; set; }
		public Point2D Coordinate { get; set; }
		/// <summary>IDs of the edges that touch this vertex (travelled either way).</summary>
		public HashSet<int> OutEdges { get; set; }
	}

	/// <summary>A road between two vertices.</summary>
	public class RouteEdge
	{
		public int ID { get; set; }
		public int Start { get; set; }
		public int End { get; set; }
		/// <summary>Length in metres.</summary>
		public double Length { get; set; }
	}

	/// <summary>
	/// Route planner over a network of vertices and edges.
	/// </summary>
	public class Route
	{
		public Route()
		{
			Vertices = new Dictionary<int, RouteVertex>();
			Edges = new Dictionary<int, RouteEdge>();
		}

		public Dictionary<int, RouteVertex> Vertices { get; private set; }
		public Dictionary<int, RouteEdge> Edges { get; private set; }

		/// <summary>
		/// The shortest path by edge length from vertex start to vertex end (Dijkstra), as the IDs of its
		/// edges in travel order. Empty when start and end are the same, either is unknown, or end cannot
		/// be reached.
		/// </summary>
		public List<int> Calculate(int start, int end)
		{
			List<int> result = new List<int>();
			if (start == end || !Vertices.ContainsKey(start) || !Vertices.ContainsKey(end))
			{
				return result;
			}

			Dictionary<int, double> dist = new Dictionary<int, double>();
			Dictionary<int, int> viaEdge = new Dictionary<int, int>();
			HashSet<int> done = new HashSet<int>();
			PriorityQueue<int, double> queue = new PriorityQueue<int, double>();
			dist[start] = 0;
			queue.Enqueue(start, 0);

			while (queue.Count > 0)
			{
				int v = queue.Dequeue();
				if (!done.Add(v))
				{
					continue;
				}
				if (v == end)
				{
					break;
				}

				RouteVertex vertex;
				if (!Vertices.TryGetValue(v, out vertex) || vertex.OutEdges == null)
				{
					continue;
				}

				foreach (int edgeID in vertex.OutEdges)
				{
					RouteEdge edge;
					if (!Edges.TryGetValue(edgeID, out edge))
					{
						continue;
					}
					int other;
					if (edge.Start == v)
					{
						other = edge.End;
					}
					else if (edge.End == v)
					{
						other = edge.Start;
					}
					else
					{
						continue;
					}
					if (done.Contains(other))
					{
						continue;
					}

					double d = dist[v] + edge.Length;
					double known;
					if (!dist.TryGetValue(other, out known) || d < known)
					{
						dist[other] = d;
						viaEdge[other] = edgeID;
						queue.Enqueue(other, d);
					}
				}
			}

			if (!done.Contains(end))
			{
				return result;
			}

			int cur = end;
			while (cur != start)
			{
				int edgeID = viaEdge[cur];
				result.Add(edgeID);
				RouteEdge edge = Edges[edgeID];
				cur = edge.Start == cur ? edge.End : edge.Start;
			}
			result.Reverse();
			return result;
		}
	}
}
