/*
 * Finds the cheapest route between two map nodes with a queue ordered by cost, in the manner of
 * Dijkstra's algorithm. Nodes link through edges that list their end nodes and a cost. Execute
 * resets every node, spreads costs outward from the start, then follows the from links back from
 * the goal. initList must run before Execute because it creates the queue, and nodes must be
 * assigned. Each search overwrites cost, from and fromEdgeCost on the nodes.
 */
using UnityEngine;
using System.Collections.Generic;

// エリアマップノード
public class AreaMapNode : System.IComparable<AreaMapNode>
{
	public int index;							// コマインデックス
	public int cost = -1;						// マップの始点からの距離
	public Vector3 pos;							// 座標
	public AreaMapNode from = null;				// 遷移したマップ
	public float fromEdgeCost;					// 遷移した時のエッジのコスト
	public List<AreaMapEdge> edges = new List<AreaMapEdge>();	// マップから移動できるエッジ

	// コマ情報
	public int areaId = -1;
	public int massId = -1;
	public int massType;
	public int massStatus;

	// massStatus の値 (-1:off 0:on 1:clear)
	public enum massEventEndStatus { clear = 1 }

	/// <summary>
	/// コストの比較
	/// </summary>
	/// <param name="other">比較対象</param>
	/// <returns></returns>
	public int CompareTo(AreaMapNode other)
	{
		// A lower cost sorts first, so the queue hands out the nearest reached node next.
		return cost - other.cost;
	}
}

/// <summary>
/// エリアマップのエッジ
/// </summary>
public class AreaMapEdge
{
	public int cost;										// 開始座標から終了座標までのコスト
	public List<AreaMapNode> nodes = new List<AreaMapNode>();	// 開始座標と終了座標
}

/// <summary>
/// エリアマップのグラフ
/// </summary>
public class AreaMapGraph
{
	#region フィールド
	List<AreaMapNode> _nodes;		// コマリスト
	List<AreaMapEdge> _edges;		// エッジリスト
	PriorityQueue<AreaMapNode> q;	// キュー
	#endregion

	public AreaMapGraph()
	{
	}

	/// <summary>
	/// リスト初期化
	/// </summary>
	public void initList()
	{
		_nodes = new List<AreaMapNode>();
		q = new PriorityQueue<AreaMapNode>();
	}

	#region プロパティ
	public List<AreaMapNode> nodes
	{
		get { return _nodes; }
		set { _nodes = value; }
	}

	public List<AreaMapEdge> edges
	{
		set { _edges = value; }
	}
	#endregion

	/// <summary>
	/// 経路探索
	/// </summary>
	/// <param name="sNode">開始ノード</param>
	/// <param name="gNode">終了ノード</param>
	/// <returns></returns>
	public List<AreaMapNode> Execute(AreaMapNode sNode, AreaMapNode gNode)
	{
		AreaMapNode curr = null;
		List<AreaMapNode> res = new List<AreaMapNode>();

		// エリアマップコストのリセット
		foreach (AreaMapNode n in _nodes)
		{
			n.cost = -1;
			n.from = null;
		}

		if (sNode != null)
		{
			sNode.cost = 0;
			q.Enqueue(sNode);
		}

		while (q.Count() > 0)
		{
			curr = q.Dequeue();

			foreach (AreaMapEdge edge in curr.edges)
			{
				int cost = curr.cost + edge.cost;

				foreach (AreaMapNode n in edge.nodes)
				{
					// コスト比較（ゴール以外はダメコマだったらスキップ）
					if (n != gNode && n.massType == 2 && n.massStatus != 1)
					{
						continue;
					}

					// A negative cost marks a node that has not been reached yet. Example: the
					// start has 0, so an edge of 3 gives B a cost of 3, and an edge of 2 from B
					// gives C a cost of 5 with from set to B.
					if (n.cost < 0 || cost < n.cost)
					{
						n.cost = cost;
						n.from = curr;
						n.fromEdgeCost = edge.cost;

						if (!q.Contains(n))
						{
							q.Enqueue(n);
						}
					}
				}
			}
		}

		// Walking back from the goal builds a list that holds the goal but not the start, and
		// Reverse puts it in start-to-goal order. An unreached goal, or a goal equal to the start,
		// gives an empty list.
		AreaMapNode tmp = gNode;
		while (tmp != sNode)
		{
			if (tmp.from == null)
			{
				res = new List<AreaMapNode>();
				break;
			}

			res.Add(tmp);
			tmp = tmp.from;
		}

		res.Reverse();

		return res;
	}
}
