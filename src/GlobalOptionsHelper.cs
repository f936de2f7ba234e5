/*
 * Reads the current user's display mode (binary 0, decimal 1, hexadecimal 2) from the option
 * storage under a fixed subkey, and falls back to decimal when no int value is stored under the
 * DisplayMode name.
 */
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Controls;
using System.Windows.Forms;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.OptionStorageWin;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ObjectManagerUtilities;
using PELTELOR.ElreVia.RecipeManObject;
using PELTELOR.ElreVia.ApplicationObject;

namespace PELTELOR.ElreVia.RecipeManEditor
{
	internal static class GlobalOptionsHelper
	{
		public const string DISPLAY_MODE = "DisplayMode";
		public const string DISPLAY_MODE_SUB_KEY = "{EFD5A0D8-B437-41b2-87B6-1D745A74AD55}";
		public const int DISPLAYMODE_BINARY = 0;
		public const int DISPLAYMODE_DECIMAL = 1;
		public const int DISPLAYMODE_HEXADECIMAL = 2;

		public static int DisplayMode
		{
			get
			{
				// The cast below runs only when HasValue reports an int value, so a missing entry
				// yields decimal instead of an exception.
				if (OptionKey.HasValue(DISPLAY_MODE, typeof(int)))
				{
					return (int)OptionKey[DISPLAY_MODE];
				}
				else
				{
					return DISPLAYMODE_DECIMAL;
				}
			}
		}


		private static IOptionKey OptionKey
		{
			get
			{
				// This is resolved anew on every access: CreateSubKey is called on the
				// current-user root each time DisplayMode is read.
				return APEnvironment.OptionStorage.GetRootKey(OptionRoot.CurrentUser).CreateSubKey(DISPLAY_MODE_SUB_KEY);
			}
                
		}

	}
}
