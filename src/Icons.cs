/*
 * Loads the editor's shared small icons once, into static read-only fields, from resources looked
 * up by name against this type.
 */
using System.Drawing;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.RecipeManEditor
{
	/// <summary>
	/// Every field is set by the type initializer through APEnvironment.Engine, so the engine must
	/// be ready before any icon is first read; a failure there surfaces as a
	/// TypeInitializationException.
	/// </summary>
	static class Icons
	{
		// recipe manager icons
		internal static readonly Icon RecipeManSmall = APEnvironment.Engine.ResourceManager.GetIcon(typeof(Icons), "PELTELOR.ElreVia.RecipeManEditor.Resources.RecipeManSmall.ico");

		// recipe definition icons
		internal static readonly Icon RecipeDefSmall = APEnvironment.Engine.ResourceManager.GetIcon(typeof(Icons), "PELTELOR.ElreVia.RecipeManEditor.Resources.RecipeDefinitionSmall.ico");
		
		// declaration icons
		internal static readonly Icon VarSmall = APEnvironment.Engine.ResourceManager.GetIcon(typeof(Icons), "PELTELOR.ElreVia.RecipeManEditor.Resources.VarSmall.ico");

		// vars icons
		internal static readonly Icon VarsSmall = APEnvironment.Engine.ResourceManager.GetIcon(typeof(Icons), "PELTELOR.ElreVia.RecipeManEditor.Resources.VarsSmall.ico");

		// properties icons
		internal static readonly Icon PropertiesSmall = APEnvironment.Engine.ResourceManager.GetIcon(typeof(Icons), "PELTELOR.ElreVia.RecipeManEditor.Resources.PropertiesSmall.ico");
	}
}
