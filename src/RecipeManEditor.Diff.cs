/*
 * Builds comparison trees for recipe manager objects and recipe definition objects, so a generic
 * diff view can pair left and right nodes, show their text and write accepted values back. Each
 * provider's GetTree reads the object from one project and hangs category, setting and value nodes
 * under a SentinelDiffNode root. Nodes are matched with EqualsFlat and shown through GetString,
 * which prefers a value held in the modifications table for that node over the node's own value.
 * AssignValue then writes a chosen value into a modifiable object. Settings do this through
 * delegates built with the tree, and variable nodes find their variable again by Id.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Drawing;

using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Utilities;

using PELTELOR.ElreVia.RecipeManObject;
using PELTELOR.ElreVia.ProjectCompare;

namespace PELTELOR.ElreVia.RecipeManEditor
{
	#region internal class RecipeManagerDiffContentProvider : RecipeBaseDiffContentProvider
	/// <summary>
	/// Provides the recipe manager side of the comparison, a tree with one settings category whose
	/// leaves are the storage settings.
	/// </summary>
	internal class RecipeManagerDiffContentProvider : RecipeBaseDiffContentProvider
	{
		internal RecipeManagerDiffContentProvider(int nLeftProjectHandle, Guid leftObjectGuid, int nRightProjectHandle, Guid rightObjectGuid)
			:base(nLeftProjectHandle, leftObjectGuid, nRightProjectHandle, rightObjectGuid)
		{
		}

		/// <summary>
		/// Reads the object for one side of the comparison. The cast throws if the object is not an
		/// IRecipeManObject, and the null check runs only in debug builds.
		/// </summary>
		protected override IDiffGenericNode GetTree(int projectHandle, Guid objectGuid)
		{
			IRecipeManObject rmo = (IRecipeManObject) APEnvironment.ObjectMgr.GetObjectToRead(projectHandle, objectGuid).Object;
			Debug.Assert(rmo != null, "rmo != null");

			// The root never matches anything and cannot be displayed, so it only serves as the
			// parent of the settings category.
			SentinelDiffNode root = new SentinelDiffNode(this);
			root.AddChild(SettingsNode(rmo));
			return root;
		}

		/// <summary>
		/// Splits a stored list such as "0|3|4" and yields the localized column name for each
		/// number. A number outside 0 to 6 yields an empty string, an empty stored list yields
		/// nothing, and a part that is not an integer makes int.Parse throw.
		/// </summary>
		private static IEnumerable<string> SeparateColumnsTexts(string stColumns)
		{
			// RemoveEmptyEntries drops empty parts, so "0||3" gives two columns.
			string[] Columns = stColumns.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

			foreach (string value in Columns)
			{
				int Column = int.Parse(value);
				string text = String.Empty;
				switch (Column)
				{
					case 0:
						text = Strings.Variable;
						break;

					case 1:
						text = Strings.CurVal;
						break;

					case 2:
						text = Strings.Type;
						break;

					case 3:
						text = Strings.Name;
						break;

					case 4:
						text = Strings.Comment;
						break;

					case 5:
						text = Strings.MinVal;
						break;

					case 6:
						text = Strings.MaxVal;
						break;
				}
				// An unknown number still yields a text, so positions are kept: ColumnsText("0|9")
				// gives the Variable text followed by ", " and an empty entry.
				yield return text;
			}
		}

		/// <summary>
		/// Reverse of SeparateColumnsTexts. Splits on commas only and yields "0" to "6" for each
		/// recognised localized column text, or an empty string for a part that matches none of
		/// them.
		/// </summary>
		private static IEnumerable<string> SeparateColumnsNumbers(string stColumns)
		{
			string[] Columns = stColumns.Split(',');

			foreach (string text in Columns)
			{
				// Trimming is needed because ColumnsText joins with ", ", which leaves a leading
				// space on every part after the first.
				string textToCompare = text.Trim();
				string columnAsNumber = String.Empty;
				// The comparisons are exact and case-sensitive against the same localized strings
				// SeparateColumnsTexts yields, so each text maps back to its own number.
				if (textToCompare == Strings.Variable)
				{
					columnAsNumber = "0";
				}
				else if (textToCompare == Strings.CurVal)
				{
					columnAsNumber = "1";
				}
				else if (textToCompare == Strings.Type)
				{
					columnAsNumber = "2";
				}
				else if (textToCompare == Strings.Name)
				{
					columnAsNumber = "3";
				}
				else if (textToCompare == Strings.Comment)
				{
					columnAsNumber = "4";
				}
				else if (textToCompare == Strings.MinVal)
				{
					columnAsNumber = "5";
				}
				else if (textToCompare == Strings.MaxVal)
				{
					columnAsNumber = "6";
				}
				yield return columnAsNumber;
			}

		}

		/// <summary>
		/// Gives the displayed form of the stored column list: "0|3" becomes the Variable and Name
		/// texts joined with ", ".
		/// </summary>
		private static string ColumnsText(string stColumns)
		{
			return string.Join(", ", SeparateColumnsTexts(stColumns));
		}

		/// <summary>
		/// Gives the stored form of a displayed column list, used when an accepted value is written
		/// back: the Variable and Name texts joined with ", " become "0|3".
		/// </summary>
		private static string ColumnsNumber(string stColumns)
		{
			return string.Join("|", SeparateColumnsNumbers(stColumns));
		}

		/// <summary>
		/// Turns a tab, semicolon, comma or single space into its localized name for display. Any
		/// other separator, such as "|", is shown unchanged.
		/// </summary>
		private static string SeparatorText(string stSeparatorValue)
		{
			string stSeparatorText;

			if (stSeparatorValue == "\t")
			{
				stSeparatorText = Strings.DiffTab;
			}
			else if (stSeparatorValue == ";")
			{
				stSeparatorText = Strings.DiffSemicolon;
			}
			else if (stSeparatorValue == ",")
			{
				stSeparatorText = Strings.DiffComma;
			}
			else if (stSeparatorValue == " ")
			{
				stSeparatorText = Strings.DiffSpace;
			}
			else
			{
				stSeparatorText = stSeparatorValue;
			}
			return stSeparatorText;
		}

		/// <summary>
		/// Inverse of SeparatorText, used by the token separator delegate, so an accepted localized
		/// name is stored as the character it stands for. Any other text is stored unchanged.
		/// </summary>
		private static string SeparatorValue(string stSeparatorText)
		{
			string stSeparator;

			if (stSeparatorText == Strings.DiffTab)
			{
				stSeparator = "\t";
			}
			else if (stSeparatorText == Strings.DiffSemicolon)
			{
				stSeparator = ";";
			}
			else if (stSeparatorText == Strings.DiffComma)
			{
				stSeparator = ",";
			}
			else if (stSeparatorText == Strings.DiffSpace)
			{
				stSeparator = " ";
			}
			else
			{
				stSeparator = stSeparatorText;
			}

			return stSeparator;
		}


		/// <summary>
		/// Always returns the category. It has children only when the object implements
		/// IRecipeManObject2. Each leaf captures the current value now, while its delegate casts
		/// whatever object it is given at assignment time. That cast throws if the target lacks the
		/// interface.
		/// </summary>
		private RecipeManagerDiffNodeBase SettingsNode(IRecipeManObject rmo)
		{
			CategoryDiffNode categoryNode = new CategoryDiffNode(this, Strings.DiffSettings, Icons.RecipeManSmall);
			IRecipeManObject2 rmo2 = rmo as IRecipeManObject2;
			if (rmo2 != null)
			{
				// The getters below are all read from this one settings object when the tree is
				// built.
				IRecipeManagerStorageSettings settings = rmo2.StorageSettings;

				// The delegate receives the object being modified, not rmo, so it casts again
				// instead of capturing settings. The boxed value must be a
				// RecipeManagerStorageType or the unboxing cast throws.
				categoryNode.AddChild(new SettingDiffNode(this, _modifications, Strings.DiffStorageType, settings.StorageType, delegate(IRecipeManObject rmoModify, object value) { ((IRecipeManObject2)rmoModify).StorageSettings.StorageType = (RecipeManagerStorageType)value; }));
				categoryNode.AddChild(new SettingDiffNode(this, _modifications, Strings.DiffFilePath, settings.FilePath, delegate(IRecipeManObject rmoModify, object value) { ((IRecipeManObject2)rmoModify).StorageSettings.FilePath = (string)value; }));
				categoryNode.AddChild(new SettingDiffNode(this, _modifications, Strings.DiffFileExtension, settings.FileExtension, delegate(IRecipeManObject rmoModify, object value) { ((IRecipeManObject2)rmoModify).StorageSettings.FileExtension = (string)value; }));
				// Both sides are compared by their localized texts, and the delegate converts the
				// text back to the separator character before storing it.
				categoryNode.AddChild(new SettingDiffNode(this, _modifications, Strings.DiffTokenSeparator, SeparatorText(settings.TokenSeparator), delegate(IRecipeManObject rmoModify, object value) { ((IRecipeManObject2)rmoModify).StorageSettings.TokenSeparator = SeparatorValue((string)value); }));
				// Column lists are compared by their displayed text, so two stored lists that
				// differ only in how empty parts are written, such as "0||3" and "0|3", produce
				// equal nodes.
				categoryNode.AddChild(new SettingDiffNode(this, _modifications, Strings.DiffColumnList, ColumnsText(settings.ColumnList), delegate(IRecipeManObject rmoModify, object value) { ((IRecipeManObject2)rmoModify).StorageSettings.ColumnList = ColumnsNumber((string)value); }));

				// Optional interfaces add extra leaves in a fixed order. An object that lacks one
				// gets fewer children in its category than the other side.
				if (rmo2 is IRecipeManObject3)
				{
					IRecipeManObject3 rmo3 = rmo2 as IRecipeManObject3;
					categoryNode.AddChild(new SettingDiffNode(this, _modifications, Strings.DiffRecipesInPlc, rmo3.RecipesInPlc, delegate(IRecipeManObject rmoModify, object value) { ((IRecipeManObject3)rmoModify).RecipesInPlc = (bool)value; }));
				}

				// These checks are independent, not nested, so settings that implement
				// IRecipeManagerStorageSettings3 without IRecipeManagerStorageSettings2 still get
				// a LoadType leaf.
				if (settings is IRecipeManagerStorageSettings2)
				{
					IRecipeManagerStorageSettings2 settings2 = settings as IRecipeManagerStorageSettings2;
					categoryNode.AddChild(new SettingDiffNode(this, _modifications, Strings.DiffAutoSaveRecipes, settings2.AutoSaveRecipes, delegate(IRecipeManObject rmoModify, object value) { ((IRecipeManagerStorageSettings2)((IRecipeManObject2)rmoModify).StorageSettings).AutoSaveRecipes = (bool)value; }));
				}
				if (settings is IRecipeManagerStorageSettings3)
				{
					IRecipeManagerStorageSettings3 settings3 = settings as IRecipeManagerStorageSettings3;
					categoryNode.AddChild(new SettingDiffNode(this, _modifications, Strings.DiffLoadRecipeType, settings3.LoadType, delegate(IRecipeManObject rmoModify, object value) { ((IRecipeManagerStorageSettings3)((IRecipeManObject2)rmoModify).StorageSettings).LoadType = (RecipeManagerLoadType)value; }));
				}
				if (settings is IRecipeManagerStorageSettings4)
				{
					IRecipeManagerStorageSettings4 settings4 = settings as IRecipeManagerStorageSettings4;
					categoryNode.AddChild(new SettingDiffNode(this, _modifications, Strings.DiffWriteRecipeType, settings4.WriteType, delegate(IRecipeManObject rmoModify, object value) { ((IRecipeManagerStorageSettings4)((IRecipeManObject2)rmoModify).StorageSettings).WriteType = (RecipeManagerWriteType)value; }));
				}
				if (settings is IRecipeManagerStorageSettings5)
				{
					IRecipeManagerStorageSettings5 settings5 = settings as IRecipeManagerStorageSettings5;
					categoryNode.AddChild(new SettingDiffNode(this, _modifications, Strings.DiffCompareRecipes, settings5.CompareRecipes, delegate(IRecipeManObject rmoModify, object value) { ((IRecipeManagerStorageSettings5)((IRecipeManObject2)rmoModify).StorageSettings).CompareRecipes = (bool)value; }));
				}

			}

			return categoryNode;
		}
	}
	#endregion
	#region internal class RecipeDefinitionDiffContentProvider : RecipeBaseDiffContentProvider
	/// <summary>
	/// Provides the recipe definition side of the comparison: the definition's name as a category
	/// holding a variables node and a recipes node.
	/// </summary>
	internal class RecipeDefinitionDiffContentProvider : RecipeBaseDiffContentProvider
	{
		internal RecipeDefinitionDiffContentProvider(int nLeftProjectHandle, Guid leftObjectGuid, int nRightProjectHandle, Guid rightObjectGuid)
			:base(nLeftProjectHandle, leftObjectGuid, nRightProjectHandle, rightObjectGuid)
		{
		}

		/// <summary>
		/// Builds the tree as root, then a category named after the object, then the variables node
		/// followed by the recipes node.
		/// </summary>
		protected override IDiffGenericNode GetTree(int projectHandle, Guid objectGuid)
		{
			IRecipeDefinitionObject rdo = (IRecipeDefinitionObject)APEnvironment.ObjectMgr.GetObjectToRead(projectHandle, objectGuid).Object;
			Debug.Assert(rdo != null, "rdo != null");

			SentinelDiffNode root = new SentinelDiffNode(this);
			// The category's value starts as the object's name, and its label comes from
			// MetaObject.Name.
			SentinelCategoryDiffNode categoryNode = new SentinelCategoryDiffNode(this, rdo.MetaObject.Name, Icons.RecipeDefSmall);
			categoryNode.AddChild(RecipeVariableNodes(rdo));
			categoryNode.AddChild(RecipesNodes(rdo));
			root.AddChild(categoryNode);
			return root;
		}

		private RecipeManagerDiffNodeBase RecipeVariableNodes(IRecipeDefinitionObject rdo)
		{
			RecipeVariablesDiffNode node = new RecipeVariablesDiffNode(this);
			// The foreach casts each variable to IRecipeVariable3 and throws for any element that
			// does not implement it. Children follow the list order.
			foreach (IRecipeVariable3 v in rdo.Variables)
			{
				node.AddChild(new RecipeVariableDiffNode(this, _modifications, rdo, v));
			}

			return node;
		}

		private RecipeManagerDiffNodeBase RecipesNodes(IRecipeDefinitionObject rdo)
		{
			RecipesDiffNode node = new RecipesDiffNode(this);
			// Each recipe is cast to IRecipe2 and wrapped in a RecipeDiffNode in list order.
			foreach (IRecipe2 r in rdo.Recipes)
			{
				node.AddChild(new RecipeDiffNode(this, _modifications, r, false));
			}

			return node;
		}
	}
	#endregion

	#region internal abstract class RecipeManagerDiffNodeBase : IDiffGenericNode, IDiffGenericNodeWithProvider
	/// <summary>
	/// Base of every node here. It holds the provider and an ordered child list, and subclasses
	/// decide how they compare and display. The default icon is null.
	/// </summary>
	internal abstract class RecipeManagerDiffNodeBase : IDiffGenericNode, IDiffGenericNodeWithProvider
	{
		protected IDiffGenericContentProviderBase _provider;
		/// <summary>
		/// ChildNodes returns this same list object, so nodes added later through AddChild appear
		/// in it.
		/// </summary>
		protected LList<IDiffGenericNode> _children = new LList<IDiffGenericNode>();

		protected RecipeManagerDiffNodeBase(IDiffGenericContentProviderBase provider)
		{
			Debug.Assert(provider != null, "provider != null");
			_provider = provider;
		}

		public IList<IDiffGenericNode> ChildNodes { get { return _children; } }

		public virtual Icon Icon { get { return null; } }
		public abstract bool EqualsFlat(IDiffGenericNode other);
		public abstract string GetString();

		/// <summary>
		/// Appends at the end, so children keep the order the providers add them. The null check is
		/// debug-only.
		/// </summary>
		internal void AddChild(IDiffGenericNode node)
		{
			Debug.Assert(node != null, "node != null");
			_children.Add(node);
		}

		#region IDiffGenericNodeWithProvider Members

		public IDiffGenericContentProviderBase Provider
		{
			get { return _provider; }
		}

		#endregion
	}
	#endregion

	#region internal sealed class SentinelDiffNode : RecipeManagerDiffNodeBase
	/// <summary>
	/// Invisible root. EqualsFlat returns false even for another sentinel, and GetString throws.
	/// </summary>
	internal sealed class SentinelDiffNode : RecipeManagerDiffNodeBase
	{
		internal SentinelDiffNode(IDiffGenericContentProviderBase provider)
			:base(provider)
		{
		}

		public override bool EqualsFlat(IDiffGenericNode other)
		{
			return false;
		}

		public override string GetString()
		{
			throw new InvalidOperationException("SentinelDiffNode must not be used for displaying to the user");
		}
	}
	#endregion

	#region internal abstract class IconStringDiffNode : RecipeManagerDiffNodeBase
	/// <summary>
	/// Node shown as a fixed label with an icon.
	/// </summary>
	internal abstract class IconStringDiffNode : RecipeManagerDiffNodeBase
	{
		private readonly string _string;
		private readonly Icon _icon;

		internal IconStringDiffNode(IDiffGenericContentProviderBase provider, string @string, Icon icon)
			:base(provider)
		{
			// The null check is debug-only. The icon is not checked and may be null.
			Debug.Assert(@string != null, "@string != null");
			_string = @string;
			_icon = icon;
		}


		public override bool EqualsFlat(IDiffGenericNode other_)
		{
			// Requires the exact same runtime type, so a CategoryDiffNode and a
			// SentinelCategoryDiffNode with the same label never match.
			if (GetType() != other_.GetType()) return false;
			IconStringDiffNode other = other_ as IconStringDiffNode;
			// Labels are compared with ordinal string equality, case-sensitive.
			return other != null && other._string == _string;
		}

		public override string GetString()
		{
			return _string;
		}

		public override Icon Icon
		{
			get
			{
				return _icon;
			}
		}
	}
	#endregion

	#region internal class CategoryDiffNode : IconStringDiffNode
	internal class CategoryDiffNode : IconStringDiffNode
	{
		internal CategoryDiffNode(IDiffGenericContentProviderBase provider, string category, Icon icon)
			: base(provider, category, icon)
		{
		}
	}
	#endregion

	#region internal class SentinelCategoryDiffNode : CategoryDiffNode, IDiffGenericNodeOpposeDespiteChanges, IDiffGenericNodeWithSimpleValue
	/// <summary>
	/// Category node that also carries a value, which starts as its label.
	/// </summary>
	internal class SentinelCategoryDiffNode : CategoryDiffNode, IDiffGenericNodeOpposeDespiteChanges, IDiffGenericNodeWithSimpleValue
	{
		private object _value;

		internal SentinelCategoryDiffNode(IDiffGenericContentProviderBase provider, string category, Icon icon)
			: base(provider, category, icon)
		{
			_value = category;
		}

		#region IDiffGenericNodeWithSimpleValue Members
		/// <summary>
		/// Only replaces this node's own value, leaving modifiableObject untouched. GetString keeps
		/// returning the label given to the constructor.
		/// </summary>
		public void AssignValue(IObject modifiableObject, object value)
		{
			_value = value;
		}
		public object Value
		{
			get { return _value; }
		}
		#endregion
	}
	#endregion

	#region internal sealed class SettingDiffNode : IconStringDiffNode
	/// <summary>
	/// Setting label with the properties icon. The three constructors create it with no child, with
	/// a given child, or with a ValueDiffNode child built from a value and its delegate. Equality
	/// is by label, so left and right settings pair up by name while their value children are
	/// compared separately.
	/// </summary>
	internal sealed class SettingDiffNode : IconStringDiffNode
	{
		internal SettingDiffNode(IDiffGenericContentProviderBase provider, IDiffGenericModificationsTable modificationsTable, string setting)
			: base(provider, setting, Icons.PropertiesSmall)
		{
		}
		internal SettingDiffNode(IDiffGenericContentProviderBase provider, IDiffGenericModificationsTable modificationsTable, string setting, IDiffGenericNode node)
			: base(provider, setting, Icons.PropertiesSmall)
		{
			AddChild(node);
		}
		/// <summary>
		/// Only this constructor uses modificationsTable, passing it on to the value child.
		/// </summary>
		internal SettingDiffNode(IDiffGenericContentProviderBase provider, IDiffGenericModificationsTable modificationsTable, string setting, object value, AssignmentDelegate assignDelegate)
			: base(provider, setting , Icons.PropertiesSmall)
		{
			AddChild(new ValueDiffNode(provider, modificationsTable, value, assignDelegate));
		}
	}
	#endregion
	#region internal sealed class ValueDiffNode : RecipeManagerDiffNodeBase, IDiffGenericNodeWithSimpleValue
	/// <summary>
	/// Leaf holding a setting's captured value and the delegate that writes a value into a recipe
	/// manager object.
	/// </summary>
	internal sealed class ValueDiffNode : RecipeManagerDiffNodeBase, IDiffGenericNodeWithSimpleValue
	{
		private readonly object _value;
		private readonly IDiffGenericModificationsTable _modificationsTable;
		private readonly AssignmentDelegate _delegate;

		internal ValueDiffNode(IDiffGenericContentProviderBase provider, IDiffGenericModificationsTable modificationsTable, object value, AssignmentDelegate assignDelegate)
			: base(provider)
		{
			Debug.Assert(modificationsTable != null, "modificationsTable != null");
			Debug.Assert(assignDelegate != null, "assignDelegate != null");
			_modificationsTable = modificationsTable;
			_value = value;
			_delegate = assignDelegate;
		}

		public override bool EqualsFlat(IDiffGenericNode other_)
		{
			ValueDiffNode other = other_ as ValueDiffNode;
			if (other == null) return false;
			// object.Equals compares boxed values by content, so two equal bools or enum values
			// match. Two null values also match.
			return object.Equals(_value, other._value);
		}

		public override string GetString()
		{
			object acceptValue;
			// If the table holds an accepted value for this node, that value is shown instead of
			// the captured one.
			return _modificationsTable.TryGetAcceptValue(this, out acceptValue) ? GetString(acceptValue) : GetString(_value);
		}

		private string GetString(object effectiveValue)
		{
			// Null displays as an empty string. Any other value is shown through its ToString.
			if(effectiveValue == null) return "";
			return effectiveValue.ToString();
		}

		public void AssignValue(IObject modifiableObject, object value)
		{
			// The delegate needs an IRecipeManObject. The null check is debug-only, so a wrong
			// object type reaches the delegate as null.
			IRecipeManObject recipeManagement = modifiableObject as IRecipeManObject;
			Debug.Assert(recipeManagement != null, "recipeManagement != null");
			_delegate(recipeManagement, value);
		}
		public object Value
		{
			get { return _value; }
		}
	}
	#endregion
	#region internal abstract class RecipeVariableNotModifiableNode : RecipeManagerDiffNodeBase
	/// <summary>
	/// Base for variable fields that are shown and compared but cannot be assigned, because it does
	/// not implement IDiffGenericNodeWithSimpleValue.
	/// </summary>
	internal abstract class RecipeVariableNotModifiableNode : RecipeManagerDiffNodeBase
	{
		protected IRecipeVariable3 _recipeVariable;
		protected readonly IDiffGenericModificationsTable _modificationsTable;


		internal RecipeVariableNotModifiableNode(IDiffGenericContentProviderBase provider, IDiffGenericModificationsTable modificationsTable, IRecipeVariable3 recipeVariable)
			: base(provider)
		{
			_recipeVariable = recipeVariable;
			_modificationsTable = modificationsTable;
		}

}
	#endregion
	#region internal abstract class RecipeVariableModifiableNode : RecipeManagerDiffNodeBase, IDiffGenericNodeWithSimpleValue
	/// <summary>
	/// Base for variable fields that can be assigned. Subclasses supply Value, read live from the
	/// variable, and the protected AssignValue that writes one field.
	/// </summary>
	internal abstract class RecipeVariableModifiableNode : RecipeManagerDiffNodeBase, IDiffGenericNodeWithSimpleValue
	{
		protected readonly IDiffGenericModificationsTable _modificationsTable;
		protected IRecipeVariable3 _recipeVariable;

		abstract protected void AssignValue(IRecipeVariable3 recipeVariable, object value);
		abstract public object Value { get; }

		internal RecipeVariableModifiableNode(IDiffGenericContentProviderBase provider, IDiffGenericModificationsTable modificationsTable, IRecipeVariable3 recipeVariable)
			: base(provider)
		{
			_modificationsTable = modificationsTable;
			_recipeVariable = recipeVariable;
		}

		#region IDiffGenericNodeWithSimpleValue Members
		/// <summary>
		/// Applies the value to the variable with the same Id in the target definition, not to the
		/// variable this node was built from.
		/// </summary>
		public void AssignValue(IObject modifiableObject, object value)
		{
			IRecipeDefinitionObject recipeDefinition = modifiableObject as IRecipeDefinitionObject;
			Debug.Assert(recipeDefinition != null, "recipeDefinition != null");
			// Variables must implement IRecipeVariableList2 for the lookup by Id. Like the checks
			// after it, this check is debug-only.
			IRecipeVariableList2 recipeVariableList = recipeDefinition.Variables as IRecipeVariableList2;
			Debug.Assert(recipeVariableList != null, "recipeVariableList != null");
			IRecipeVariable3 recipeVariable = recipeVariableList.GetVariableById(_recipeVariable.Id);
			Debug.Assert(recipeVariable != null, "recipeVariable != null");
			AssignValue(recipeVariable, value);
		}
		#endregion


		public override string GetString()
		{
			object acceptValue;
			// The accepted value from the table, if any, is shown in place of the current Value.
			return _modificationsTable.TryGetAcceptValue(this, out acceptValue) ? GetString(acceptValue) : GetString(Value);
		}

		private string GetString(object effectiveValue)
		{
			if(effectiveValue == null) return "";
			return effectiveValue.ToString();
		}
	}
	#endregion

	#region internal sealed class RecipeVariableTypeNode : RecipeVariableNotModifiableNode
	/// <summary>
	/// Read-only variable type field, compared and shown by TypeAsString.
	/// </summary>
	internal sealed class RecipeVariableTypeNode : RecipeVariableNotModifiableNode
	{
		internal RecipeVariableTypeNode(IDiffGenericContentProviderBase provider, IDiffGenericModificationsTable modificationsTable, IRecipeVariable3 recipeVariable)
			: base(provider, modificationsTable, recipeVariable)
		{
		}


		public override bool EqualsFlat(IDiffGenericNode other_)
		{
			RecipeVariableTypeNode other = other_ as RecipeVariableTypeNode;
			if (other == null) return false;
			// Compared as strings with ordinal equality, case-sensitive.
			return _recipeVariable.TypeAsString == other._recipeVariable.TypeAsString;
		}

		public override string GetString()
		{
			return _recipeVariable.TypeAsString;
		}
	}
	#endregion

	#region internal sealed class RecipeVariableNameNode : RecipeVariableModifiableNode
	/// <summary>
	/// Variable name field. Its value is written back as a string.
	/// </summary>
	internal sealed class RecipeVariableNameNode : RecipeVariableModifiableNode
	{
		internal RecipeVariableNameNode(IDiffGenericContentProviderBase provider, IDiffGenericModificationsTable modificationsTable, IRecipeVariable3 recipeVariable)
			: base(provider, modificationsTable, recipeVariable)
		{
		}


		public override bool EqualsFlat(IDiffGenericNode other_)
		{
			RecipeVariableNameNode other = other_ as RecipeVariableNameNode;
			if (other == null) return false;
			// Ordinal, case-sensitive comparison of the two variables' current names.
			return _recipeVariable.Name == other._recipeVariable.Name;
		}

		protected override void AssignValue(IRecipeVariable3 recipeVariable, object value)
		{
			Debug.Assert(recipeVariable != null, "recipeVariable != null");
			// The cast throws if the accepted value is not a string.
			recipeVariable.Name = (string) value;
		}

		override public object Value
		{
			get { return _recipeVariable.Name; }
		}
	}
	#endregion
	#region internal sealed class RecipeVariableCommentNode : RecipeVariableModifiableNode
	/// <summary>
	/// Variable comment field, compared and assigned like the name.
	/// </summary>
	internal sealed class RecipeVariableCommentNode : RecipeVariableModifiableNode
	{
		internal RecipeVariableCommentNode(IDiffGenericContentProviderBase provider, IDiffGenericModificationsTable modificationsTable, IRecipeVariable3 recipeVariable)
			: base(provider, modificationsTable, recipeVariable)
		{
		}

		public override bool EqualsFlat(IDiffGenericNode other_)
		{
			RecipeVariableCommentNode other = other_ as RecipeVariableCommentNode;
			if (other == null) return false;
			return _recipeVariable.Comment == other._recipeVariable.Comment;
		}

		protected override void AssignValue(IRecipeVariable3 recipeVariable, object value)
		{
			Debug.Assert(recipeVariable != null, "recipeVariable != null");
			recipeVariable.Comment = (string) value;
		}

		override public object Value
		{
			get { return _recipeVariable.Comment; }
		}
	}
	#endregion

	#region internal sealed class RecipeVariableMinNode : RecipeVariableModifiableNode
	/// <summary>
	/// Field for the variable's lower bound, stored as text in its boundaries object.
	/// </summary>
	internal sealed class RecipeVariableMinNode : RecipeVariableModifiableNode
	{
		internal RecipeVariableMinNode(IDiffGenericContentProviderBase provider, IDiffGenericModificationsTable modificationsTable, IRecipeVariable3 recipeVariable)
			: base(provider, modificationsTable, recipeVariable)
		{
		}


		public override bool EqualsFlat(IDiffGenericNode other_)
		{
			RecipeVariableMinNode other = other_ as RecipeVariableMinNode;
			// object.Equals treats two null bounds as equal.
			if (other == null) return false;
			return object.Equals(Value, other.Value);
		}

		protected override void AssignValue(IRecipeVariable3 recipeVariable, object value)
		{
			Debug.Assert(recipeVariable != null, "recipeVariable != null");
			// A variable without boundaries gets new ones, created by the variable, before the
			// lower bound is set.
			IRecipeVariableBoundaries bounds = recipeVariable.Boundaries;
			if (bounds == null)
			{
				bounds = recipeVariable.CreateBoundaries();
			}
			bounds.LowerBound = (string) value;
			// The property is set again so a variable that had no boundaries now holds the new
			// ones. For boundaries that already existed, the same object is set back.
			recipeVariable.Boundaries = bounds;
		}

		override public object Value
		{
			get
			{
				// A variable without boundaries reports an empty string here, so it is displayed
				// as empty text.
				return _recipeVariable.Boundaries != null ? _recipeVariable.Boundaries.LowerBound : string.Empty;
			}
		}
	}
	#endregion
	#region internal sealed class RecipeVariableMaxNode : RecipeVariableModifiableNode
	/// <summary>
	/// Field for the upper bound. It follows the same rules as the lower bound field.
	/// </summary>
	internal sealed class RecipeVariableMaxNode : RecipeVariableModifiableNode
	{
		internal RecipeVariableMaxNode(IDiffGenericContentProviderBase provider, IDiffGenericModificationsTable modificationsTable, IRecipeVariable3 recipeVariable)
			: base(provider, modificationsTable, recipeVariable)
		{
		}


		public override bool EqualsFlat(IDiffGenericNode other_)
		{
			RecipeVariableMaxNode other = other_ as RecipeVariableMaxNode;
			// Same rule as the minimum: two null bounds are equal.
			if (other == null) return false;
			return object.Equals(Value, other.Value);
		}

		protected override void AssignValue(IRecipeVariable3 recipeVariable, object value)
		{
			Debug.Assert(recipeVariable != null, "recipeVariable != null");
			IRecipeVariableBoundaries bounds = recipeVariable.Boundaries;
			if (bounds == null)
			{
				// As for the minimum, boundaries are created when missing, so setting an upper
				// bound alone leaves the lower bound as the new object provides it.
				bounds = recipeVariable.CreateBoundaries();
			}
			bounds.UpperBound = (string) value;
			recipeVariable.Boundaries = bounds;
		}

		override public object Value
		{
			get
			{
				return _recipeVariable.Boundaries != null ? _recipeVariable.Boundaries.UpperBound : string.Empty;
			}
		}
	}
	#endregion
}
