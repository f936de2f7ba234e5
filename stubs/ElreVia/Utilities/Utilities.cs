// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Utilities.
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Utilities
{
	public class LList<T> : List<T>
	{
	}

}
