// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Core.
using System;

namespace PELTELOR.ElreVia.Core
{
	public interface IEngine
	{
	}

	public interface IEngine2
	{
	}

	public interface IEngine3
	{
	}

	public interface IProgressCallback
	{
	}

	public interface IWinFormWrapper
	{
	}

	public interface IOEMCustomization
	{
	}

	public interface IFrame
	{
	}

	public interface IFrame9
	{
	}

	public interface IEditor
	{
	}

	public interface IMessageService4
	{
	}

	public interface IMessageServiceWithKeys
	{
	}

}
