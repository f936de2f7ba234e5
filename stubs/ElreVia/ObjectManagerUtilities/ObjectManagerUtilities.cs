// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.ObjectManagerUtilities.
using System;

namespace PELTELOR.ElreVia.ObjectManagerUtilities
{
	public interface IObjectManagerUtilities
	{
	}

}
