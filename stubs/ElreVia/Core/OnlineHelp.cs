// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Core.OnlineHelp.
using System;

namespace PELTELOR.ElreVia.Core.OnlineHelp
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class AssociatedOnlineHelpTopicAttribute : Attribute
	{
		public AssociatedOnlineHelpTopicAttribute(string stTopic)
		{
			Topic = stTopic;
		}

		public string Topic { get; private set; }
	}
}
