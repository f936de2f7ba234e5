using System;
using System.Drawing;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.RecipeManObject;

namespace PELTELOR.ElreVia.RecipeManEditor
{
	/// <summary>
	/// A class implementing a <a href="kadm://ISchemaComponentFactory.html">ISchemaComponentFactory</a>, 
	/// which creates a <a href="kadm://RecipeManagerEditor.html">RecipeManagerEditor</a>.
	/// </summary>
	[TypeGuid("{6187AF87-8F01-47e6-8B30-FD6590AF5CAB}")]
	public class RecipeManagerEditorViewFactory : IModelessEditorViewFactory, IEditorViewFactory
	{
		#region Class Methods
		/// <summary>
		/// Creates a RecipeManagerEditor
		/// </summary>
		/// <returns></returns>
		public IEditorView Create()
		{
			// The new editor holds no object until SetObject gives it a project handle and guid.
			return new RecipeManagerEditor();
		}

		/// <summary>
		/// Accepts IRecipeManObject and every type assignable to it. Embedded object types are not
		/// looked at.
		/// </summary>
		public bool AcceptsObjectType(System.Type objectType, System.Type[] embeddedObjectTypes)
		{
			// the editor provider is only able to edit meta objects of type IRecipeManObject or derived interfaces (according to editors.txt)
            return typeof(IRecipeManObject).IsAssignableFrom(objectType);
        }
		#endregion

		#region Class Properties
		/// <summary>
		/// Returns the large icon of a RecipeManagerEditor
		/// </summary>
		public Icon LargeIcon
		{
			get
			{
				// Uses the same resource names as the editor's own icons, so renaming a resource
				// means changing both places.
				return APEnvironment.Engine.ResourceManager.GetIcon(this.GetType(), "PELTELOR.ElreVia.RecipeManEditor.Resources.RecipeManLarge.ico");
			}
		}

		/// <summary>
		/// Returns the description of a RecipeManagerEditor
		/// </summary>
		public string Description
		{
			get
			{
				// The text comes from the Strings resources, so it follows their localisation.
				return Strings.RecipeManagerEditor_Description;    // Description
			}
		}

		/// <summary>
		/// Returns the name of a RecipeManagerEditor
		/// </summary>
		public string Name
		{
			get
			{
				return Strings.RecipeManagerEditor_Name;
			}
		}

		/// <summary>
		/// Returns the small icon of a RecipeManagerEditor
		/// </summary>
		public Icon SmallIcon
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetIcon(this.GetType(), "PELTELOR.ElreVia.RecipeManEditor.Resources.RecipeManSmall.ico");
			}
		}
		#endregion
	}
}
