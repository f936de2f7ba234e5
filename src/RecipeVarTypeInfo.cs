using System;

using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.RecipeManEditor
{
	/// <summary>
	/// Two instances are equal when their type is the same reference and their names match. Equal
	/// instances also hash alike, so they can serve as dictionary keys.
	/// </summary>
	public sealed class RecipeVarTypeInfo : IRecipeVarTypeInfo
	{
		private readonly IType _type;

		/// <summary>
		/// is the variable name<br></br>
		/// could contain index information<br></br>
		/// </summary>
		private readonly string _sVariableName;

		/// <summary>
		/// The name may include index text, so two elements of the same array count as different
		/// entries.
		/// </summary>
		public RecipeVarTypeInfo(IType type, string sVariableName)
		{
			_type = type;
			_sVariableName = sVariableName;
		}

		/// <summary>
		/// Gets the type of the variable.
		/// </summary>
		/// <value>The type.</value>
		public IType Type
		{
			get { return _type; }
		}

		/// <summary>
		/// Gets the name of the variable including index information
		/// </summary>
		public string VariableName
		{
			get { return _sVariableName; }
		}

		/// <summary>
		/// Determines whether the specified Object is equal to the current Object.
		/// </summary>
		/// <param name="obj">The <see cref="T:System.Object"></see> to compare with the current <see cref="T:System.Object"></see>.</param>
		/// <returns>
		/// true if the specified <see cref="T:System.Object"></see> is equal to the current <see cref="T:System.Object"></see>; otherwise, false.
		/// <p>Returns true if types and names are equal</p>
		/// </returns>
		public override bool Equals(object obj)
		{
			IRecipeVarTypeInfo other = obj as IRecipeVarTypeInfo;
			// Type is compared by reference with ==. The name comparison is ordinal and
			// case-sensitive.
			if (other != null && other.Type == Type && other.VariableName.Equals(VariableName))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Serves as a hash function for a particular type. <see cref="M:System.Object.GetHashCode"></see> is suitable for use in hashing algorithms and data structures like a hash table.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="T:System.Object"></see>.
		/// </returns>
		public override int GetHashCode()
		{
			// Combines exactly the two parts Equals compares, so equal objects give equal hashes.
			// A null name or type makes this throw.
			return _sVariableName.GetHashCode() ^ _type.GetHashCode();
		}
	}
}
