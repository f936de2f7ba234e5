// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.WatchList.
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.WatchList
{
	/// <summary>A watch list of expressions of an application.</summary>
	public interface IWatchListView8
	{
		Guid ApplicationGuid { get; }
		/// <summary>The selected expressions; bIecConform tells whether they are all IEC expressions.</summary>
		IEnumerable<string> GetSelectedExpressions(bool bIncludeChildren, out bool bIecConform);
	}
}
