using System.Runtime.CompilerServices;
using PELTELOR.ElreVia.Core.Components;

// The plug-in's guid; the recipe definition editor derives the option key of each definition from it.
[assembly: PlugInGuid("{3C0B7F5E-2D4A-4F7B-9E61-5A8C2D1B7E40}")]
[assembly: InternalsVisibleTo("Tests")]
