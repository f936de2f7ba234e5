// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.RecipeManObject.
using System;

namespace PELTELOR.ElreVia.RecipeManObject
{
	public interface IRecipeManObject
	{
	}

	public interface IRecipeManObject2
	{
	}

	public interface IRecipeManObject3
	{
	}

	public interface IRecipeManagerStorageSettings
	{
	}

	public interface IRecipeManagerStorageSettings2
	{
	}

	public interface IRecipeManagerStorageSettings3
	{
	}

	public interface IRecipeManagerStorageSettings4
	{
	}

	public interface IRecipeManagerStorageSettings5
	{
	}

	public interface IRecipeManagerStorageSettings6
	{
	}

	public enum RecipeManagerLoadType
	{
	}

	public enum RecipeManagerWriteType
	{
	}

	public enum RecipeManagerStorageType
	{
	}

	public interface IRecipeDefinitionObject
	{
	}

	public interface IRecipeDefinitionObject2
	{
	}

	public interface IRecipeDefinitionObject3
	{
	}

	public interface IRecipeVariableList
	{
	}

	public interface IRecipeVariableList2
	{
	}

	public interface IRecipeVariableList4
	{
	}

	public interface IRecipeVariableList5
	{
	}

	public interface IRecipeVariable
	{
	}

	public interface IRecipeVariable2
	{
	}

	public interface IRecipeVariable3
	{
	}

	public interface IRecipeVariable4
	{
	}

	public interface IRecipeVariable5
	{
	}

	public interface IRecipeVariableBoundaries
	{
	}

	public interface IRecipeList
	{
	}

	public interface IRecipeList2
	{
	}

	public interface IRecipe
	{
	}

	public interface IRecipe2
	{
	}

	public interface IRecipeValue
	{
	}

	public interface IRecipeDefinitionOnlineAccess
	{
	}

	public interface IRecipeOnlineVariable
	{
	}

	public interface IRecipeDefinitionFileAccess
	{
	}

	public interface IRecipeLoadedEntry
	{
	}

	public interface IRecipeUtilities2
	{
	}

	public interface IRecipeUtilities3
	{
	}

	public interface IRecipeDefinitionChecker
	{
	}

	public interface IStructuredTreeBuilder
	{
	}

	public interface IRecipeVariableTreeTableNode
	{
	}

	public interface IRecipeDefinitionEditor
	{
	}

	public interface IRecipeDefinitionEditor2
	{
	}

	public class RecipeOperationCanceledException : Exception
	{
	}

	/// <summary>Placeholder until the recipe object stand-in is written.</summary>
	public class RecipeManagerObject : PELTELOR.ElreVia.Core.Objects.GenericObject2, IRecipeManObject
	{
		public RecipeManagerObject() { }
		public RecipeManagerObject(PELTELOR.ElreVia.Core.Projects.RecipeManagerXml xml) { }
	}

	/// <summary>Placeholder until the recipe object stand-in is written.</summary>
	public class RecipeDefinitionObject : PELTELOR.ElreVia.Core.Objects.GenericObject2, IRecipeDefinitionObject
	{
		public RecipeDefinitionObject() { }
		public RecipeDefinitionObject(PELTELOR.ElreVia.Core.Projects.RecipeDefinitionXml xml) { }
	}
}
