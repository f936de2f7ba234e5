// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.OnlineUI.
using System;

namespace PELTELOR.ElreVia.OnlineUI
{
	public interface IOnlineUIServices
	{
	}

}
