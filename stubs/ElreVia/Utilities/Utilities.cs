// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Utilities.
using System;

namespace PELTELOR.ElreVia.Utilities
{
	public class LList<T>
	{
	}

}
