// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.WatchList.
using System;

namespace PELTELOR.ElreVia.WatchList
{
	public interface IWatchListView8
	{
	}

}
