using System;
using System.Collections.Generic;
using System.Windows.Forms;

using PELTELOR.ElreVia.Controls;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.InputAssistant;
using PELTELOR.ElreVia.RecipeManObject;
using PELTELOR.ElreVia.Utilities;

using PELTELOR.ElreVia.Core.Object;
using PELTELOR.ElreVia.Core.Options;

namespace PELTELOR.ElreVia.RecipeManEditor
{
	/// <summary>
	/// Impementation of a model for a tree table. It holds all <see cref="IRecipeVariableList"/>.
	/// </summary>
	internal class HorizontalRecipeDefinitionModel : BaseRecipeDefinitionModel, IRecipeDefinitionModel
	{
		#region Construction
		/// <summary>
		/// Constructor, initializing all fields.
		/// </summary>
		public HorizontalRecipeDefinitionModel(
			int nProjectHandle,
			Guid objectGuid,
			RecipeDefinitionEditor parentEditor) : base(nProjectHandle, objectGuid, parentEditor)
		{
		}

		#endregion

		/// <summary>
		/// Loads <see cref="RecipeDefinitionObject"/> <paramref name="theDefinition"/> into
		/// this model. Makes the model Variableless.
		/// </summary>
		/// <param name="theDefinition">Source <see cref="IRecipeDefinitionObject"/>.</param>
		public new void Load(
			IRecipeDefinitionObject definition,
			IRecipeDefinitionOnlineAccess onlineAccess)
		{
			// Because this hides Load rather than overriding it, which Load runs depends on the
			// static type of the reference. A null definition throws before BeginUpdate.
			if (definition == null)
			{
				throw new ArgumentNullException("definition");
			}

			try
			{
				BeginUpdate();

				// Adopt new input/output access
				OnlineAccess = onlineAccess;

				// We need a new monitoring node array corresponding to the new variable nodes
				CurrentMonitoringNodes = new HorizontalRecipeDefinitionNode[0];

				// Clear the model
				UnderlyingModel.ClearRootNodes();
				InvalidateCaches();

				// Get all recipe columns
				RebuildRecipeColumns(definition.Recipes);

				// Create nodes for all variables
				IRecipeVariableList vars = definition.Variables;
				for (int i = 0; i < vars.Count; i++)
				{

					UnderlyingModel.InsertRootNode(
											i,
											new HorizontalRecipeDefinitionNode(
																	UnderlyingModel.Sentinel,
																	this,									
																	vars[i],
																	vars,
																	definition.Recipes,
																	i
																));
				}

				if (onlineAccess == null)
				{
					EnsureEmptyNode();
				}

				ReadOnly = OnlineAccess != null;
			}
			finally
			{
				EndUpdate();
			}
		}

		protected override void UpdateNodesOnlineMode()
		{
			// Each root row refreshes its online variable and then raises a change event at its
			// own index so the view re-renders it. Rows of other types are skipped.
			for (int i = 0; i < UnderlyingModel.Sentinel.ChildCount; i++)
			{
				HorizontalRecipeDefinitionNode child =
					UnderlyingModel.Sentinel.GetChild(i) as HorizontalRecipeDefinitionNode;

				if (child != null)
				{
					child.UpdateOnlineVar();
					UnderlyingModel.RaiseChanged(
						new TreeTableModelEventArgs(child.Parent, i, child));
				}
			}
		}

		/// <summary>
		/// Searches through all recipe variables to find match for 'root' name without sub item markers.
		/// </summary>
		/// <param name="stVariableName">The variable name. <example>WriteValue</example></param>
		/// <returns>Array of found variable nodes.</returns>
		internal HorizontalRecipeDefinitionNode[] FindHorizontalNodeByVariableName(string stVariableName)
		{
			// Matching uses the invariant culture and ignores case. It matches the exact name or
			// names continuing with "." or "[": "WriteValue" matches "writevalue", "WriteValue.x"
			// and "WriteValue[2]", but not "WriteValue2".
			List<HorizontalRecipeDefinitionNode> list = new List<HorizontalRecipeDefinitionNode>();

			for (int i = 0; i < Sentinel.ChildCount; i++)
			{
				// A direct cast is used, so a row of any other type throws here.
				HorizontalRecipeDefinitionNode node = (HorizontalRecipeDefinitionNode)Sentinel.GetChild(i);
				if (stVariableName.Equals(node.VariableName, StringComparison.InvariantCultureIgnoreCase))
				{
					list.Add(node);
				}
				else if (node.VariableName.StartsWith(stVariableName + ".", StringComparison.InvariantCultureIgnoreCase) ||
					node.VariableName.StartsWith(stVariableName + "[", StringComparison.InvariantCultureIgnoreCase))
				{
					list.Add(node);
				}
			}

			// Returns null, not an empty array, when nothing matches.
			HorizontalRecipeDefinitionNode[] retval = null;
			if (list.Count > 0)
			{
				retval = new HorizontalRecipeDefinitionNode[list.Count];
				list.CopyTo(retval);
			}

			return retval;
		}
	}
}
