// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.IECTextEditor.
using System;

namespace PELTELOR.ElreVia.IECTextEditor
{
	public interface ISingleLineIECTextEditor
	{
	}

}
