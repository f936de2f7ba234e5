// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Core.Commands.
using System;

namespace PELTELOR.ElreVia.Core.Commands
{
	public interface ICommand
	{
	}

	public interface IStandardCommand
	{
	}

	public interface IListCommand
	{
	}

	public interface ICommandCategory
	{
	}

}
