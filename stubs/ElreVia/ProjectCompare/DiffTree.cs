// Stand-in of the ElreVia IDE: the compare of a content provider's left and right node trees.
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.ProjectCompare
{
	public class DiffNodePair : IDiffGenericNodePair
	{
		internal DiffNodePair(DiffNodePair parent, IDiffGenericNode left, IDiffGenericNode right)
		{
			Parent = parent;
			Left = left;
			Right = right;
			Depth = parent == null ? -1 : parent.Depth + 1;
			Children = new List<DiffNodePair>();
		}

		public IDiffGenericNode Left { get; private set; }
		public IDiffGenericNode Right { get; private set; }
		public DiffState State { get; internal set; }
		/// <summary>Set when the pair was taken over into the left side and not yet written.</summary>
		public bool Accepted { get; internal set; }
		public DiffNodePair Parent { get; private set; }
		public List<DiffNodePair> Children { get; private set; }
		/// <summary>0 for the lines below the (hidden) root pair.</summary>
		public int Depth { get; private set; }

		public bool IsDifference
		{
			get { return State == DiffState.Modified || State == DiffState.Inserted || State == DiffState.Deleted; }
		}

		public override string ToString()
		{
			return (Left != null ? Left.GetString() : "") + " | " + State + " | " + (Right != null ? Right.GetString() : "");
		}
	}

	/// <summary>
	/// Pairs the children of each pair: an LCS on EqualsFlat (or on the type, for nodes that oppose despite changes) gives the equal
	/// lines; between them, a left and a right node of the same type, not list members, with a simple value or without children,
	/// are opposed as a modification; the others stay one-sided. List members get their line number as VirtualIndex.
	/// </summary>
	internal sealed class DiffTree
	{
		readonly Dictionary<IDiffGenericNode, DiffNodePair> _pairOfNode = new Dictionary<IDiffGenericNode, DiffNodePair>();

		public DiffTree(IDiffGenericContentProvider provider)
		{
			Root = new DiffNodePair(null, provider.GetLeftTree(), provider.GetRightTree());
			Align(Root);
			UpdateStates(Root);
		}

		public DiffNodePair Root { get; private set; }

		public DiffNodePair PairOf(IDiffGenericNode node)
		{
			DiffNodePair pair;
			return node != null && _pairOfNode.TryGetValue(node, out pair) ? pair : null;
		}

		/// <summary>The differing pairs in tree order; one-sided pairs stand for their whole subtree.</summary>
		public List<DiffNodePair> Differences(bool bWithAccepted)
		{
			List<DiffNodePair> result = new List<DiffNodePair>();
			CollectDifferences(Root, bWithAccepted, result);
			return result;
		}

		void CollectDifferences(DiffNodePair pair, bool bWithAccepted, List<DiffNodePair> result)
		{
			foreach (DiffNodePair child in pair.Children)
			{
				if (child.IsDifference && (bWithAccepted || !child.Accepted))
					result.Add(child);
				if (child.State == DiffState.Modified || child.State == DiffState.ContainsDifferences)
					CollectDifferences(child, bWithAccepted, result);
			}
		}

		public void UpdateStates()
		{
			UpdateStates(Root);
		}

		static DiffState UpdateStates(DiffNodePair pair)
		{
			bool bChildDiffers = false;
			foreach (DiffNodePair child in pair.Children)
				bChildDiffers |= UpdateStates(child) != DiffState.Equal;
			if (pair.Left == null)
				pair.State = DiffState.Inserted;
			else if (pair.Right == null)
				pair.State = DiffState.Deleted;
			else if (pair.Parent != null && !pair.Left.EqualsFlat(pair.Right))
				pair.State = DiffState.Modified;
			else
				pair.State = bChildDiffers ? DiffState.ContainsDifferences : DiffState.Equal;
			return pair.State;
		}

		void Align(DiffNodePair pair)
		{
			IList<IDiffGenericNode> left = pair.Left != null ? pair.Left.ChildNodes : new IDiffGenericNode[0];
			IList<IDiffGenericNode> right = pair.Right != null ? pair.Right.ChildNodes : new IDiffGenericNode[0];
			int n = left.Count, m = right.Count;
			bool[,] match = new bool[n, m];
			int[,] lcs = new int[n + 1, m + 1];
			for (int i = n - 1; i >= 0; i--)
			{
				for (int j = m - 1; j >= 0; j--)
				{
					match[i, j] = Matches(left[i], right[j]);
					lcs[i, j] = match[i, j] ? lcs[i + 1, j + 1] + 1 : Math.Max(lcs[i + 1, j], lcs[i, j + 1]);
				}
			}
			List<IDiffGenericNode> gapLeft = new List<IDiffGenericNode>();
			List<IDiffGenericNode> gapRight = new List<IDiffGenericNode>();
			int l = 0, r = 0;
			while (l < n || r < m)
			{
				if (l < n && r < m && match[l, r] && lcs[l, r] == lcs[l + 1, r + 1] + 1)
				{
					AddGap(pair, gapLeft, gapRight);
					Add(pair, left[l++], right[r++]);
				}
				else if (r == m || l < n && lcs[l + 1, r] >= lcs[l, r + 1])
					gapLeft.Add(left[l++]);
				else
					gapRight.Add(right[r++]);
			}
			AddGap(pair, gapLeft, gapRight);
			foreach (DiffNodePair child in pair.Children)
				Align(child);
		}

		static bool Matches(IDiffGenericNode left, IDiffGenericNode right)
		{
			return left.EqualsFlat(right) || left is IDiffGenericNodeOpposeDespiteChanges && left.GetType() == right.GetType();
		}

		static bool Opposable(IDiffGenericNode left, IDiffGenericNode right)
		{
			return !(right is IDiffGenericListMemberNode) && left.GetType() == right.GetType() &&
				(left is IDiffGenericNodeWithSimpleValue || left.ChildNodes.Count == 0 && right.ChildNodes.Count == 0);
		}

		void AddGap(DiffNodePair pair, List<IDiffGenericNode> gapLeft, List<IDiffGenericNode> gapRight)
		{
			int r = 0;
			foreach (IDiffGenericNode left in gapLeft)
			{
				int k = -1;
				for (int j = r; j < gapRight.Count && k < 0 && !(left is IDiffGenericListMemberNode); j++)
				{
					if (Opposable(left, gapRight[j]))
						k = j;
				}
				if (k < 0)
				{
					Add(pair, left, null);
					continue;
				}
				for (; r < k; r++)
					Add(pair, null, gapRight[r]);
				Add(pair, left, gapRight[r++]);
			}
			for (; r < gapRight.Count; r++)
				Add(pair, null, gapRight[r]);
			gapLeft.Clear();
			gapRight.Clear();
		}

		void Add(DiffNodePair parent, IDiffGenericNode left, IDiffGenericNode right)
		{
			DiffNodePair pair = new DiffNodePair(parent, left, right);
			foreach (IDiffGenericNode node in new[] { left, right })
			{
				if (node == null)
					continue;
				_pairOfNode[node] = pair;
				IDiffGenericListMemberNode member = node as IDiffGenericListMemberNode;
				if (member != null)
					member.VirtualIndex = parent.Children.Count;
			}
			parent.Children.Add(pair);
		}
	}
}
