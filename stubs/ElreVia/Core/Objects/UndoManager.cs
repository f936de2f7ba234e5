// Stand-in of the ElreVia IDE: the undo manager, a stack of undoable actions with compound actions.
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Core.Objects
{
	public class UndoManager : IUndoManager
	{
		class CompoundAction
		{
			public readonly List<IUndoableAction> Actions = new List<IUndoableAction>();
		}

		readonly Stack<CompoundAction> _undo = new Stack<CompoundAction>();
		readonly Stack<CompoundAction> _redo = new Stack<CompoundAction>();
		CompoundAction _open;
		int _nDepth;

		public bool CanUndo { get { return _undo.Count > 0; } }
		public bool CanRedo { get { return _redo.Count > 0; } }

		public void AddAction(IUndoableAction action)
		{
			if (action == null)
				throw new ArgumentNullException("action");
			if (_open != null)
			{
				_open.Actions.Add(action);
				return;
			}
			_redo.Clear();
			if (_undo.Count > 0 && _undo.Peek().Actions.Count == 1 && _undo.Peek().Actions[0].Merge(action))
				return;
			CompoundAction single = new CompoundAction();
			single.Actions.Add(action);
			_undo.Push(single);
		}

		public void BeginCompoundAction(string stDescription)
		{
			if (_nDepth++ == 0)
				_open = new CompoundAction();
		}

		public void EndCompoundAction()
		{
			if (_nDepth == 0 || --_nDepth > 0)
				return;
			CompoundAction done = _open;
			_open = null;
			if (done.Actions.Count > 0)
			{
				_redo.Clear();
				_undo.Push(done);
			}
		}

		public void Undo()
		{
			if (!CanUndo)
				return;
			CompoundAction action = _undo.Pop();
			for (int i = action.Actions.Count - 1; i >= 0; i--)
				action.Actions[i].Undo();
			_redo.Push(action);
		}

		public void Redo()
		{
			if (!CanRedo)
				return;
			CompoundAction action = _redo.Pop();
			foreach (IUndoableAction single in action.Actions)
				single.Redo();
			_undo.Push(action);
		}

		public void Clear()
		{
			_undo.Clear();
			_redo.Clear();
			_open = null;
			_nDepth = 0;
		}
	}
}
