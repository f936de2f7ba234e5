// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Controls.ControlPositionHelper, a selection in a control packed
// into one number: the start in the upper 32 bits, the length in the lower.
namespace PELTELOR.ElreVia.Controls
{
	public static class ControlPositionHelper
	{
		public static void SplitPosition(long lPosition, out int nPosition, out int nLength)
		{
			nPosition = (int)(lPosition >> 32);
			nLength = (int)(lPosition & 0xFFFFFFFF);
		}

		public static long CombinePosition(int nPosition, int nLength)
		{
			return ((long)nPosition << 32) | (uint)nLength;
		}
	}
}
