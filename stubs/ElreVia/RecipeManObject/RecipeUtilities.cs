// Stand-in of the ElreVia IDE: type helpers and the type check of the recipe object plug-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.RecipeManObject
{
	[TypeGuid("{9F21FA3A-8866-4E34-B507-4A226364F789}")]
	public class RecipeUtilities : IRecipeUtilities3
	{
		public bool IsBaseDataType(TypeClass typeClass)
		{
			return RecipeTypes.IsElementary(typeClass);
		}

		public string GetHashedQualifiedTypenameFromVariable(string stVariable, Hashtable htVariableTypes, IType type, Guid guidOwningObject, bool bUseTable)
		{
			if (bUseTable && htVariableTypes != null && htVariableTypes.ContainsKey(stVariable))
				return (string)htVariableTypes[stVariable];
			string stType = type != null ? type.ToString() : string.Empty;
			if (bUseTable && htVariableTypes != null)
				htVariableTypes[stVariable] = stType;
			return stType;
		}

		public string ConvertToRecipeLiteral(object value, TypeClass typeClass, IConverterToIEC converter, bool bThrowOnError)
		{
			if (value == null)
				return string.Empty;
			try
			{
				return RecipeTypes.ToLiteral(value, typeClass, converter);
			}
			catch (Exception) when (!bThrowOnError)
			{
				return value.ToString();
			}
		}
	}

	/// <summary>Types of recipe variables: from the language model, and the class of a type text.</summary>
	static class RecipeTypes
	{
		/// <summary>The language model, found through the component model as the plug-in finds it.</summary>
		class Services
		{
			[InjectSingleInstance(Shared = true)]
			public ISharedSingleInstanceProvider<ILanguageModelManager> LanguageModelMgrProvider { get; private set; }
		}

		static readonly Lazy<Services> s_services = new Lazy<Services>(() =>
		{
			Services services = new Services();
			ComponentModel.Singleton.InjectDependencies(services, typeof(Services));
			return services;
		});

		static readonly Dictionary<string, TypeClass> s_shortNames = new Dictionary<string, TypeClass>(StringComparer.OrdinalIgnoreCase)
		{
			{ "DT", TypeClass.DateAndTime }, { "LDT", TypeClass.LDateAndTime }, { "TOD", TypeClass.TimeOfDay }, { "LTOD", TypeClass.LTimeOfDay }
		};

		public static bool IsElementary(TypeClass typeClass)
		{
			return typeClass != TypeClass.Array && typeClass != TypeClass.Userdef && typeClass != TypeClass.Subrange;
		}

		/// <summary>
		/// The class of an IEC type text: INT is Int, STRING(80) is String, DATE_AND_TIME and DT are DateAndTime,
		/// ARRAY[..] OF .. is Array, any other name Userdef.
		/// </summary>
		public static TypeClass TypeClassOf(string stType)
		{
			string stText = (stType ?? string.Empty).Trim();
			int nEnd = stText.IndexOfAny(new[] { '(', '[', ' ', '\t' });
			string stWord = (nEnd >= 0 ? stText.Substring(0, nEnd) : stText).Replace("_", string.Empty);
			TypeClass typeClass;
			if (s_shortNames.TryGetValue(stWord, out typeClass))
				return typeClass;
			if (stWord.Length > 0 && char.IsLetter(stWord[0]) && Enum.TryParse(stWord, true, out typeClass) && (IsElementary(typeClass) || typeClass == TypeClass.Array))
				return typeClass;
			return TypeClass.Userdef;
		}

		/// <summary>The type of an expression in the application of the definition, or null.</summary>
		public static IType ResolveType(RecipeDefinitionObject definition, string stExpression)
		{
			if (definition == null || definition.MetaObject == null || string.IsNullOrEmpty(stExpression))
				return null;
			ILanguageModelManager languageModel = s_services.Value.LanguageModelMgrProvider.Value;
			IExpressionInfo info = languageModel.GetPrecompileContext(Guid.Empty).GetExpressionInfo(definition.MetaObject.ObjectGuid, stExpression);
			return info != null ? info.Type : null;
		}

		/// <summary>A value as literal text; a string value that already is a string literal stays as it is.</summary>
		public static string ToLiteral(object value, TypeClass typeClass, IConverterToIEC converter)
		{
			string stValue = value as string;
			if (stValue != null && stValue.Length >= 2 && (typeClass == TypeClass.String || typeClass == TypeClass.WString || typeClass == TypeClass.Char || typeClass == TypeClass.WChar))
			{
				char cQuote = typeClass == TypeClass.String || typeClass == TypeClass.Char ? '\'' : '"';
				if (stValue[0] == cQuote && stValue[stValue.Length - 1] == cQuote)
					return stValue;
			}
			return converter.GetLiteralText(value, typeClass);
		}
	}

	/// <summary>
	/// Reports, as warnings in the message storage, the variables of a definition whose expression does not
	/// resolve in its application; a warning the storage already holds is not added again.
	/// </summary>
	[TypeGuid("{5C3E0C2B-5A0F-4B57-9E54-2F1F3A6A9D41}")]
	public class RecipeDefinitionChecker : IRecipeDefinitionChecker
	{
		public void CheckForInvalidTypesToMessageStorage(IRecipeDefinitionObject recipeDefinition)
		{
			RecipeDefinitionObject definition = (RecipeDefinitionObject)recipeDefinition;
			IMetaObject meta = definition.MetaObject;
			if (meta == null || new RecipeObjectAccess(definition).ApplicationGuid == Guid.Empty)
				throw new TypeNotFoundException("The recipe definition belongs to no application.");

			MessageStorage storage = MessageStorage.Instance;
			RecipeCheckCategory category = new RecipeCheckCategory();
			ISourcePositionHelper positions = definition.SourcePositionHelper;
			HashSet<string> reported = new HashSet<string>(storage.Messages.Where(m => m.Key is RecipeCheckCategory && m.Value.ObjectGuid == meta.ObjectGuid).Select(m => m.Value.Text));
			foreach (RecipeVariable variable in definition.VariableList)
			{
				if (RecipeTypes.ResolveType(definition, variable.VariableName) != null)
					continue;
				ISourcePositionInfo info = positions.CreateNewPositionInfo();
				info.Variable = variable;
				info.VariableDetails = VariablePositionInfo.DataType;
				string stText = string.Format("Recipe definition '{0}': the type of the variable '{1}' cannot be resolved.", meta.Name, variable.VariableName);
				if (!reported.Add(stText))
					continue;
				storage.AddMessage(category, new MessageStorageMessage(meta.ProjectHandle, meta.ObjectGuid, stText, (int)Severity.Warning, 0, positions.GetSourcePosition(info), (short)variable.TypeAsString.Length));
			}
		}
	}

	/// <summary>The messages of the recipe definition check.</summary>
	public class RecipeCheckCategory : IMessageCategory
	{
		public Icon Icon
		{
			get { return SystemIcons.Warning; }
		}

		public string Text
		{
			get { return "Recipe check"; }
		}
	}
}
