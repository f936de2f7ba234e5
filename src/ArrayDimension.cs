// 4.4.3.0.16: added this class to implement the treatment of array indices

namespace PELTELOR.ElreVia.RecipeManEditor
{
	/// <summary>
	/// Holds one array dimension with inclusive bounds. CurrentPos starts at the lower bound, and
	/// setting it does not check it against either bound.
	/// </summary>
	public class ArrayDimension
	{
		private int _iLowerBound;
		private int _iUpperBound;
		private int _iCurrentPos;

		/// <summary>
		/// Class ArrayDimension
		/// </summary>
		/// <param name="iLowerBound"></param>
		/// <param name="iUpperBound"></param>
		public ArrayDimension(int iLowerBound, int iUpperBound)
		{
			_iLowerBound = iLowerBound;
			_iUpperBound = iUpperBound;
			_iCurrentPos = _iLowerBound;
		}

		/// <summary>
		/// Returns the upper dimension
		/// </summary>
		public int UpperBound 
		{ 
			get{return _iUpperBound;}
		}

		/// <summary>
		/// Returns the lower dimension
		/// </summary>
		public int LowerBound 
		{ 
			get{return _iLowerBound;}
		}
		
		/// <summary>
		/// Returns the value of the current array dimension 
		/// </summary>
		public int CurrentPos
		{
			get{return _iCurrentPos;}
			set{_iCurrentPos = value;}
		}

		/// <summary>
		/// Returns the number of elements
		/// </summary>
		public int Elements
		{
			// Both bounds count, so bounds 1..10 give 10 elements and 0..0 gives 1.
			get{return _iUpperBound - _iLowerBound + 1;}
		}
	}
}
