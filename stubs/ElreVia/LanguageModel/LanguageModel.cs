// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Core.LanguageModel.
using System;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
	public interface IType
	{
	}

	public enum TypeClass
	{
	}

	public interface IVariable
	{
	}

	public interface ISignature
	{
	}

	public interface IConverterToIEC
	{
	}

	public interface IExpression
	{
	}

	public interface IExpression3
	{
	}

	public interface IExpression6
	{
	}

	public interface IExpressionInfo
	{
	}

	public interface IPreCompileContext
	{
	}

	public interface IIdentifierInfo
	{
	}

	public interface IIdentifierInfo2
	{
	}

	public interface ILanguageModelManager
	{
	}

	public interface ILanguageModelManager2
	{
	}

	public interface ICompilerVersionManager
	{
	}

	public interface ICompilerVersionManager6
	{
	}

	public interface IArrayType
	{
	}

	public interface IArrayDimension
	{
	}

	public interface ISourcePositionInfo
	{
	}

	public interface IVariableExpression
	{
	}

	public interface IOperatorExpression
	{
	}

	public interface ILiteralExpression
	{
	}

	public interface ILiteralValue
	{
	}

	public interface IUserdefType
	{
	}

	public interface ISubrangeType2
	{
	}

	public interface IPrecompileScope5
	{
	}

	public interface IScope
	{
	}

	public interface IReferenceType
	{
	}

	public interface IParser3
	{
	}

	public interface ICompileContext
	{
	}

	public enum DeRefType
	{
	}

	public interface IArrayDimensionEvaluator
	{
	}

	public enum POUType
	{
	}

	public interface ISourcePosition
	{
	}

	public class SourcePosition
	{
	}

}
