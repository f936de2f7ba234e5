// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.InputAssistant, the variables of an application offered for
// selection, in a dialog and as IntelliSense items.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.InputAssistant
{
	public delegate bool VariableInputAssistantCallback(IPreCompileContext pcc, ISignature signature, IVariable variable, ISignature signTopLevel, ISignature signCurrent);

	public delegate bool SignatureInputAssistantCallback(IPreCompileContext pcc, ISignature signature, ISignature signTopLevel, ISignature signCurrent);

	public enum CategoryFlags
	{
		ShowVariableIcons
	}

	public interface IInputAssistantItem
	{
		string Name { get; }
	}

	public interface IInputAssistantItem2 : IInputAssistantItem
	{
		string Comment { get; }
		Icon Icon { get; }
	}

	public interface IInputAssistantCategory
	{
		/// <summary>The items the category offers for an object, names qualified from the top.</summary>
		IInputAssistantItem[] GetItems(int nProjectHandle, Guid gdObject);
	}

	public interface IVariablesInputAssistantCategory : IInputAssistantCategory
	{
		VariableInputAssistantCallback CallbackVariable { get; set; }
		SignatureInputAssistantCallback CallbackSignature { get; set; }
		void SetFlag(CategoryFlags flag, bool bValue);
	}

	public interface IInputAssistantTarget
	{
	}

	public interface IInputAssistantArgumentsFormatter
	{
	}

	public interface IIntelliSenseBuilder
	{
		IInputAssistantCategory[] Categories { get; set; }
		/// <summary>The top level names of the categories' items that start with stPrefix.</summary>
		IInputAssistantItem[] GetItems(string stPrefix, int nProjectHandle, Guid gdObject);
	}

	public interface IInputAssistantService
	{
		/// <summary>Lets the user pick an item of the categories; returns its name, or null when cancelled.</summary>
		string Invoke(IInputAssistantCategory[] categories, string stPreselection, string stTypeFilter, IInputAssistantTarget target,
			IInputAssistantArgumentsFormatter formatter, object context, int nProjectHandle, Guid gdObject, Control owner);
	}

	internal class InputAssistantItem : IInputAssistantItem2
	{
		public string Name { get; set; }
		public string Comment { get; set; }
		public string TypeText { get; set; }
		public Icon Icon => null;
	}

	/// <summary>The variables of the global variable lists and programs that both callbacks accept, e.g. "GVL.iCount".</summary>
	public class VariablesInputAssistantCategory : IVariablesInputAssistantCategory
	{
		public VariableInputAssistantCallback CallbackVariable { get; set; }
		public SignatureInputAssistantCallback CallbackSignature { get; set; }

		/// <summary>The stand-in's lists show no icons.</summary>
		public void SetFlag(CategoryFlags flag, bool bValue)
		{
		}

		public IInputAssistantItem[] GetItems(int nProjectHandle, Guid gdObject)
		{
			AppModel model = AppModel.ForObject(gdObject);
			if (model == null)
				return new IInputAssistantItem[0];
			IPreCompileContext pcc = new PrecompileContext(model.ApplicationGuid);
			List<IInputAssistantItem> items = new List<IInputAssistantItem>();
			foreach (Signature signature in model.Signatures.Where(s => s.POUType != Operator.Struct))
			{
				if (CallbackSignature != null && !CallbackSignature(pcc, signature, signature, signature))
					continue;
				foreach (Variable variable in signature.Variables)
				{
					if (CallbackVariable == null || CallbackVariable(pcc, signature, variable, signature, signature))
						items.Add(new InputAssistantItem { Name = signature.Name + "." + variable.Name, Comment = variable.Comment, TypeText = variable.TypeText });
				}
			}
			return items.ToArray();
		}
	}

	public class IntelliSenseBuilder : IIntelliSenseBuilder
	{
		public IInputAssistantCategory[] Categories { get; set; }

		public IInputAssistantItem[] GetItems(string stPrefix, int nProjectHandle, Guid gdObject)
		{
			return (Categories ?? new IInputAssistantCategory[0])
				.SelectMany(c => c.GetItems(nProjectHandle, gdObject))
				.Select(item => item.Name.Split('.')[0])
				.Where(stName => stName.StartsWith(stPrefix ?? string.Empty, StringComparison.OrdinalIgnoreCase))
				.Distinct(StringComparer.OrdinalIgnoreCase)
				.Select(stName => (IInputAssistantItem)new InputAssistantItem { Name = stName, Comment = string.Empty })
				.ToArray();
		}
	}

	/// <summary>A dialog listing the categories' items with their types and comments.</summary>
	public class InputAssistantService : IInputAssistantService
	{
		public string Invoke(IInputAssistantCategory[] categories, string stPreselection, string stTypeFilter, IInputAssistantTarget target,
			IInputAssistantArgumentsFormatter formatter, object context, int nProjectHandle, Guid gdObject, Control owner)
		{
			using (Form form = new Form())
			{
				form.Text = "Input Assistant";
				form.Size = new Size(600, 420);
				form.StartPosition = FormStartPosition.CenterParent;
				form.MinimizeBox = false;
				form.ShowInTaskbar = false;
				ListView list = new ListView { View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false, Dock = DockStyle.Fill };
				list.Columns.Add("Name", 240);
				list.Columns.Add("Type", 160);
				list.Columns.Add("Comment", 160);
				foreach (IInputAssistantItem item in (categories ?? new IInputAssistantCategory[0]).SelectMany(c => c.GetItems(nProjectHandle, gdObject)))
				{
					InputAssistantItem known = item as InputAssistantItem;
					ListViewItem row = list.Items.Add(new ListViewItem(new[] { item.Name, known != null ? known.TypeText : "", known != null ? known.Comment : "" }));
					row.Selected = string.Equals(item.Name, stPreselection, StringComparison.OrdinalIgnoreCase);
				}
				FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
				Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
				Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
				buttons.Controls.AddRange(new Control[] { cancel, ok });
				form.AcceptButton = ok;
				form.CancelButton = cancel;
				list.DoubleClick += (sender, e) => form.DialogResult = DialogResult.OK;
				form.Controls.Add(list);
				form.Controls.Add(buttons);
				bool bOk = form.ShowDialog(owner != null ? owner.FindForm() : null) == DialogResult.OK;
				return bOk && list.SelectedItems.Count > 0 ? list.SelectedItems[0].Text : null;
			}
		}
	}
}
