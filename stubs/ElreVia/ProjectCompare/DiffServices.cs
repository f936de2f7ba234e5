// Stand-in of the ElreVia IDE: modifications table, comparison service and generic object comparer of project compare.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ProjectCompare
{
	/// <summary>
	/// AssignModifications first lets each list node insert and delete its members, inner lists before the lists that hold them
	/// (so an outer list that rebuilds its members carries their result), otherwise in the order of the first accept; then it
	/// assigns the accepted values, except to nodes inside deleted members, and empties the table.
	/// </summary>
	public class DiffGenericModificationsTable : IDiffGenericModificationsTable
	{
		class ListChanges
		{
			public IDiffGenericListNode List;
			public List<IDiffGenericListMemberNode> Insertions = new List<IDiffGenericListMemberNode>();
			public List<IDiffGenericListMemberNode> Deletions = new List<IDiffGenericListMemberNode>();
		}

		readonly List<ListChanges> _lists = new List<ListChanges>();
		readonly List<IDiffGenericNodeWithSimpleValue> _valueNodes = new List<IDiffGenericNodeWithSimpleValue>();
		readonly Dictionary<IDiffGenericNode, object> _values = new Dictionary<IDiffGenericNode, object>();

		public void AcceptInsertionToList(IDiffGenericListNode listNode, IDiffGenericListMemberNode memberNode)
		{
			List<IDiffGenericListMemberNode> insertions = ChangesOf(listNode).Insertions;
			if (!insertions.Contains(memberNode))
				insertions.Add(memberNode);
		}

		public void AcceptDeletionFromList(IDiffGenericListNode listNode, IDiffGenericListMemberNode memberNode)
		{
			List<IDiffGenericListMemberNode> deletions = ChangesOf(listNode).Deletions;
			if (!deletions.Contains(memberNode))
				deletions.Add(memberNode);
		}

		ListChanges ChangesOf(IDiffGenericListNode listNode)
		{
			if (listNode == null)
				throw new ArgumentNullException("listNode");
			ListChanges changes = _lists.FirstOrDefault(c => c.List == listNode);
			if (changes == null)
			{
				changes = new ListChanges { List = listNode };
				_lists.Add(changes);
			}
			return changes;
		}

		/// <summary>The left node of the pair will get the value of the right node.</summary>
		public void AcceptValueModification(IDiffGenericNodePair pair)
		{
			IDiffGenericNodeWithSimpleValue left = pair.Left as IDiffGenericNodeWithSimpleValue;
			IDiffGenericNodeWithSimpleValue right = pair.Right as IDiffGenericNodeWithSimpleValue;
			if (left == null || right == null)
				throw new ArgumentException("A value modification needs nodes with a simple value on both sides", "pair");
			if (!_values.ContainsKey(left))
				_valueNodes.Add(left);
			_values[left] = right.Value;
		}

		public bool TryGetAcceptValue(IDiffGenericNode node, out object value)
		{
			value = null;
			return node != null && _values.TryGetValue(node, out value);
		}

		public bool IsDirty()
		{
			return _values.Count > 0 || _lists.Count > 0;
		}

		public void AssignModifications(IObject modifiableObject)
		{
			HashSet<IDiffGenericNode> lists = new HashSet<IDiffGenericNode>(_lists.Select(c => (IDiffGenericNode)c.List));
			HashSet<IDiffGenericNode> deleted = new HashSet<IDiffGenericNode>();
			foreach (ListChanges changes in _lists.OrderBy(c => c.List.ChildNodes.Sum(child => ListsIn(child, lists))).ToList())
			{
				foreach (IDiffGenericListMemberNode member in changes.Deletions)
					AddSubtree(member, deleted);
				changes.List.InsertAndDeleteFromList(modifiableObject, changes.Insertions, changes.Deletions);
			}
			foreach (IDiffGenericNodeWithSimpleValue node in _valueNodes)
			{
				if (!deleted.Contains(node))
					node.AssignValue(modifiableObject, _values[node]);
			}
			_lists.Clear();
			_valueNodes.Clear();
			_values.Clear();
		}

		static int ListsIn(IDiffGenericNode node, HashSet<IDiffGenericNode> lists)
		{
			return (lists.Contains(node) ? 1 : 0) + node.ChildNodes.Sum(child => ListsIn(child, lists));
		}

		static void AddSubtree(IDiffGenericNode node, HashSet<IDiffGenericNode> nodes)
		{
			nodes.Add(node);
			foreach (IDiffGenericNode child in node.ChildNodes)
				AddSubtree(child, nodes);
		}
	}

	public class DiffGenericComparisonResult : IDiffGenericComparisonResult
	{
		public int Insertions { get; set; }
		public int Deletions { get; set; }
		public int Modifications { get; set; }
	}

	/// <summary>Counts the differences the diff viewer would show for the provider's trees.</summary>
	public class DiffGenericComparisonService : IDiffGenericComparisonService
	{
		public IDiffGenericComparisonResult Compare(IDiffGenericContentProvider provider, bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreProperties)
		{
			return Count(new DiffTree(provider).Differences(true));
		}

		internal static DiffGenericComparisonResult Count(IEnumerable<DiffNodePair> differences)
		{
			DiffGenericComparisonResult result = new DiffGenericComparisonResult();
			foreach (DiffNodePair pair in differences)
			{
				if (pair.State == DiffState.Inserted)
					result.Insertions++;
				else if (pair.State == DiffState.Deleted)
					result.Deletions++;
				else
					result.Modifications++;
			}
			return result;
		}
	}

	/// <summary>
	/// Compares the [DefaultSerialization] members deeply: strings (without whitespace if asked), objects with serialized members
	/// member by member, dictionaries by key, arrays and lists element by element, value types by Equals, other objects
	/// (the project file's plain data, objects that hold nothing of their own) by their public fields.
	/// </summary>
	public class GenericObjectComparer : IGenericObjectComparer
	{
		public bool CheckEqualityGeneric(IObject leftObject, IObject rightObject, bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreProperties)
		{
			return ValuesEqual(leftObject, rightObject, bIgnoreWhitespace);
		}

		static bool ValuesEqual(object a, object b, bool bIgnoreWhitespace)
		{
			if (ReferenceEquals(a, b))
				return true;
			if (a == null || b == null || a.GetType() != b.GetType())
				return false;
			string stA = a as string;
			if (stA != null)
				return bIgnoreWhitespace ? WithoutWhitespace(stA) == WithoutWhitespace((string)b) : stA == (string)b;
			List<MemberInfo> members = GenericObject2.SerializedMembers(a.GetType()).ToList();
			if (members.Count > 0)
			{
				foreach (MemberInfo member in members)
				{
					if (!ValuesEqual(GenericObject2.GetMemberValue(a, member), GenericObject2.GetMemberValue(b, member), bIgnoreWhitespace))
						return false;
				}
				return true;
			}
			IDictionary dictA = a as IDictionary;
			if (dictA != null)
			{
				IDictionary dictB = (IDictionary)b;
				if (dictA.Count != dictB.Count)
					return false;
				foreach (DictionaryEntry entry in dictA)
				{
					if (!dictB.Contains(entry.Key) || !ValuesEqual(entry.Value, dictB[entry.Key], bIgnoreWhitespace))
						return false;
				}
				return true;
			}
			IEnumerable seqA = a as IEnumerable;
			if (seqA != null)
			{
				IEnumerator itemsB = ((IEnumerable)b).GetEnumerator();
				foreach (object item in seqA)
				{
					if (!itemsB.MoveNext() || !ValuesEqual(item, itemsB.Current, bIgnoreWhitespace))
						return false;
				}
				return !itemsB.MoveNext();
			}
			if (a.GetType().IsValueType)
				return a.Equals(b);
			return a.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)
				.All(field => ValuesEqual(field.GetValue(a), field.GetValue(b), bIgnoreWhitespace));
		}

		static string WithoutWhitespace(string st)
		{
			return new string(st.Where(c => !char.IsWhiteSpace(c)).ToArray());
		}
	}
}
