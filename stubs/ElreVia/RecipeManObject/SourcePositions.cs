// Stand-in of the ElreVia IDE: source positions in a recipe definition, for messages and selections.
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.RecipeManObject
{
	/// <summary>
	/// A position is a number: a variable's detail is 1 &lt;&lt; 40 | variable id &lt;&lt; 8 | detail, a value of a
	/// recipe is 2 &lt;&lt; 40 | recipe id &lt;&lt; 20 | value number; -1 is no position.
	/// </summary>
	class SourcePositions : ISourcePositionHelper
	{
		const long VARIABLE = 1L << 40;
		const long RECIPE = 2L << 40;

		readonly RecipeDefinitionObject _definition;

		public SourcePositions(RecipeDefinitionObject definition)
		{
			_definition = definition;
		}

		public ISourcePositionInfo CreateNewPositionInfo()
		{
			return new SourcePositionInfo();
		}

		public long GetSourcePosition(ISourcePositionInfo info)
		{
			SourcePositionInfo spi = (SourcePositionInfo)info;
			Recipe recipe = spi.Recipe as Recipe;
			if (recipe != null && spi.RecipeValueNumber >= 0)
				return RECIPE | (long)recipe.Id << 20 | (long)spi.RecipeValueNumber;
			RecipeVariable variable = spi.Variable as RecipeVariable;
			if (variable != null)
				return VARIABLE | ((long)variable.Id & 0xFFFFFFFF) << 8 | (long)spi.VariableDetails;
			return -1;
		}

		public ISourcePositionInfo GetPositionInfo(long nPosition)
		{
			SourcePositionInfo spi = new SourcePositionInfo();
			if ((nPosition & ~((1L << 40) - 1)) == RECIPE)
			{
				spi.Recipe = _definition.RecipeList.GetRecipeById((int)((nPosition >> 20) & 0xFFFFF));
				spi.RecipeValueNumber = (int)(nPosition & 0xFFFFF);
			}
			else if ((nPosition & ~((1L << 40) - 1)) == VARIABLE)
			{
				spi.Variable = _definition.VariableList.GetVariableById((int)((nPosition >> 8) & 0xFFFFFFFF));
				spi.VariableDetails = (VariablePositionInfo)(nPosition & 0xFF);
			}
			return spi;
		}

		/// <summary>The text at a position: the variable's detail or the recipe value; null when there is none.</summary>
		internal static string GetText(RecipeDefinitionObject definition, long nPosition)
		{
			SourcePositionInfo spi = (SourcePositionInfo)new SourcePositions(definition).GetPositionInfo(nPosition);
			Recipe recipe = spi.Recipe as Recipe;
			if (recipe != null)
				return spi.RecipeValueNumber < recipe.Values.Count ? recipe.Values[spi.RecipeValueNumber].Value : null;
			RecipeVariable variable = spi.Variable as RecipeVariable;
			if (variable == null)
				return null;
			switch (spi.VariableDetails)
			{
				case VariablePositionInfo.DataType:
					return variable.TypeAsString;
				case VariablePositionInfo.COMMENT:
					return variable.Name;
				case VariablePositionInfo.MIN_VALUE:
					return RecipeFileAccess.ColumnText(variable, null, RecipeFileAccess.COLUMN_MIN);
				case VariablePositionInfo.MAX_VALUE:
					return RecipeFileAccess.ColumnText(variable, null, RecipeFileAccess.COLUMN_MAX);
				default:
					return variable.VariableName;
			}
		}
	}

	/// <summary>Where in a definition: a detail of a variable, or a value (by its number) of a recipe.</summary>
	public class SourcePositionInfo : ISourcePositionInfo
	{
		public IRecipeVariable Variable { get; set; }
		public VariablePositionInfo VariableDetails { get; set; }
		public IRecipe Recipe { get; set; }
		public int RecipeValueNumber { get; set; } = -1;
	}
}
