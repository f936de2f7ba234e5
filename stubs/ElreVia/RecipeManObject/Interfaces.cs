// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.RecipeManObject, the interfaces of the recipe object plug-in.
using System;
using System.Collections;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.RecipeManObject
{
	/// <summary>A recipe manager: the storage and general settings of the recipe definitions below it.</summary>
	public interface IRecipeManObject : IObject
	{
	}

	public interface IRecipeManObject2 : IRecipeManObject
	{
		/// <summary>The manager's own settings object; changing it changes the manager.</summary>
		IRecipeManagerStorageSettings StorageSettings { get; }
	}

	public interface IRecipeManObject3 : IRecipeManObject2
	{
		bool RecipesInPlc { get; set; }
	}

	public interface IRecipeManagerStorageSettings
	{
		RecipeManagerStorageType StorageType { get; set; }
		string FilePath { get; set; }
		string FileExtension { get; set; }
		string TokenSeparator { get; set; }
		/// <summary>The columns of a recipe file, numbers joined by '|': 0 variable, 1 value, 2 type, 3 name, 4 comment, 5 min, 6 max.</summary>
		string ColumnList { get; set; }
	}

	public interface IRecipeManagerStorageSettings2 : IRecipeManagerStorageSettings
	{
		bool AutoSaveRecipes { get; set; }
	}

	public interface IRecipeManagerStorageSettings3 : IRecipeManagerStorageSettings2
	{
		RecipeManagerLoadType LoadType { get; set; }
	}

	public interface IRecipeManagerStorageSettings4 : IRecipeManagerStorageSettings3
	{
		RecipeManagerWriteType WriteType { get; set; }
	}

	public interface IRecipeManagerStorageSettings5 : IRecipeManagerStorageSettings4
	{
		bool CompareRecipes { get; set; }
	}

	public interface IRecipeManagerStorageSettings6 : IRecipeManagerStorageSettings5
	{
		bool OverwriteOnDownload { get; set; }
	}

	/// <summary>How a recipe file is loaded: the whole variable list must match, or each matching variable is taken.</summary>
	public enum RecipeManagerLoadType
	{
		ExactMatchWholeList,
		MatchSingleValues
	}

	/// <summary>Whether values written to the controller are limited to the variable's min and max.</summary>
	public enum RecipeManagerWriteType
	{
		LimitVariables,
		DoNotLimitVariables
	}

	/// <summary>
	/// How recipes are kept: in binary or textual recipe files, in the local file system of the controller
	/// (textual), or not at all.
	/// </summary>
	public enum RecipeManagerStorageType
	{
		Binary,
		Textual,
		LocalFileSystem,
		DoNotUseRecipes
	}

	/// <summary>A recipe definition: a list of variables and recipes holding one value per variable.</summary>
	public interface IRecipeDefinitionObject : IObject
	{
		IRecipeVariableList Variables { get; }
		IRecipeList Recipes { get; }
		/// <summary>A new recipe with one empty value per variable, not yet in the recipe list.</summary>
		IRecipe CreateRecipe(string stName);
		/// <summary>A new variable of this definition, not yet in the variable list.</summary>
		IRecipeVariable CreateVariable();
		ISourcePositionHelper SourcePositionHelper { get; }
	}

	public interface IRecipeDefinitionObject2 : IRecipeDefinitionObject
	{
		IRecipeDefinitionFileAccess CreateFileAccess();
		IRecipeDefinitionOnlineAccess CreateOnlineAccess();
	}

	public interface IRecipeDefinitionObject3 : IRecipeDefinitionObject2
	{
		void CreateUniqueIDsForRecipeVariables();
	}

	/// <summary>Turns positions in a recipe definition (a variable's detail, or a value of a recipe) into numbers and back.</summary>
	public interface ISourcePositionHelper
	{
		ISourcePositionInfo CreateNewPositionInfo();
		long GetSourcePosition(ISourcePositionInfo info);
		ISourcePositionInfo GetPositionInfo(long nPosition);
	}

	/// <summary>
	/// The variables of a definition. Every recipe of the definition holds one value per variable, in the
	/// same order, so adding or removing a variable adds or removes that value in each recipe.
	/// </summary>
	public interface IRecipeVariableList : IEnumerable
	{
		int Count { get; }
		IRecipeVariable this[int nIndex] { get; }
		int IndexOf(IRecipeVariable variable);
		void Add(IRecipeVariable variable);
		void Remove(IRecipeVariable variable);
	}

	/// <summary>Variables by their id, positive and unique within the definition.</summary>
	public interface IRecipeVariableList2 : IRecipeVariableList
	{
		IRecipeVariable3 GetVariableById(int nId);
		/// <summary>Inserts a copy of the variable and returns it; it keeps its id unless that is taken.</summary>
		IRecipeVariable3 InsertVariableAt(IRecipeVariable3 variable, int nIndex);
		void Remove(int nId);
		void SetVariableId(IRecipeVariable3 variable, int nId);
	}

	public interface IRecipeVariableList4 : IRecipeVariableList2
	{
		/// <summary>Whether a variable has this expression, ignoring case.</summary>
		bool ContainsVariableName(string stVariableName);
	}

	public interface IRecipeVariableList5 : IRecipeVariableList4
	{
		int GetIndexById(int nId);
		/// <summary>Inserts a copy of the variable with the given id (-1: a new one) and returns it.</summary>
		IRecipeVariable3 InsertVariablesAndUpdateId(IRecipeVariable3 variable, int nIndex, int nId);
		/// <summary>Removes the variables at the indexes, which must come highest first.</summary>
		void RemoveVarsByIndex(IEnumerable<int> indexes, bool bUpdateCaches);
		void UpdateCaches(bool bForce);
	}

	public interface IRecipeVariable
	{
		/// <summary>The expression of the variable, e.g. GVL.iCount.</summary>
		string VariableName { get; set; }
		/// <summary>The display name.</summary>
		string Name { get; set; }
		/// <summary>The IEC type text, e.g. INT.</summary>
		string TypeAsString { get; }
		IRecipeVariableBoundaries Boundaries { get; set; }
		IRecipeVariableBoundaries CreateBoundaries();
	}

	public interface IRecipeVariable2 : IRecipeVariable
	{
		string Comment { get; set; }
	}

	public interface IRecipeVariable3 : IRecipeVariable2, ICloneable
	{
		int Id { get; }
		TypeClass Type { get; }
	}

	public interface IRecipeVariable4 : IRecipeVariable3
	{
		/// <summary>Sets the expression but keeps the type it had.</summary>
		string VariableNameInternal { set; }
	}

	public interface IRecipeVariable5 : IRecipeVariable4
	{
		/// <summary>The qualified name of a user-defined type, or "Invalid Type" when none is set.</summary>
		string UserDefTypeAsString { get; set; }
	}

	public interface IRecipeVariableBoundaries
	{
		string LowerBound { get; set; }
		string UpperBound { get; set; }
	}

	public interface IRecipeList : IEnumerable
	{
		int Count { get; }
		IRecipe this[int nIndex] { get; }
		void Add(IRecipe recipe);
		void Remove(IRecipe recipe);
	}

	/// <summary>Recipes by their id, positive and unique within the definition.</summary>
	public interface IRecipeList2 : IRecipeList
	{
		IRecipe2 GetRecipeById(int nId);
		/// <summary>Inserts a copy of the recipe and returns it; it keeps its id unless that is taken.</summary>
		IRecipe2 InsertRecipeAt(IRecipe recipe, int nIndex);
		void Remove(int nId);
		void SetRecipeId(IRecipe recipe, int nId);
	}

	public interface IRecipe
	{
		string Name { get; }
		/// <summary>One value per variable of the definition, in the order of the variables.</summary>
		IRecipeValue[] RecipeValues { get; }
	}

	public interface IRecipe2 : IRecipe
	{
		int Id { get; }
	}

	public interface IRecipeValue
	{
		/// <summary>The value as IEC literal text.</summary>
		string Value { get; set; }
		/// <summary>The type class of the value's variable.</summary>
		TypeClass Type { get; }
	}

	/// <summary>Reads and writes the variables of a definition on the controller its application is logged in to.</summary>
	public interface IRecipeDefinitionOnlineAccess : IDisposable
	{
		/// <summary>The monitored variable with this id, or null.</summary>
		IRecipeOnlineVariable GetOnlineVariable(int nVariableId);
		/// <summary>Reads the current values into the recipe; with an editor, through the editor.</summary>
		void ReadToRecipe(string stRecipe, int nTimeoutMs, IRecipeDefinitionEditor optEditor);
		/// <summary>Writes the values of the recipe to the controller, limited as the write type says.</summary>
		void WriteRecipe(string stRecipe, int nTimeoutMs, bool bShowError);
	}

	public interface IRecipeOnlineVariable
	{
		IOnlineVarRef OnlineVarRef { get; }
		void SuspendMonitoring();
		void ResumeMonitoring();
	}

	/// <summary>Saves recipes of a definition to files and loads them back.</summary>
	public interface IRecipeDefinitionFileAccess
	{
		/// <summary>Asks for a recipe file in an open (bOpenFile) or save dialog; null when cancelled.</summary>
		string AskForRecipeFile(bool bOpenFile, string stTitle, Guid customFileDialogGuid);
		void SaveRecipe(string stRecipe, string stFilePath, int nTimeoutMs);
		/// <summary>
		/// Loads a recipe file into the recipe as the load type says; with an editor, through the editor.
		/// Without settings, those of the recipe manager above the definition are used.
		/// </summary>
		void LoadRecipe(string stRecipe, string stFilePath, IRecipeDefinitionEditor optEditor, IRecipeManagerStorageSettings optStorageSettings);
	}

	/// <summary>What a recipe file holds for one variable.</summary>
	public interface IRecipeLoadedEntry
	{
		string Value { get; }
		string Name { get; }
		string Comment { get; }
		string MinVal { get; }
		string MaxVal { get; }
	}

	public interface IRecipeUtilities2
	{
		bool IsBaseDataType(TypeClass typeClass);
		/// <summary>The type name of a variable, kept in the table by variable.</summary>
		string GetHashedQualifiedTypenameFromVariable(string stVariable, Hashtable htVariableTypes, IType type, Guid guidOwningObject, bool bUseTable);
	}

	public interface IRecipeUtilities3 : IRecipeUtilities2
	{
		/// <summary>An online value as recipe literal text, in the converter's display mode.</summary>
		string ConvertToRecipeLiteral(object value, TypeClass typeClass, IConverterToIEC converter, bool bThrowOnError);
	}

	public interface IRecipeDefinitionChecker
	{
		/// <summary>Adds a warning to the message storage for each variable whose type cannot be resolved.</summary>
		void CheckForInvalidTypesToMessageStorage(IRecipeDefinitionObject recipeDefinition);
	}

	/// <summary>Builds the structured tree of a definition (implemented by the recipe editor).</summary>
	public interface IStructuredTreeBuilder
	{
		void Initialize(IRecipeDefinitionObject recipeDefinition);
		IEnumerable<IRecipeVariableTreeTableNode> RootNodes { get; }
	}

	/// <summary>A node of the structured tree (implemented by the recipe editor).</summary>
	public interface IRecipeVariableTreeTableNode
	{
		int RecipeCount { get; }
		string[] RecipeValues { get; }
		object GetRecipeValue(int iIndex);
		IRecipeVariableTreeTableNode GetRecipeVariableChild(int nIndex);
		IRecipeVariableTreeTableNode RecipeVariableParent { get; }
	}

	/// <summary>The recipe definition editor (implemented by the recipe editor), through which loads and reads change recipes.</summary>
	public interface IRecipeDefinitionEditor
	{
		/// <summary>The object the editor shows, the one it modifies if it has one.</summary>
		IMetaObject GetObjectToRead();
		void AssignRecipeValues(int iRecipeId, Dictionary<int, string> dictVarId2Value);
	}

	public interface IRecipeDefinitionEditor2 : IRecipeDefinitionEditor
	{
		/// <summary>Takes each loaded value, and name, comment, min and max as far as the settings' column list holds them.</summary>
		void AssignRecipeValues(int iRecipeId, Dictionary<int, IRecipeLoadedEntry> dictVarId2Value, IRecipeManagerStorageSettings storageSettings);
	}

	/// <summary>Thrown when a recipe operation was cancelled; the commands end quietly on it.</summary>
	public class RecipeOperationCanceledException : Exception
	{
		public RecipeOperationCanceledException()
		{
		}

		public RecipeOperationCanceledException(string stMessage)
			: base(stMessage)
		{
		}
	}
}
