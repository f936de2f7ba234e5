// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.OnlineUI.
namespace PELTELOR.ElreVia.OnlineUI
{
	/// <summary>What the host offers a view choosing its online state; the plug-in asks nothing of it.</summary>
	public interface IOnlineUIServices
	{
	}
}
