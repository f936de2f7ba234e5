// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.InputAssistant.
using System;

namespace PELTELOR.ElreVia.InputAssistant
{
	public interface IInputAssistantService
	{
	}

	public interface IInputAssistantCategory
	{
	}

	public interface IVariablesInputAssistantCategory
	{
	}

	public interface IIntelliSenseBuilder
	{
	}

	public interface IInputAssistantItem
	{
	}

	public interface IInputAssistantItem2
	{
	}

	public interface IInputAssistantTarget
	{
	}

	public interface IInputAssistantArgumentsFormatter
	{
	}

}
