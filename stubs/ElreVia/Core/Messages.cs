// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Core.Messages, the message storage the host's message list shows.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace PELTELOR.ElreVia.Core.Messages
{
	public enum Severity
	{
		Fatal = 1,
		High = 2,
		Warning = 4,
		Information = 8,
		Text = 16
	}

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
		Icon Icon { get; }
		string Text { get; }
	}

	public delegate void MessageStorageEventHandler(object sender, EventArgs e);

	public interface IMessageStorage
	{
		void AddMessage(IMessageCategory category, IMessage message);
		/// <summary>Removes the messages of every category of the same type as the given one.</summary>
		void ClearMessages(IMessageCategory category);
	}

	public class MessageStorageMessage : IMessage
	{
		public MessageStorageMessage(int nProjectHandle, Guid objectGuid, string stText, int nSeverity, short sPositionOffset, long lPosition, short sLength)
		{
			ProjectHandle = nProjectHandle;
			ObjectGuid = objectGuid;
			Text = stText;
			SeverityInt = nSeverity;
			PositionOffset = sPositionOffset;
			Position = lPosition;
			Length = sLength;
		}

		public int ProjectHandle { get; private set; }
		public Guid ObjectGuid { get; private set; }
		public string Text { get; private set; }
		public int SeverityInt { get; private set; }
		public short PositionOffset { get; private set; }
		public long Position { get; private set; }
		public short Length { get; private set; }
	}

	/// <summary>The messages of the session, by category; the host's message list shows them.</summary>
	public class MessageStorage : IMessageStorage
	{
		public static readonly MessageStorage Instance = new MessageStorage();

		readonly List<KeyValuePair<IMessageCategory, IMessage>> _messages = new List<KeyValuePair<IMessageCategory, IMessage>>();

		/// <summary>Raised after a message was added or messages were cleared.</summary>
		public event EventHandler Changed;

		public KeyValuePair<IMessageCategory, IMessage>[] Messages
		{
			get { lock (_messages) return _messages.ToArray(); }
		}

		public void AddMessage(IMessageCategory category, IMessage message)
		{
			lock (_messages)
				_messages.Add(new KeyValuePair<IMessageCategory, IMessage>(category, message));
			Changed?.Invoke(this, EventArgs.Empty);
		}

		public void ClearMessages(IMessageCategory category)
		{
			lock (_messages)
				_messages.RemoveAll(m => m.Key.GetType() == category.GetType());
			Changed?.Invoke(this, EventArgs.Empty);
		}
	}
}
