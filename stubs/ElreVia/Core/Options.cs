// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Core.Options.
using System;

namespace PELTELOR.ElreVia.Core.Options
{
	public interface IOptionStorage
	{
	}

	public interface IOptionKey
	{
	}

	public class OptionEventArgs : EventArgs
	{
	}

}
