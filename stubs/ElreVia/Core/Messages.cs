// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Core.Messages.
using System;

namespace PELTELOR.ElreVia.Core.Messages
{
	public interface IMessage
	{
		int ProjectHandle { get; }
		Guid ObjectGuid { get; }
		long Position { get; }
		short PositionOffset { get; }
		short Length { get; }
		string Text { get; }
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
