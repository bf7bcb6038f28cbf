/*
 * Turns a flat list of levels into a tree by linking each level to those whose previousLevel
 * points at it, rooted at the first level with no previous level. Children are sorted by level
 * index, and only nodes reachable from the head get their parent and children set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Malee.Hive;

public class LevelRoute
{
	public LevelNode Head { get; private set; }
	public int Length { get { return nodes.Count; } }
	
	private List<LevelNode> nodes;

	public LevelRoute(List<Level> levels)
	{
		// An empty list leaves Head null and Length zero.
		if (levels.Count > 0)
		{
			nodes = levels.Select(t => new LevelNode(t)).ToList();

			Head = FirstNode(nodes);
			Traverse(Head, null, nodes);
		}
		else
		{
			nodes = new List<LevelNode>();
			Head = null;
		}
	}

	public LevelNode GetNodeByLevel(Level level)
	{
		return nodes.FirstOrDefault(t => t.level == level);
	}

	public bool HasConnectedNode(Level level)
	{
		LevelNode node = GetNodeByLevel(level);
		return node != null ? node.IsConnected : false;
	}

	private void Traverse(LevelNode node, LevelNode parent, List<LevelNode> nodes)
	{
		if (node == null) return;

		node.parent = parent;
		node.children = GetNodeChildren(node, nodes);

		// Example: children with level indices 5 and 3 end up as [3, 5], so branches are visited
		// in index order.
		Array.Sort(node.children, (t1, t2) => t1.level.index.CompareTo(t2.level.index));

		for (int i = 0; i < node.children.Length; i++)
		{
			Traverse(node.children[i], node, nodes);
		}
    }

	private LevelNode FirstNode(List<LevelNode> nodes)
	{
		return nodes.FirstOrDefault(t => !t.level.HasPreviousLevel);
    }

	private bool HasChildren(LevelNode node, List<LevelNode> nodes)
	{
		return nodes.Count(t => IsChild(node, t)) > 0;
    }

	private LevelNode[] GetNodeChildren(LevelNode node, List<LevelNode> nodes)
	{
		return nodes.Where(t => IsChild(node, t)).ToArray();
	}

	private bool IsChild(LevelNode parent, LevelNode child)
	{
		return child.level != parent.level && child.level.HasPreviousLevel && child.level.previousLevel == parent.level;
	}

	public static implicit operator bool(LevelRoute route)
	{
		return route != null;
	}

	public class LevelNode
	{
		public LevelNode parent;
		public Level level;
		public LevelNode[] children;

		public LevelNode(Level level) { this.level = level; }

		/// <summary>
		/// False both for leaf nodes and for nodes never reached from Head, whose children stay
		/// null.
		/// </summary>
		public bool IsConnected { get { return children != null && children.Length > 0; } }
	}
}
