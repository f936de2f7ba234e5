/*
 * A dialog that lets the user choose which of five kinds of structured-variable updates to apply
 * (remove, or update structs/FBs, arrays, GVLs, PRGs), shows each kind's count and returns the
 * choice as a bit mask. The caller constructs it, then must call
 * SetVarCountForUpdateStructuredVariables before showing it; that call fills the counts into the
 * labels, sets the default check states and computes the first mask. Every checkbox change and the
 * OK click recompute the mask through UpdateStructuredVariablesFlags, which also enables OK and
 * shows the hint only when the checked kinds hold more than zero variables. Each link label opens
 * a modal list of the names for its kind.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Controls.Common;

namespace PELTELOR.ElreVia.RecipeManEditor
{
	public partial class UpdateStructuredVariablesDialog : Form
	{
		/// <summary>
		/// The details dialog's size and position are restored and stored under this key, shared by
		/// all five kinds.
		/// </summary>
		readonly Guid STATE_GUID = new Guid("{2B1698FD-A576-4208-96B7-23FD72BD02F4}");
		/// <summary>
		/// Per-kind counts indexed by UpdateStructuredVariablesType; null until
		/// SetVarCountForUpdateStructuredVariables runs, which is why
		/// UpdateStructuredVariablesFlags checks it before summing.
		/// </summary>
		private int[] _varCount;

		/// <summary>
		/// Names per kind; their lengths decide the default check states and they fill the details
		/// dialog.
		/// </summary>
		private string[] _toRemove;
		private string[] _toUpdateStructsFBs;
		private string[] _toUpdateArrays;
		private string[] _toUpdateGVLs;
		private string[] _toUpdatePRGs;

		private Font _italicFont = null;

		private bool _bRecipeManInPlc;

		/// <summary>
		/// Bit (1 &lt;&lt; enum value) is set for each checked kind; the caller reads it through
		/// GetUpdateStructuredVariablesFlags after the dialog closes.
		/// </summary>
		private long _UpdateStructuredVariablesFlags;
		private const int WARNING_LIMIT_DEFAULT = 20000;
		/// <summary>
		/// Lists longer than this start unchecked with a warning.
		/// </summary>
		private readonly int _warningLimit;

		public UpdateStructuredVariablesDialog(bool bRecipeManInPlc)
		{
			InitializeComponent();
			// Dispose releases only the designer's components; the italic font that ShowHint makes
			// is released with the dialog.
			Disposed += delegate { if (_italicFont != null) _italicFont.Dispose(); };
			_bRecipeManInPlc = bRecipeManInPlc;
			IOEMCustomization oem = APEnvironment.Engine.OEMCustomization;
			// An OEM customization value, when present, overrides the default of 20000.
			if (oem.HasValue("RecipeManager", "UpdateStructuredVariablesWarningLimit"))
			{
				_warningLimit = oem.GetIntValue("RecipeManager", "UpdateStructuredVariablesWarningLimit");
			}
			else
			{
				_warningLimit = WARNING_LIMIT_DEFAULT;
			}
		}

		public void SetVarCountForUpdateStructuredVariables(int[] varCount, string[] toRemove, string[] toUpdateStructsFBs, string[] toUpdateArrays, string[] toUpdateGVLs, string[] toUpdatePRGs)
		{
			// Expects exactly five counts, one per enum value; each label's designer text serves
			// as the format string for its count, and the formatted result replaces it.
			Debug.Assert(varCount != null && varCount.Length == 5);
			_varCount = varCount;
			_lbRemoveVars.Text = String.Format(_lbRemoveVars.Text, varCount[(int)UpdateStructuredVariablesType.Remove]);
			_lbUpdateStructsFBs.Text = String.Format(_lbUpdateStructsFBs.Text, varCount[(int)UpdateStructuredVariablesType.UpdateStructsFBs]);
			_lbUpdateArrays.Text = String.Format(_lbUpdateArrays.Text, varCount[(int)UpdateStructuredVariablesType.UpdateArrays]);
			_lbUpdateGVLs.Text = String.Format(_lbUpdateGVLs.Text, varCount[(int)UpdateStructuredVariablesType.UpdateGVLs]);
			_lbUpdatePRGs.Text = String.Format(_lbUpdatePRGs.Text, varCount[(int)UpdateStructuredVariablesType.UpdatePRGs]);

			_toRemove = toRemove;
			_toUpdateStructsFBs = toUpdateStructsFBs;
			_toUpdateArrays = toUpdateArrays;
			_toUpdateGVLs = toUpdateGVLs;
			_toUpdatePRGs = toUpdatePRGs;

			// Setting Checked here raises CBChanged, which already recomputes the mask; the
			// explicit call below still sets the OK button when no checkbox changed, e.g. when
			// every list is empty.
			OnOpenDialogSetDefaultCheckState();
			UpdateStructuredVariablesFlags();
		}

		private void OnOpenDialogSetDefaultCheckState()
		{
			// Remove has no warning limit: a non-empty list is always checked by default.
			if (_toRemove.Length == 0)
			{
				_lbRemoveVars.Enabled = false;
				_cbRemoveNotExistingVars.Enabled = false;
			}
			else
			{
				_cbRemoveNotExistingVars.Checked = true;
			}
			HandleUpdateCheckboxAndLabel(_toUpdateStructsFBs, _lbUpdateStructsFBs, _cbUpdateStructsFBs);
			HandleUpdateCheckboxAndLabel(_toUpdateArrays, _lbUpdateArrays, _cbUpdateArrays);
			HandleUpdateCheckboxAndLabel(_toUpdateGVLs, _lbUpdateGVLs, _cbUpdateGVLs);
			HandleUpdateCheckboxAndLabel(_toUpdatePRGs, _lbUpdatePRGs, _cbUpdatePRGs);
		}

		/// <summary>
		/// Empty list: the label and checkbox are disabled, so no empty details list can be opened.
		/// More entries than the limit, e.g. 25000 against the default 20000: the box stays
		/// unchecked and the error provider shows the long-duration warning. Otherwise the box
		/// starts checked.
		/// </summary>
		private void HandleUpdateCheckboxAndLabel(string[] vars, LinkLabel ll, CheckBox cb)
		{
			if (vars.Length == 0)
			{
				ll.Enabled = false;
				cb.Enabled = false;
			}
			else if (vars.Length > _warningLimit)
			{
				_warningProvider.SetError(cb, Strings.InsertManyVarsMightTakeLong);
				cb.Checked = false;
			}
			else
			{
				cb.Checked = true;
			}
		}

		/// <summary>
		/// The italic font is made once on first use and disposed with the dialog; the hint text
		/// appears only when bShow and the constructor's bRecipeManInPlc flag are both true,
		/// otherwise the label is blanked.
		/// </summary>
		private void ShowHint(bool bShow)
		{
			if (_italicFont == null)
			{
				_italicFont = new Font(this.Font, FontStyle.Italic);
			}
			if (bShow && _bRecipeManInPlc)
			{
				_noteLabel.Text = Strings.OnlineChangeWarning;
			}
			else
			{
				_noteLabel.Text = "";
			}
			_noteLabel.Font = _italicFont;
		}

		public long GetUpdateStructuredVariablesFlags
		{
			get { return _UpdateStructuredVariablesFlags; }
		}

		private void UpdateStructuredVariablesFlags()
		{
			// Each checked kind sets its own bit; the mask is stored before the count check below,
			// so it is valid even when _varCount is still null.
			long uvfFlags = 0;
			if (_cbRemoveNotExistingVars.Checked)
			{
				uvfFlags |= (1 << (int)UpdateStructuredVariablesType.Remove);
			}
			if (_cbUpdateStructsFBs.Checked)
			{
				uvfFlags |= (1 << (int)UpdateStructuredVariablesType.UpdateStructsFBs);
			}
			if (_cbUpdateArrays.Checked)
			{
				uvfFlags |= (1 << (int)UpdateStructuredVariablesType.UpdateArrays);
			}
			if (_cbUpdateGVLs.Checked)
			{
				uvfFlags |= (1 << (int)UpdateStructuredVariablesType.UpdateGVLs);
			}
			if (_cbUpdatePRGs.Checked)
			{
				uvfFlags |= (1 << (int)UpdateStructuredVariablesType.UpdatePRGs);
			}

			_UpdateStructuredVariablesFlags = uvfFlags;

			if (_varCount != null)
			{
				// The sum counts only checked kinds, e.g. if Remove has 3 names and only its box
				// is checked, the sum is 3 and OK is enabled; with every box unchecked the sum is
				// 0 and OK is disabled.
				int sum = 0;
				if ((uvfFlags & (1 << (int)UpdateStructuredVariablesType.Remove)) > 0)
				{
					sum += _varCount[(int)UpdateStructuredVariablesType.Remove];
				}
				if ((uvfFlags & (1 << (int)UpdateStructuredVariablesType.UpdateStructsFBs)) > 0)
				{
					sum += _varCount[(int)UpdateStructuredVariablesType.UpdateStructsFBs];
				}
				if ((uvfFlags & (1 << (int)UpdateStructuredVariablesType.UpdateArrays)) > 0)
				{
					sum += _varCount[(int)UpdateStructuredVariablesType.UpdateArrays];
				}
				if ((uvfFlags & (1 << (int)UpdateStructuredVariablesType.UpdateGVLs)) > 0)
				{
					sum += _varCount[(int)UpdateStructuredVariablesType.UpdateGVLs];
				}
				if ((uvfFlags & (1 << (int)UpdateStructuredVariablesType.UpdatePRGs)) > 0)
				{
					sum += _varCount[(int)UpdateStructuredVariablesType.UpdatePRGs];
				}

				ShowHint(false);
				if (sum > 0)
				{
					ShowHint(true);
					_btOK.Enabled = true;
				}
				else
				{
					_btOK.Enabled = false;
				}
			}
		}

		private void _btOK_Click(object sender, EventArgs e)
		{
			// This recomputes the mask so the caller reads the final check states; the button's
			// DialogResult.OK then closes the dialog.
			UpdateStructuredVariablesFlags();
		}

		private void OpenDetailsFor(UpdateStructuredVariablesType type)
		{
			// A fresh modal window per click: its state is restored before filling, stored after
			// it closes, and then it is disposed.
			UpdateStructuredVariablesDetailsDialog detailsDialog = new UpdateStructuredVariablesDetailsDialog();
			string title = string.Empty;
			// Remove gets its own title; all four update kinds share the add title.
			if (type == UpdateStructuredVariablesType.Remove)
			{
				title = Strings.UpdateStructuredVariablesDetailsTitleRemove;
			}
			else
			{
				title = Strings.UpdateStructuredVariablesDetailsTitleAdd;
			}
			DialogHelper.RestoreStateWithPosition(detailsDialog, STATE_GUID);
			switch (type)
			{
				case UpdateStructuredVariablesType.Remove:
					detailsDialog.Refill(_toRemove);
					break;
				case UpdateStructuredVariablesType.UpdateStructsFBs:
					detailsDialog.Refill(_toUpdateStructsFBs);
					break;
				case UpdateStructuredVariablesType.UpdateArrays:
					detailsDialog.Refill(_toUpdateArrays);
					break;
				case UpdateStructuredVariablesType.UpdateGVLs:
					detailsDialog.Refill(_toUpdateGVLs);
					break;
				case UpdateStructuredVariablesType.UpdatePRGs:
					detailsDialog.Refill(_toUpdatePRGs);
					break;
			}
			detailsDialog.SetTitle(title);
			detailsDialog.SetColumnWidth();

			// The window is owned by the recipe editor control that is in front, not by this
			// dialog.
			detailsDialog.ShowDialog(CommandHelper.RecipeEdInFront.Control);
			DialogHelper.StoreState(detailsDialog, STATE_GUID);
			detailsDialog.Dispose();
		}

		private void _lbRemoveVars_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			OpenDetailsFor(UpdateStructuredVariablesType.Remove);
		}

		private void _lbUpdateStructsFBs_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			OpenDetailsFor(UpdateStructuredVariablesType.UpdateStructsFBs);
		}

		private void _lbUpdateArrays_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			OpenDetailsFor(UpdateStructuredVariablesType.UpdateArrays);
		}

		private void _lbUpdateGVLs_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			OpenDetailsFor(UpdateStructuredVariablesType.UpdateGVLs);
		}

		private void _lbUpdatePRGs_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			OpenDetailsFor(UpdateStructuredVariablesType.UpdatePRGs);
		}

		/// <summary>
		/// This handler is wired to CheckedChanged of all five checkboxes.
		/// </summary>
		private void CBChanged(object sender, EventArgs e)
		{
			UpdateStructuredVariablesFlags();
		}
	}
}
