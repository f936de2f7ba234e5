// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Commands.
using System;

namespace PELTELOR.ElreVia.Commands
{
	public interface IBatchCommand
	{
	}

	public interface IBatchableCommand
	{
	}

	public class BatchExecutionException : Exception
	{
	}

	public class BatchTooManyArgumentsException : Exception
	{
	}

	public class BatchTooFewArgumentsException : Exception
	{
	}

	public class BatchInteractiveException : Exception
	{
	}

	public class BatchWrongArgumentTypeException : Exception
	{
	}

}
