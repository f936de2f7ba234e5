using System;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.RecipeManEditor
{
	/// <summary>
	/// Represents the command category for all recipe related commands.
	/// </summary>
	[TypeGuid("{737B5CAB-CA01-49B1-B766-1C41D35645DF}")]
	public class RecipeCommandCategory : ICommandCategory
	{
		#region Properties

        /// <summary>
        /// Gets the guid of the command category.
        /// </summary>
        /// <value>
        /// The guid for the <see cref="RecipeCommandCategory"/>.
        /// </value>
        public static Guid Guid
		{
			// Reads the category guid from the class's own TypeGuid attribute, so both always
			// agree; removing the attribute makes index 0 throw.
			get{ return ((TypeGuidAttribute)typeof(RecipeCommandCategory).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid; }
		}
		/// <inheritdoc />
		public string Description
		{
			get{ return Strings.RecipeCommandCategory_Description; }
		}
		/// <inheritdoc />
		public string Text
		{
			get{ return Strings.RecipeCommandCategory_Name; }
		}
		#endregion
	}
}
