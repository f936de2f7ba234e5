// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.LanguageModelUtilities.
using System;

namespace PELTELOR.ElreVia.LanguageModelUtilities
{
	public interface ILanguageModelUtilities
	{
	}

	public interface IEvaluationContext
	{
	}

	public interface IPreCompileUtilities
	{
	}

	public interface IPreCompileUtilities3
	{
	}

	public interface IPreCompileUtilities12
	{
	}

	public class LanguageModelUtilitiesException : Exception
	{
	}

}
