// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.ProjectCompare.
using System;

namespace PELTELOR.ElreVia.ProjectCompare
{
	public interface IObjectComparer
	{
	}

	public interface IGenericObjectComparer
	{
	}

	public interface IEmbeddedDiffViewerFactory
	{
	}

	public interface IEmbeddedDiffViewer
	{
	}

	public interface IDiffGenericViewer
	{
	}

	public interface IDiffGenericModificationsTable
	{
	}

	public interface IDiffGenericComparisonService
	{
	}

	public interface IDiffGenericComparisonResult
	{
	}

	public interface IDiffGenericNode
	{
	}

	public interface IDiffGenericNodePair
	{
	}

	public interface IDiffGenericListNode
	{
	}

	public interface IDiffGenericListMemberNode
	{
	}

	public interface IDiffGenericNodeWithSimpleValue
	{
	}

	public interface IDiffGenericNodeWithProvider
	{
	}

	public interface IDiffGenericNodeOpposeDespiteChanges
	{
	}

	public interface IDiffGenericContentProviderBase
	{
	}

	public interface IDiffGenericContentProvider
	{
	}

	public interface IDiffGenericContentProviderBlockAccept
	{
	}

	public interface IDiffGenericContentProviderSingleAccept
	{
	}

	public interface IDiffGenericContentProviderFinishAccept
	{
	}

}
