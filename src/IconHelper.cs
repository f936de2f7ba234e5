/*
 * Picks a small icon for a language-model identifier. The public GetIcon reads the identifier's
 * flags and hands off to one of two private overloads: a variable gets a resource icon chosen by
 * its declaration flags and attributes, and a signature is resolved to its owning project so the
 * platform frame can supply the object's icon. Null is returned when the identifier is neither
 * kind or a lookup comes up empty.
 */
using System;
using System.Drawing;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.RecipeManEditor
{
	static class IconHelper
	{
		internal static Icon GetIcon(IIdentifierInfo iii)
		{
			if (iii == null)
			{
				throw new ArgumentNullException("iii");
			}

			// The variable flag is tested first, so an identifier carrying both flags gets a
			// variable icon.
			if ((iii.Flags & IdentifierInfoFlags.IsVariable) != 0)
			{
				return GetIcon(iii.Variable);
			}

			if ((iii.Flags & IdentifierInfoFlags.IsSignature) != 0)
			{
				return GetIcon(iii.Signature);
			}

			return null;
		}

		private static Icon GetIcon(ISignature signature)
		{
			if (signature == null)
			{
				return null;
			}

			IPreCompileContext ctx;
			APEnvironment.LanguageModelMgr.FindSignature(signature.ObjectGuid, out ctx);
			
			if (ctx == null)
			{
				return null;
			}

			int nProjectHandle = -1;
			string libraryPath = ctx.LibraryPath;
			// A null or empty library path is treated as the primary project; otherwise the first
			// loaded project whose Id equals the path, ignoring case, is used, and the handle
			// stays -1 if none matches.
			if ((libraryPath == null) || (libraryPath.Length == 0))
			{
				nProjectHandle = APEnvironment.Engine.Projects.PrimaryProject.Handle;
			}
			else
			{
				IProject[] loadedProjects = APEnvironment.Engine.Projects.Projects;
				System.Diagnostics.Debug.Assert(loadedProjects != null);

				foreach (IProject loadedProject in loadedProjects)
				{
					if (string.Compare(loadedProject.Id, libraryPath, StringComparison.OrdinalIgnoreCase) == 0)
					{
						nProjectHandle = loadedProject.Handle;
						break;
					}
				}
			}

			// Any exception from the stub lookup or the icon calls is swallowed and the method
			// returns null.
			try
			{
				IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, signature.ObjectGuid);
				System.Diagnostics.Debug.Assert(mos != null);

				// The call with false is tried first; the one with true is used only when that
				// yields null.
				Icon icon = APEnvironment.Engine.Frame.GetIconForObject(mos, false);
				if (icon == null)
				{
					icon = APEnvironment.Engine.Frame.GetIconForObject(mos, true);
				}

				return icon;
			}
			catch (Exception)
			{
			}

			return null;
		}

		private static Icon GetIcon(IVariable variable)
		{
			if (variable == null)
			{
				return null;
			}

			// Flags are checked in a fixed order and the first match wins, so a variable flagged
			// both Input and Static gets the input icon; with no flag set, the property attribute
			// decides, and otherwise the generic variable icon is returned.
			if (variable.GetFlag(VarFlag.Input))
			{
				return APEnvironment.Engine.ResourceManager.GetIcon(typeof(IconHelper), "PELTELOR.ElreVia.RecipeManEditor.Resources.VarInputSmall.ico");
			}

			if (variable.GetFlag(VarFlag.Output))
			{
				return APEnvironment.Engine.ResourceManager.GetIcon(typeof(IconHelper), "PELTELOR.ElreVia.RecipeManEditor.Resources.VarOutputSmall.ico");
			}

			if (variable.GetFlag(VarFlag.InOut))
			{
				return APEnvironment.Engine.ResourceManager.GetIcon(typeof(IconHelper), "PELTELOR.ElreVia.RecipeManEditor.Resources.VarInOutSmall.ico");
			}

			if (variable.GetFlag(VarFlag.Static))
			{
				return APEnvironment.Engine.ResourceManager.GetIcon(typeof(IconHelper), "PELTELOR.ElreVia.RecipeManEditor.Resources.VarStatSmall.ico");
			}

			if (variable.GetFlag(VarFlag.Temporary))
			{
				return APEnvironment.Engine.ResourceManager.GetIcon(typeof(IconHelper), "PELTELOR.ElreVia.RecipeManEditor.Resources.VarTempSmall.ico");
			}

			if (variable.GetFlag(VarFlag.Constant))
			{
				return APEnvironment.Engine.ResourceManager.GetIcon(typeof(IconHelper), "PELTELOR.ElreVia.RecipeManEditor.Resources.EnumSmall.ico");
			}

			if (variable.HasAttribute(CompileAttributes.ATTRIBUTE_PROPERTY))
			{
				if (variable.HasAttribute(CompileAttributes.ATTRIBUTE_TRANSITION))
				{
					return APEnvironment.Engine.ResourceManager.GetIcon(typeof(IconHelper), "PELTELOR.ElreVia.RecipeManEditor.Resources.TransitionSmall.ico");
				}

				return APEnvironment.Engine.ResourceManager.GetIcon(typeof(IconHelper), "PELTELOR.ElreVia.RecipeManEditor.Resources.PropertySmall.ico");
			}

			return APEnvironment.Engine.ResourceManager.GetIcon(typeof(IconHelper), "PELTELOR.ElreVia.RecipeManEditor.Resources.VarSmall.ico");
		}
	}
}
