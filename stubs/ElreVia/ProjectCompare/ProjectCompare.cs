// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.ProjectCompare.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ProjectCompare
{
	/// <summary>Tells whether an object of the open project equals its counterpart in the other project.</summary>
	public interface IObjectComparer
	{
		bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes);
		bool CheckEquality(IObject leftObject, IObject rightObject, bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreProperties);
	}

	/// <summary>Compares two objects member by member (their [DefaultSerialization] members).</summary>
	public interface IGenericObjectComparer
	{
		bool CheckEqualityGeneric(IObject leftObject, IObject rightObject, bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreProperties);
	}

	public interface IEmbeddedDiffViewerFactory
	{
		bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes);
		IEmbeddedDiffViewer Create(int nLeftProjectHandle, Guid leftObjectGuid, int nRightProjectHandle, Guid rightObjectGuid, bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreProperties, string stLeftLabel, string stRightLabel);
	}

	/// <summary>
	/// The compare view of one object pair as the host embeds it. Left is the open (modifiable) project, right the other one.
	/// Differences are the node pairs that differ and are not accepted yet; Accept records one of them (as the viewer's
	/// accept button does); Finish(true) writes the accepted changes into the left object and compares again.
	/// </summary>
	public interface IEmbeddedDiffViewer
	{
		Control Control { get; }
		IList<IDiffGenericNodePair> Differences { get; }
		bool Accept(IDiffGenericNodePair pair);
		void Finish(bool bCommit);
	}

	public interface IDiffGenericViewer : IEmbeddedDiffViewer
	{
		void Initialize(IDiffGenericContentProvider provider, bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreProperties, string stLeftLabel, string stRightLabel);
		/// <summary>The pair one level above the pair that holds the node (on either side).</summary>
		IDiffGenericNodePair GetParentNode(IDiffGenericNode node);
		IDiffGenericNodePair GetParentNode(IDiffGenericNodePair pair);
		IEnumerable<IDiffGenericNodePair> GetChildren(IDiffGenericNodePair pair);
	}

	/// <summary>
	/// Accepted changes, recorded against the left nodes, until AssignModifications writes them into the modifiable object.
	/// </summary>
	public interface IDiffGenericModificationsTable
	{
		void AcceptInsertionToList(IDiffGenericListNode listNode, IDiffGenericListMemberNode memberNode);
		void AcceptDeletionFromList(IDiffGenericListNode listNode, IDiffGenericListMemberNode memberNode);
		void AcceptValueModification(IDiffGenericNodePair pair);
		bool TryGetAcceptValue(IDiffGenericNode node, out object value);
		bool IsDirty();
		void AssignModifications(IObject modifiableObject);
	}

	public interface IDiffGenericComparisonService
	{
		IDiffGenericComparisonResult Compare(IDiffGenericContentProvider provider, bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreProperties);
	}

	public interface IDiffGenericComparisonResult
	{
		int Insertions { get; }
		int Deletions { get; }
		int Modifications { get; }
	}

	public interface IDiffGenericNode
	{
		IList<IDiffGenericNode> ChildNodes { get; }
		Icon Icon { get; }
		bool EqualsFlat(IDiffGenericNode other);
		string GetString();
	}

	/// <summary>One line of the compare: a left node, a right node, or both.</summary>
	public interface IDiffGenericNodePair
	{
		IDiffGenericNode Left { get; }
		IDiffGenericNode Right { get; }
		DiffState State { get; }
	}

	/// <summary>A node whose children form a list that accepts insertions and deletions.</summary>
	public interface IDiffGenericListNode : IDiffGenericNode
	{
		void InsertAndDeleteFromList(IObject obj, IEnumerable<IDiffGenericListMemberNode> insertions, IEnumerable<IDiffGenericListMemberNode> deletions);
	}

	/// <summary>A member of a list; never opposed to a different member. VirtualIndex is its line in the aligned list.</summary>
	public interface IDiffGenericListMemberNode : IDiffGenericNode
	{
		int VirtualIndex { get; set; }
	}

	public interface IDiffGenericNodeWithSimpleValue : IDiffGenericNode
	{
		object Value { get; }
		void AssignValue(IObject modifiableObject, object value);
	}

	public interface IDiffGenericNodeWithProvider : IDiffGenericNode
	{
		IDiffGenericContentProviderBase Provider { get; }
	}

	/// <summary>Marks a node that is opposed to a node of the same type on the other side even when they differ.</summary>
	public interface IDiffGenericNodeOpposeDespiteChanges : IDiffGenericNode
	{
	}

	public interface IDiffGenericContentProviderBase
	{
		IDiffGenericViewer ParentViewer { get; set; }
	}

	/// <summary>Gives the roots of both trees; the roots themselves are never shown.</summary>
	public interface IDiffGenericContentProvider : IDiffGenericContentProviderBase
	{
		IDiffGenericNode GetLeftTree();
		IDiffGenericNode GetRightTree();
	}

	public interface IDiffGenericContentProviderFinishAccept
	{
		bool IsDirty();
		void Finish(bool commit);
	}

	public interface IDiffGenericContentProviderSingleAccept : IDiffGenericContentProviderFinishAccept
	{
		bool CanAcceptSingle(IDiffGenericNodePair selection);
		bool AcceptSingle(IDiffGenericNodePair selection);
	}

	/// <summary>AcceptBlock returns the pairs it took over.</summary>
	public interface IDiffGenericContentProviderBlockAccept : IDiffGenericContentProviderSingleAccept
	{
		bool CanAcceptBlock(IDiffGenericNodePair selection);
		IEnumerable<KeyValuePair<IDiffGenericNodePair, bool>> AcceptBlock(IDiffGenericNodePair selection);
	}

	/// <summary>Inserted: only on the right; Deleted: only on the left; Modified: both, flat different; Contains: both, flat equal, children differ.</summary>
	public enum DiffState
	{
		Equal,
		ContainsDifferences,
		Modified,
		Inserted,
		Deleted
	}
}
