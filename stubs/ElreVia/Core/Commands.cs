// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Core.Commands, the commands the host shows in its menus.
using System;
using System.Drawing;

namespace PELTELOR.ElreVia.Core.Commands
{
	/// <summary>
	/// A command. The host runs it with its arguments through ExecuteBatch; a batch script names it
	/// by the words of BatchCommand.
	/// </summary>
	public interface ICommand
	{
		Guid Category { get; }
		string Name { get; }
		string Description { get; }
		string ToolTipText { get; }
		Icon SmallIcon { get; }
		Icon LargeIcon { get; }
		bool Enabled { get; }
		string[] BatchCommand { get; }
		bool IsVisible(bool bContextMenu);
		void AddedToUI();
		void RemovedFromUI();
		void ExecuteBatch(string[] arguments);
	}

	/// <summary>A menu entry: CreateBatchArguments may ask the user and returns null to cancel.</summary>
	public interface IStandardCommand : ICommand
	{
		string[] CreateBatchArguments();
	}

	/// <summary>A menu entry with a sub entry for each of its Subcommands.</summary>
	public interface IListCommand : ICommand
	{
		string[] Subcommands { get; }
		string[] CreateBatchArguments(int nIndex);
	}

	public interface ICommandCategory
	{
		string Text { get; }
		string Description { get; }
	}
}
