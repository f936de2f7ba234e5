/*
 * Wraps a lengthy engine operation in a disposable scope and gives recipe-editor code static
 * access to shared components. Creating a LengthyOperation starts progress reporting for the named
 * task, and Dispose calls Finish, so the object must be disposed when the work ends. Common's
 * properties query ComponentManager on every read rather than caching.
 */
using System;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.DeviceObject;

class LengthyOperation : IDisposable
{
    IProgressCallback _callback;

    public LengthyOperation(string task)
    {
        _callback = SystemInstances.Engine.StartLengthyOperation();
        _callback.NextTask(task, -1, string.Empty);
    }

    public void Dispose()
    {
        _callback.Finish();
    }
}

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
                // Looks up the instance by the ICompilerVersionManager name but casts to
                // ICompilerVersionManager6, so an instance lacking that interface throws
                // InvalidCastException.
                return (ICompilerVersionManager6)ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(ICompilerVersionManager).FullName);
            }
        }

        internal static IMessageCategory RecipesCategory
        {
            get { return (IMessageCategory)ComponentManager.Singleton.CreateInstance(RecipeMessageCategory); }
        }
    }
}
