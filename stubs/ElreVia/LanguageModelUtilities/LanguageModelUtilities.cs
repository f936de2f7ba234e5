// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.LanguageModelUtilities, evaluation of array bounds and type
// names on top of the language model.
using System;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.LanguageModelUtilities
{
	public interface ILanguageModelUtilities
	{
		IPreCompileUtilities PreCompileUtils { get; }
	}

	/// <summary>Where the names of an expression are looked up: an application and optionally a signature in it.</summary>
	public interface IEvaluationContext
	{
	}

	public interface IArrayDimensionEvaluator
	{
		/// <summary>Throws LanguageModelUtilitiesException when a bound is not a constant integer.</summary>
		void EvaluateArrayDimension(IArrayDimension dimension, out int nLower, out int nUpper);
	}

	public interface IPreCompileUtilities
	{
		IArrayDimensionEvaluator CreateArrayDimensionEvaluator(IEvaluationContext context);
	}

	public interface IPreCompileUtilities3 : IPreCompileUtilities
	{
		IEvaluationContext GetContextFromSignature(int nProjectHandle, ISignature signature);
		IEvaluationContext CreateContext(Guid gdApplication, Guid gdObject);
		/// <summary>The object guid of the signature that declares the variable, Guid.Empty if none.</summary>
		Guid GetDeclaringSignature(IEvaluationContext context, string stVariable);
	}

	public interface IPreCompileUtilities12 : IPreCompileUtilities3
	{
		string PrependNamespaceToVariableTypename(int nProjectHandle, Guid gdObject, IType type, string stVariable);
	}

	public class LanguageModelUtilitiesException : Exception
	{
		public LanguageModelUtilitiesException(string stMessage)
			: base(stMessage)
		{
		}
	}

	public class LanguageModelUtilitiesStandIn : ILanguageModelUtilities
	{
		public IPreCompileUtilities PreCompileUtils { get; } = new PreCompileUtilities();
	}

	internal class EvaluationContext : IEvaluationContext
	{
		public AppModel Model;
		public Signature Signature;
	}

	internal class PreCompileUtilities : IPreCompileUtilities12
	{
		public IArrayDimensionEvaluator CreateArrayDimensionEvaluator(IEvaluationContext context)
		{
			return new ArrayDimensionEvaluator((EvaluationContext)context);
		}

		public IEvaluationContext GetContextFromSignature(int nProjectHandle, ISignature signature)
		{
			Signature sig = (Signature)signature;
			return new EvaluationContext { Model = sig.Model, Signature = sig };
		}

		public IEvaluationContext CreateContext(Guid gdApplication, Guid gdObject)
		{
			AppModel model = AppModel.Get(gdApplication);
			if (model == null)
				throw new LanguageModelUtilitiesException("No application " + gdApplication);
			return new EvaluationContext { Model = model, Signature = model.SignatureOf(gdObject) };
		}

		public Guid GetDeclaringSignature(IEvaluationContext context, string stVariable)
		{
			EvaluationContext ctx = (EvaluationContext)context;
			PathExpression path = IecParser.TryParseExpression(stVariable) as PathExpression;
			IdentifierInfo info = path != null ? ctx.Model.Resolve(path, ctx.Signature, false) : null;
			return info != null ? info.Signature.ObjectGuid : Guid.Empty;
		}

		/// <summary>Projects of the stand-in have no namespaces: the type's name as it is.</summary>
		public string PrependNamespaceToVariableTypename(int nProjectHandle, Guid gdObject, IType type, string stVariable)
		{
			return type.ToString();
		}
	}

	internal class ArrayDimensionEvaluator : IArrayDimensionEvaluator
	{
		readonly EvaluationContext _context;

		public ArrayDimensionEvaluator(EvaluationContext context)
		{
			_context = context;
		}

		public void EvaluateArrayDimension(IArrayDimension dimension, out int nLower, out int nUpper)
		{
			if (!_context.Model.TryGetBounds(dimension, _context.Signature, out nLower, out nUpper))
				throw new LanguageModelUtilitiesException("The bounds " + dimension + " are not constant");
		}
	}
}
