// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.ApplicationObject.
using System;

namespace PELTELOR.ElreVia.ApplicationObject
{
	public interface IApplicationObject
	{
	}

}
