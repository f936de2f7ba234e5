using System;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.DeviceObject;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    public abstract class Common
    {
        public static readonly Guid RecipeMessageCategory = new Guid("{0FC9339B-5796-42DD-A6D5-DD19B1D88A20}");

        protected Common() {}

        public static ICompilerVersionManager6 CompilerVersionManager
        {
            get
            {
                // Looked up under the base interface name but cast to the version 6 interface, so
                // the registered instance must implement it or the cast throws.
                return (ICompilerVersionManager6)ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(ICompilerVersionManager).FullName);
            }
        }

        internal static IMessageCategory RecipesCategory
        {
            // Creates a new category instance on every read.
            get { return (IMessageCategory)ComponentManager.Singleton.CreateInstance(RecipeMessageCategory); }
        }
    }
}
