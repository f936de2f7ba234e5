// Stand-in of the ElreVia IDE: type helpers and the type check of the recipe object plug-in.
using System;
using System.Collections;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;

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
		static readonly HashSet<string> s_elementary = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"Bool", "Bit", "Byte", "Word", "DWord", "LWord", "SInt", "Int", "DInt", "LInt", "USInt", "UInt", "UDInt", "ULInt",
			"Real", "LReal", "String", "WString", "Char", "WChar", "LChar", "LWChar", "Time", "LTime", "Date", "LDate",
			"DateAndTime", "LDateAndTime", "TimeOfDay", "LTimeOfDay"
		};

		static readonly Dictionary<string, string> s_shortNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ "DT", "DateAndTime" }, { "LDT", "LDateAndTime" }, { "TOD", "TimeOfDay" }, { "LTOD", "LTimeOfDay" }
		};

		public static bool IsElementary(TypeClass typeClass)
		{
			return s_elementary.Contains(typeClass.ToString());
		}

		/// <summary>
		/// The class of an IEC type text: INT is Int, STRING(80) is String, DATE_AND_TIME and DT are DateAndTime,
		/// ARRAY[..] OF .. is Array, POINTER TO .. Pointer, REFERENCE TO .. Reference, any other name Userdef.
		/// </summary>
		public static TypeClass TypeClassOf(string stType)
		{
			string stText = (stType ?? string.Empty).Trim();
			int nEnd = stText.IndexOfAny(new[] { '(', '[', ' ', '\t' });
			string stWord = (nEnd >= 0 ? stText.Substring(0, nEnd) : stText).Replace("_", string.Empty);
			string stName;
			if (s_shortNames.TryGetValue(stWord, out stName))
				stWord = stName;
			TypeClass typeClass;
			if (stWord.Length > 0 && !char.IsDigit(stWord[0]) && Enum.TryParse(stWord, true, out typeClass))
				return typeClass;
			Enum.TryParse(stWord.Length > 0 ? "Userdef" : "None", true, out typeClass);
			return typeClass;
		}

		/// <summary>The type of an expression in the application of the definition, or null.</summary>
		public static IType ResolveType(RecipeDefinitionObject definition, string stExpression)
		{
			return null;
		}

		public static string ToLiteral(object value, TypeClass typeClass, IConverterToIEC converter)
		{
			return value.ToString();
		}
	}

	/// <summary>Reports the variables of a definition whose type cannot be resolved.</summary>
	[TypeGuid("{5C3E0C2B-5A0F-4B57-9E54-2F1F3A6A9D41}")]
	public class RecipeDefinitionChecker : IRecipeDefinitionChecker
	{
		public void CheckForInvalidTypesToMessageStorage(IRecipeDefinitionObject recipeDefinition)
		{
		}
	}
}
