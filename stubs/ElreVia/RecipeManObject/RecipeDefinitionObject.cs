// Stand-in of the ElreVia IDE: the recipe definition object of the recipe object plug-in.
using System;
using System.Collections;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Projects;

namespace PELTELOR.ElreVia.RecipeManObject
{
	/// <summary>
	/// A recipe definition: its variables and its recipes. The lists know the definition (not serialized,
	/// linked again after each clone), so that a change of the variables changes the values of every recipe.
	/// </summary>
	[TypeGuid("{33A52D66-F2F1-433F-962B-DB7EADF6CD89}")]
	public class RecipeDefinitionObject : GenericObject2, IRecipeDefinitionObject3
	{
		[DefaultSerialization("Variables")]
		RecipeVariableList _variables = new RecipeVariableList();

		[DefaultSerialization("Recipes")]
		RecipeList _recipes = new RecipeList();

		public RecipeDefinitionObject()
		{
			Link();
		}

		public RecipeDefinitionObject(RecipeDefinitionXml xml)
			: this()
		{
			foreach (RecipeVariableXml variableXml in xml.Variables)
			{
				RecipeVariable variable = new RecipeVariable();
				variable.VariableNameInternal = variableXml.Variable;
				variable.TypeText = variableXml.Type;
				variable.Name = variableXml.Name;
				variable.Comment = variableXml.Comment;
				if (!string.IsNullOrEmpty(variableXml.Min) || !string.IsNullOrEmpty(variableXml.Max))
				{
					IRecipeVariableBoundaries boundaries = variable.CreateBoundaries();
					boundaries.LowerBound = variableXml.Min;
					boundaries.UpperBound = variableXml.Max;
					variable.Boundaries = boundaries;
				}
				_variables.Add(variable);
			}
			foreach (RecipeXml recipeXml in xml.Recipes)
			{
				Recipe recipe = (Recipe)CreateRecipe(recipeXml.Name);
				for (int i = 0; i < recipeXml.Values.Count && i < recipe.Values.Count; i++)
					recipe.Values[i].Value = recipeXml.Values[i];
				_recipes.Add(recipe);
			}
		}

		public override object Clone()
		{
			RecipeDefinitionObject copy = (RecipeDefinitionObject)base.Clone();
			copy.Link();
			return copy;
		}

		void Link()
		{
			_recipes.Owner = this;
			_variables.Owner = this;
		}

		internal RecipeVariableList VariableList
		{
			get { return _variables; }
		}

		internal RecipeList RecipeList
		{
			get { return _recipes; }
		}

		public IRecipeVariableList Variables
		{
			get { return _variables; }
		}

		public IRecipeList Recipes
		{
			get { return _recipes; }
		}

		public IRecipe CreateRecipe(string stName)
		{
			Recipe recipe = new Recipe(stName);
			for (int i = 0; i < _variables.Count; i++)
				recipe.Values.Add(new RecipeValue());
			return recipe;
		}

		public IRecipeVariable CreateVariable()
		{
			return new RecipeVariable { Owner = this };
		}

		/// <summary>The recipe with this name, or null.</summary>
		internal Recipe FindRecipe(string stName)
		{
			foreach (Recipe recipe in _recipes)
			{
				if (recipe.Name == stName)
					return recipe;
			}
			return null;
		}

		/// <summary>The text at a source position, empty when there is none; nLength is set to its length.</summary>
		public override string GetContentString(ref long nPosition, ref int nLength, bool bReserved)
		{
			string stText = SourcePositions.GetText(this, nPosition) ?? string.Empty;
			nLength = stText.Length;
			return stText;
		}

		public ISourcePositionHelper SourcePositionHelper
		{
			get { return new SourcePositions(this); }
		}

		public IRecipeDefinitionFileAccess CreateFileAccess()
		{
			return new RecipeFileAccess(this);
		}

		public IRecipeDefinitionOnlineAccess CreateOnlineAccess()
		{
			return new RecipeOnlineAccess(this);
		}

		public void CreateUniqueIDsForRecipeVariables()
		{
			_variables.RenumberIds();
		}
	}

	/// <summary>The variables of a definition; inserting or removing one inserts or removes its value in every recipe.</summary>
	[TypeGuid("{38CD9B51-9612-4364-9B93-A60D69F60DE5}")]
	public class RecipeVariableList : GenericObject2, IRecipeVariableList5
	{
		[DefaultSerialization("Variables")]
		List<RecipeVariable> _items = new List<RecipeVariable>();

		[DefaultSerialization("NextId")]
		int _nNextId = 1;

		Dictionary<int, int> _indexById;
		RecipeDefinitionObject _owner;

		internal RecipeDefinitionObject Owner
		{
			get { return _owner; }
			set
			{
				_owner = value;
				foreach (RecipeVariable variable in _items)
					variable.Owner = value;
			}
		}

		public int Count
		{
			get { return _items.Count; }
		}

		public IRecipeVariable this[int nIndex]
		{
			get { return _items[nIndex]; }
		}

		public IEnumerator GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		public int IndexOf(IRecipeVariable variable)
		{
			return _items.IndexOf(variable as RecipeVariable);
		}

		public void Add(IRecipeVariable variable)
		{
			Insert((RecipeVariable)variable, _items.Count);
		}

		public void Remove(IRecipeVariable variable)
		{
			int nIndex = IndexOf(variable);
			if (nIndex >= 0)
				RemoveAt(nIndex);
		}

		public IRecipeVariable3 GetVariableById(int nId)
		{
			int nIndex = GetIndexById(nId);
			return nIndex >= 0 ? _items[nIndex] : null;
		}

		public IRecipeVariable3 InsertVariableAt(IRecipeVariable3 variable, int nIndex)
		{
			return Insert((RecipeVariable)variable.Clone(), nIndex);
		}

		public void Remove(int nId)
		{
			int nIndex = GetIndexById(nId);
			if (nIndex >= 0)
				RemoveAt(nIndex);
		}

		public void SetVariableId(IRecipeVariable3 variable, int nId)
		{
			((RecipeVariable)variable).Id = nId;
			_nNextId = Math.Max(_nNextId, nId + 1);
			_indexById = null;
		}

		public bool ContainsVariableName(string stVariableName)
		{
			return _items.Exists(v => string.Equals(v.VariableName, stVariableName, StringComparison.OrdinalIgnoreCase));
		}

		public int GetIndexById(int nId)
		{
			UpdateCaches(false);
			int nIndex;
			return _indexById.TryGetValue(nId, out nIndex) ? nIndex : -1;
		}

		public IRecipeVariable3 InsertVariablesAndUpdateId(IRecipeVariable3 variable, int nIndex, int nId)
		{
			RecipeVariable copy = (RecipeVariable)variable.Clone();
			copy.Id = nId;
			return Insert(copy, nIndex);
		}

		public void RemoveVarsByIndex(IEnumerable<int> indexes, bool bUpdateCaches)
		{
			foreach (int nIndex in indexes)
				RemoveAt(nIndex);
			if (bUpdateCaches)
				UpdateCaches(true);
		}

		public void UpdateCaches(bool bForce)
		{
			if (_indexById != null && !bForce)
				return;
			_indexById = new Dictionary<int, int>();
			for (int i = 0; i < _items.Count; i++)
				_indexById[_items[i].Id] = i;
		}

		/// <summary>Gives the variables the ids 1, 2, 3, ... in list order.</summary>
		internal void RenumberIds()
		{
			for (int i = 0; i < _items.Count; i++)
				_items[i].Id = i + 1;
			_nNextId = _items.Count + 1;
			_indexById = null;
		}

		/// <summary>
		/// Inserts the variable itself; an id that is not positive or is taken is replaced by a new one (the
		/// editor's empty row has the id 0).
		/// </summary>
		RecipeVariable Insert(RecipeVariable variable, int nIndex)
		{
			if (variable.Id <= 0 || GetIndexById(variable.Id) >= 0)
				variable.Id = _nNextId;
			_nNextId = Math.Max(_nNextId, variable.Id + 1);
			if (nIndex < 0 || nIndex > _items.Count)
				nIndex = _items.Count;
			_items.Insert(nIndex, variable);
			variable.Owner = _owner;
			if (_owner != null)
			{
				foreach (Recipe recipe in _owner.RecipeList)
					recipe.Values.Insert(Math.Min(nIndex, recipe.Values.Count), new RecipeValue());
			}
			_indexById = null;
			return variable;
		}

		void RemoveAt(int nIndex)
		{
			_items.RemoveAt(nIndex);
			if (_owner != null)
			{
				foreach (Recipe recipe in _owner.RecipeList)
				{
					if (nIndex < recipe.Values.Count)
						recipe.Values.RemoveAt(nIndex);
				}
			}
			_indexById = null;
		}
	}

	/// <summary>
	/// A variable of a definition. Its type text is taken from the language model when its expression is
	/// set, and kept: a later change of the declaration shows as a difference between the two.
	/// </summary>
	[TypeGuid("{61B5C4E7-D191-4AA2-9D01-CBD873A7AB72}")]
	public class RecipeVariable : GenericObject2, IRecipeVariable5
	{
		const string NO_USERDEF_TYPE = "Invalid Type";

		[DefaultSerialization("Id")]
		int _nId = -1;

		[DefaultSerialization("Variable")]
		string _stVariable = string.Empty;

		[DefaultSerialization("Type")]
		string _stType = string.Empty;

		[DefaultSerialization("UserDefType")]
		string _stUserDefType = string.Empty;

		[DefaultSerialization("Name")]
		string _stName = string.Empty;

		[DefaultSerialization("Comment")]
		string _stComment = string.Empty;

		[DefaultSerialization("Boundaries")]
		RecipeVariableBoundaries _boundaries;

		/// <summary>The definition the variable belongs to or was created by; not serialized.</summary>
		internal RecipeDefinitionObject Owner { get; set; }

		public int Id
		{
			get { return _nId; }
			internal set { _nId = value; }
		}

		/// <summary>Setting another expression takes its type from the language model and drops the user-defined type.</summary>
		public string VariableName
		{
			get { return _stVariable; }
			set
			{
				value = value ?? string.Empty;
				if (value == _stVariable)
					return;
				_stVariable = value;
				_stUserDefType = string.Empty;
				IType type = RecipeTypes.ResolveType(Owner, value);
				_stType = type != null ? type.ToString() : string.Empty;
			}
		}

		public string VariableNameInternal
		{
			set { _stVariable = value ?? string.Empty; }
		}

		public string Name
		{
			get { return _stName; }
			set { _stName = value ?? string.Empty; }
		}

		public string Comment
		{
			get { return _stComment; }
			set { _stComment = value ?? string.Empty; }
		}

		public string TypeAsString
		{
			get { return _stType; }
		}

		/// <summary>The type text as it was given, e.g. from the project file.</summary>
		internal string TypeText
		{
			set { _stType = value ?? string.Empty; }
		}

		public TypeClass Type
		{
			get { return RecipeTypes.TypeClassOf(_stType); }
		}

		public string UserDefTypeAsString
		{
			get { return string.IsNullOrEmpty(_stUserDefType) ? NO_USERDEF_TYPE : _stUserDefType; }
			set { _stUserDefType = value == NO_USERDEF_TYPE ? string.Empty : value ?? string.Empty; }
		}

		public IRecipeVariableBoundaries Boundaries
		{
			get { return _boundaries; }
			set
			{
				_boundaries = value as RecipeVariableBoundaries;
				if (_boundaries == null && value != null)
					_boundaries = new RecipeVariableBoundaries { LowerBound = value.LowerBound, UpperBound = value.UpperBound };
			}
		}

		public IRecipeVariableBoundaries CreateBoundaries()
		{
			return new RecipeVariableBoundaries();
		}
	}

	/// <summary>The min and max of a variable, as literal text; empty means no limit.</summary>
	[TypeGuid("{377B5CC8-9317-4632-9EBB-7F024AD3D58C}")]
	public class RecipeVariableBoundaries : GenericObject2, IRecipeVariableBoundaries
	{
		[DefaultSerialization("LowerBound")]
		string _stLower = string.Empty;

		[DefaultSerialization("UpperBound")]
		string _stUpper = string.Empty;

		public string LowerBound
		{
			get { return _stLower; }
			set { _stLower = value ?? string.Empty; }
		}

		public string UpperBound
		{
			get { return _stUpper; }
			set { _stUpper = value ?? string.Empty; }
		}
	}

	/// <summary>The recipes of a definition; each holds as many values as the definition has variables.</summary>
	[TypeGuid("{43A88E8C-94C3-4D0E-96E3-DA9B8022875F}")]
	public class RecipeList : GenericObject2, IRecipeList2
	{
		[DefaultSerialization("Recipes")]
		List<Recipe> _items = new List<Recipe>();

		[DefaultSerialization("NextId")]
		int _nNextId = 1;

		RecipeDefinitionObject _owner;

		internal RecipeDefinitionObject Owner
		{
			get { return _owner; }
			set
			{
				_owner = value;
				foreach (Recipe recipe in _items)
					recipe.Owner = value;
			}
		}

		public int Count
		{
			get { return _items.Count; }
		}

		public IRecipe this[int nIndex]
		{
			get { return _items[nIndex]; }
		}

		public IEnumerator GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		public void Add(IRecipe recipe)
		{
			Insert((Recipe)recipe, _items.Count);
		}

		public void Remove(IRecipe recipe)
		{
			_items.Remove(recipe as Recipe);
		}

		public IRecipe2 GetRecipeById(int nId)
		{
			return _items.Find(r => r.Id == nId);
		}

		public IRecipe2 InsertRecipeAt(IRecipe recipe, int nIndex)
		{
			return Insert((Recipe)((Recipe)recipe).Clone(), nIndex);
		}

		public void Remove(int nId)
		{
			_items.RemoveAll(r => r.Id == nId);
		}

		public void SetRecipeId(IRecipe recipe, int nId)
		{
			((Recipe)recipe).Id = nId;
			_nNextId = Math.Max(_nNextId, nId + 1);
		}

		/// <summary>Inserts the recipe itself, with as many values as there are variables; an id that is not positive or is taken is replaced.</summary>
		Recipe Insert(Recipe recipe, int nIndex)
		{
			if (recipe.Id <= 0 || GetRecipeById(recipe.Id) != null)
				recipe.Id = _nNextId;
			_nNextId = Math.Max(_nNextId, recipe.Id + 1);
			if (Owner != null)
			{
				int nVariables = Owner.VariableList.Count;
				while (recipe.Values.Count < nVariables)
					recipe.Values.Add(new RecipeValue());
				if (recipe.Values.Count > nVariables)
					recipe.Values.RemoveRange(nVariables, recipe.Values.Count - nVariables);
			}
			if (nIndex < 0 || nIndex > _items.Count)
				nIndex = _items.Count;
			_items.Insert(nIndex, recipe);
			recipe.Owner = Owner;
			return recipe;
		}
	}

	[TypeGuid("{F80ED5B0-645F-4161-AEDC-A5FBD224052A}")]
	public class Recipe : GenericObject2, IRecipe2
	{
		[DefaultSerialization("Id")]
		int _nId = -1;

		[DefaultSerialization("Name")]
		string _stName = string.Empty;

		[DefaultSerialization("Values")]
		List<RecipeValue> _values = new List<RecipeValue>();

		public Recipe()
		{
		}

		public Recipe(string stName)
		{
			_stName = stName ?? string.Empty;
		}

		public int Id
		{
			get { return _nId; }
			internal set { _nId = value; }
		}

		public string Name
		{
			get { return _stName; }
		}

		/// <summary>The definition the recipe belongs to; not serialized.</summary>
		internal RecipeDefinitionObject Owner { get; set; }

		public IRecipeValue[] RecipeValues
		{
			get
			{
				for (int i = 0; Owner != null && i < _values.Count && i < Owner.VariableList.Count; i++)
					_values[i].Type = ((RecipeVariable)Owner.VariableList[i]).Type;
				return _values.ToArray();
			}
		}

		internal List<RecipeValue> Values
		{
			get { return _values; }
		}
	}

	[TypeGuid("{599E92C9-A14F-4172-8D00-B9D321B6A71C}")]
	public class RecipeValue : GenericObject2, IRecipeValue
	{
		[DefaultSerialization("Value")]
		string _stValue = string.Empty;

		public string Value
		{
			get { return _stValue; }
			set { _stValue = value ?? string.Empty; }
		}

		/// <summary>Set from the variable whenever the recipe hands out its values; not serialized.</summary>
		public TypeClass Type { get; internal set; }
	}
}
