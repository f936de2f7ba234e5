// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Controls.Common.DialogHelper, which keeps a dialog's size and
// place between its uses, for the session.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Controls.Common
{
	public static class DialogHelper
	{
		static readonly Dictionary<Guid, Rectangle> s_states = new Dictionary<Guid, Rectangle>();

		public static void StoreState(Form form, Guid stateGuid)
		{
			s_states[stateGuid] = form.Bounds;
		}

		public static void RestoreStateWithPosition(Form form, Guid stateGuid)
		{
			Rectangle bounds;
			if (s_states.TryGetValue(stateGuid, out bounds))
			{
				form.StartPosition = FormStartPosition.Manual;
				form.Bounds = bounds;
			}
		}
	}
}
