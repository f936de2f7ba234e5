// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Core.Commands, the errors of batch commands.
using System;

namespace PELTELOR.ElreVia.Core.Commands
{
	public class BatchExecutionException : Exception
	{
		public BatchExecutionException(string[] batchCommand, string stMessage)
			: base(string.Join(" ", batchCommand ?? new string[0]) + ": " + stMessage)
		{
		}
	}

	public class BatchTooManyArgumentsException : BatchExecutionException
	{
		public BatchTooManyArgumentsException(string[] batchCommand, int nGiven, int nExpected)
			: base(batchCommand, nExpected > 0 ? string.Format("too many arguments ({0} given, at most {1} expected)", nGiven, nExpected) : string.Format("too many arguments ({0} given)", nGiven))
		{
		}
	}

	public class BatchTooFewArgumentsException : BatchExecutionException
	{
		public BatchTooFewArgumentsException(string[] batchCommand, int nGiven, int nExpected)
			: base(batchCommand, nExpected > 0 ? string.Format("too few arguments ({0} given, at least {1} expected)", nGiven, nExpected) : string.Format("too few arguments ({0} given)", nGiven))
		{
		}
	}

	public class BatchInteractiveException : BatchExecutionException
	{
		public BatchInteractiveException(string[] batchCommand)
			: base(batchCommand, "this command needs the user interface")
		{
		}
	}

	public class BatchWrongArgumentTypeException : BatchExecutionException
	{
		public BatchWrongArgumentTypeException(string[] batchCommand, int nIndex, string stExpectedType)
			: base(batchCommand, string.Format("argument {0} must be of type {1}", nIndex, stExpectedType))
		{
		}
	}
}
