// Stand-in of the ElreVia IDE: namespaces the plug-in imports that hold none of the types it uses.
namespace PELTELOR.ElreVia.Controls.Collections { internal class NamespaceMarker { } }
namespace PELTELOR.ElreVia.Controls.Elements.PropertyGrid { internal class NamespaceMarker { } }
namespace PELTELOR.ElreVia.Core.Engine { internal class NamespaceMarker { } }
namespace PELTELOR.ElreVia.Core.FileSystem { internal class NamespaceMarker { } }
namespace PELTELOR.ElreVia.Core.Object { internal class NamespaceMarker { } }
namespace PELTELOR.ElreVia.Core.OnlineWin { internal class NamespaceMarker { } }
namespace PELTELOR.ElreVia.Core.Reporting { internal class NamespaceMarker { } }
namespace PELTELOR.ElreVia.Core.Settings { internal class NamespaceMarker { } }
namespace PELTELOR.ElreVia.Core.Target { internal class NamespaceMarker { } }
namespace PELTELOR.ElreVia.Online { internal class NamespaceMarker { } }
namespace PELTELOR.ElreVia.OptionStorageWin { internal class NamespaceMarker { } }
namespace PELTELOR.ElreVia.RecipeMan { internal class NamespaceMarker { } }
namespace PELTELOR.ElreVia.Utilities.FileSystem { internal class NamespaceMarker { } }
namespace PELTELOR.ElreVia.Views { internal class NamespaceMarker { } }
namespace PELTELOR.ElreVia.Commands { internal class NamespaceMarker { } }
