// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Core.Messages.
using System;

namespace PELTELOR.ElreVia.Core.Messages
{
	public interface IMessage
	{
	}

	public interface IMessageCategory
	{
	}

	public interface IMessageStorage
	{
	}

	public class MessageStorageMessage
	{
	}

	public enum Severity
	{
	}

}
