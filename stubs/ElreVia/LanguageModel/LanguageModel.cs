// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Core.LanguageModel, the interfaces of the language model.
using System;
using PELTELOR.ElreVia.RecipeManObject;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
	public enum TypeClass
	{
		Bool,
		Bit,
		Byte,
		Word,
		DWord,
		LWord,
		SInt,
		Int,
		DInt,
		LInt,
		USInt,
		UInt,
		UDInt,
		ULInt,
		Real,
		LReal,
		String,
		WString,
		Time,
		Date,
		DateAndTime,
		TimeOfDay,
		LTime,
		LDate,
		LDateAndTime,
		LTimeOfDay,
		Char,
		WChar,
		LChar,
		LWChar,
		Array,
		Userdef,
		Subrange
	}

	public enum DisplayMode
	{
		Binary,
		Decimal,
		Hexadecimal
	}

	public enum VarFlag
	{
		Input,
		Output,
		InOut,
		Static,
		Temporary,
		Constant,
		Disabled,
		Enum,
		FieldOperatorGet,
		FieldOperatorSet,
		Overload,
		Override,
		Hidden,
		Property
	}

	public enum SignatureFlag
	{
		Alias,
		DerivedFunctionBlock,
		Interface,
		TypeDecl
	}

	/// <summary>Operators of expressions, and the kinds of POUs a signature stands for.</summary>
	public enum Operator
	{
		Add,
		Sub,
		Mul,
		Div,
		Mod,
		Neg,
		Program,
		GlobalVariableList,
		Struct,
		Subtract = Sub,
		Multiply = Mul
	}

	[Flags]
	public enum FindSubelementsFlags
	{
		Variables = 1,
		MethodsFunctions = 2,
		AddTypes = 4,
		AllowProcessing = 8,
		EX_BuiltInTypes = 16,
		EX_ConstantNames = 32
	}

	[Flags]
	public enum IdentifierInfoFlags
	{
		IsVariable = 1,
		IsSignature = 2
	}

	public enum WhatToFind
	{
		DeclarationOnly
	}

	/// <summary>Which part of a recipe definition's variable a source position stands for.</summary>
	public enum VariablePositionInfo
	{
		VariableName,
		DataType,
		COMMENT,
		MIN_VALUE,
		MAX_VALUE,
		DeclarationVariableName
	}

	public static class CompileAttributes
	{
		public const string ATTRIBUTE_PROPERTY = "property";
		public const string ATTRIBUTE_TRANSITION = "transition";
	}

	public interface IType
	{
		TypeClass Class { get; }
		/// <summary>The element type of an array, the type itself otherwise.</summary>
		IType DeRefType { get; }
		/// <summary>The type a subrange is based on, null for other types.</summary>
		IType BaseType { get; }
	}

	public interface IArrayType : IType
	{
		IType Base { get; }
		IArrayDimension[] Dimensions { get; }
	}

	public interface IArrayDimension
	{
		IExpression LowerBorder { get; }
		IExpression UpperBorder { get; }
	}

	/// <summary>A struct type, or the type of a global variable list's or program's name.</summary>
	public interface IUserdefType : IType
	{
		int SignatureId { get; }
	}

	public interface ISubrangeType2 : IType
	{
		IExpression LowerBorder { get; }
		IExpression UpperBorder { get; }
	}

	public interface IReferenceType : IType
	{
		IType Base { get; }
	}

	public interface IVariable
	{
		string Name { get; }
		string OrgName { get; }
		IType Type { get; }
		IType OriginalType { get; }
		IExpression Initial { get; }
		bool GetFlag(VarFlag flag);
		bool HasFlag(VarFlag flag);
		bool HasAttribute(string stAttribute);
		string GetAttributeValue(string stAttribute);
	}

	/// <summary>A global variable list, a program or a struct type with its variables.</summary>
	public interface ISignature
	{
		string Name { get; }
		Guid ObjectGuid { get; }
		Operator POUType { get; }
		IVariable[] All { get; }
		IVariable[] Constant { get; }
		/// <summary>The errors found while parsing the signature.</summary>
		string[] Messages { get; }
		bool GetFlag(SignatureFlag flag);
		string GetAttributeValue(string stAttribute);
	}

	public interface IExpression
	{
		/// <summary>The type of the expression, null when it could not be resolved.</summary>
		IType Type { get; }
		bool IsLiteral { get; }
		ILiteralValue Literal(IScope scope);
	}

	public interface IExpression3 : IExpression
	{
		IVariable GetVariable(IScope scope);
	}

	public interface IExpression6 : IExpression
	{
		IIdentifierInfo2 IdentifierInfo { get; }
	}

	public interface IVariableExpression : IExpression
	{
		string Name { get; }
	}

	public interface IOperatorExpression : IExpression
	{
		Operator Code { get; }
		IExpression[] Operands { get; }
	}

	public interface ILiteralExpression : IExpression
	{
	}

	public interface ILiteralValue
	{
		int GetInt(out bool bOverflow);
	}

	public static class LiteralValueExtensions
	{
		public static int GetInt(this ILiteralValue value, ref bool bOverflow)
		{
			return value.GetInt(out bOverflow);
		}
	}

	public interface IExpressionInfo
	{
		IType Type { get; }
	}

	public interface IIdentifierInfo
	{
		string Name { get; }
		string Comment { get; }
		IdentifierInfoFlags Flags { get; }
		ISignature Signature { get; }
		IVariable Variable { get; }
		IType Type { get; }
	}

	public interface IIdentifierInfo2 : IIdentifierInfo
	{
	}

	public interface IScope
	{
		ISignature this[int nSignatureId] { get; }
	}

	public interface ICompileContext
	{
		ISignature[] AllSignatures { get; }
		IScope CreateGlobalIScope();
	}

	public interface IPrecompileScope5
	{
		IIdentifierInfo[] GetIdentifierInfo(string stName);
	}

	/// <summary>
	/// Names and expressions of an application. Names are looked up in the signature of gdObject when it
	/// is a global variable list or program, then among the global variable lists, programs and their
	/// global variables.
	/// </summary>
	public interface IPreCompileContext
	{
		string LibraryPath { get; }
		IIdentifierInfo[] GetIdentifierInfo(Guid gdObject, string stName);
		IExpressionInfo GetExpressionInfo(Guid gdObject, string stExpression);
		ISignature[] FindSignature(string stName);
		IIdentifierInfo[] FindSubelements(Guid gdObject, string stAccessPath, FindSubelementsFlags flags, out bool bVerbose);
		IPrecompileScope5 CreatePrecompileScope(Guid gdObject);
	}

	public interface IConverterToIEC
	{
		string GetLiteralText(object value, TypeClass typeClass);
	}

	public interface IScanner
	{
	}

	public interface IParser3
	{
		/// <summary>Parses declarations "name : TYPE := initial;" as the global variable list stName.</summary>
		ISignature ParseGlobalVarlist(string stName);
	}

	public interface ISourcePosition
	{
		int ProjectHandle { get; }
		Guid ObjectGuid { get; }
		long Line { get; }
		short Column { get; }
		short Length { get; }
	}

	public class SourcePosition : ISourcePosition
	{
		public SourcePosition(int nProjectHandle, Guid objectGuid, long lLine, short sColumn, short sLength)
		{
			ProjectHandle = nProjectHandle;
			ObjectGuid = objectGuid;
			Line = lLine;
			Column = sColumn;
			Length = sLength;
		}

		public int ProjectHandle { get; private set; }
		public Guid ObjectGuid { get; private set; }
		public long Line { get; private set; }
		public short Column { get; private set; }
		public short Length { get; private set; }
	}

	/// <summary>A position in a recipe definition: a part of a variable, or a value of a recipe.</summary>
	public interface ISourcePositionInfo
	{
		IRecipeVariable Variable { get; set; }
		VariablePositionInfo VariableDetails { get; set; }
		IRecipe Recipe { get; set; }
		int RecipeValueNumber { get; set; }
	}

	public interface ILanguageModelManager
	{
		/// <summary>The context of an application; with Guid.Empty, of the application of the object each call names.</summary>
		IPreCompileContext GetPrecompileContext(Guid gdApplication);
		ICompileContext GetCompileContext(Guid gdApplication);
		IScope GlobalSignatures(bool bReferenceContext);
		ISignature FindSignature(Guid objectGuid, out IPreCompileContext context);
		IExpression FindExpressionAtSourcePosition(ISourcePosition position, WhatToFind what, out IPreCompileContext context);
		IConverterToIEC GetConverterToIEC(bool bPrefixes, bool bQuoteStrings, DisplayMode mode);
		IScanner CreateScanner(string stText, bool b1, bool b2, bool b3, bool b4);
		IParser3 CreateParser(IScanner scanner);
		void RemoveLanguageModelOfObject(int nProjectHandle, Guid objectGuid);
	}

	public interface ILanguageModelManager2 : ILanguageModelManager
	{
		/// <summary>The context of the application as last compiled, null when there is none.</summary>
		ICompileContext GetReferenceContextIfAvailable(Guid gdApplication);
	}

	public interface ICompilerVersionManager6
	{
		bool CompilerVersionGreaterEq(int nMajor, int nMinor, int nServicePack, int nPatch);
	}
}
