/*
 * Declares every service this editor needs as a property carrying an injection attribute and lets
 * the component model fill those properties when the bag is constructed. Properties marked Shared
 * = true have a shared provider type and are read through Value by APEnvironment. Properties
 * without Shared have a non-shared provider type and are read through Create. The frame form is
 * injected as a proxy with its own attribute. Adding a service means adding a property here and a
 * matching accessor in APEnvironment, with the Shared flag matching the provider type.
 */
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Engine;
using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.InputAssistant;
using PELTELOR.ElreVia.RecipeManObject;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ObjectManagerUtilities;
using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.IECTextEditor;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.ProjectCompare;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.OnlineWin;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    #region DependencyBag
    /// <summary>
    /// The only instance is created by the Lazy in APEnvironment, so injection runs for it on first
    /// use.
    /// </summary>
    internal class DependencyBag : IDependencyInjectable
	{
		/// <summary>
		/// Passes the runtime type, so the injector sees the attributed properties declared on this
		/// class. Every setter is private, so only this injection can fill them.
		/// </summary>
		public DependencyBag()
		{
			PELTELOR.ElreVia.Core.ComponentModel.ComponentModel.Singleton.InjectDependencies(this,
				this.GetType());
		}
		
		/// <summary>
		/// Required by IDependencyInjectable and intentionally empty. No extra setup is done after
		/// the properties are filled.
		/// </summary>
		public void InjectionComplete()
		{
		}
	
		/// <summary>
		/// An InjectSingleInstance without Shared pairs with ISingleInstanceProvider, which
		/// APEnvironment reads through Create.
		/// </summary>
		[InjectSingleInstance()]
		public ISingleInstanceProvider<IRecipeDefinitionChecker> RecipeDefinitionCheckerProvider
		{
			get;
			private set;
		}

        /// <summary>
        /// Shared = true pairs with ISharedSingleInstanceProvider, which APEnvironment reads
        /// through Value. Changing the flag without changing the property type breaks that pairing.
        /// </summary>
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<PELTELOR.ElreVia.Core.Online.IOnlineManager> OnlineMgrProvider
        {
            get;
            private set;
        }

        [InjectSingleInstance()]
        public ISingleInstanceProvider<IUndoManager> UndoMgrProvider
        {
            get;
            private set;
        }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<PELTELOR.ElreVia.Core.TargetSettings.ITargetSettingsManager> TargetSettingsMgrProvider
		{
			get;
			private set;
		}

		[InjectSingleInstance()]
		public ISingleInstanceProvider<IVariablesInputAssistantCategory> VariablesInputAssistantCategoryProvider
		{
			get;
			private set;
		}

		[InjectSingleInstance()]
		public ISingleInstanceProvider<IIntelliSenseBuilder> IntelliSenseBuilderProvider
		{
			get;
			private set;
		}

		[InjectSingleInstance()]
		public ISingleInstanceProvider<IInputAssistantService> InputAssistantServiceProvider
		{
			get;
			private set;
		}

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IObjectManager> ObjectMgrProvider
        {
            get;
            private set;
        }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IObjectManagerUtilities> ObjectMgrUtilitiesProvider
        {
            get;
            private set;
        }

		[InjectSingleInstance()]
		public ISingleInstanceProvider<IArchiveWriter> BinaryArchiveWriterProvider
		{
			get;
			private set;
		}
		
		[InjectSingleInstance()]
		public ISingleInstanceProvider<IArchiveReader> BinaryArchiveReaderProvider
		{
			get;
			private set;
		}


        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<PELTELOR.ElreVia.Core.Messages.IMessageCategory> RecipeMessageCategoryProvider
        {
            get;
            private set;
        }
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IMessageStorage> MessageStorageProvider
        {
            get;
            private set;
        }

        /// <summary>
        /// The only injection marked Optional = true. APEnvironment exposes it as
        /// LanguageModelUtilitiesOrNull.
        /// </summary>
        [InjectSingleInstance(Shared = true, Optional = true)]
        public ISharedSingleInstanceProvider<ILanguageModelUtilities> LanguageModelUtilitiesProvider
        {
            get;
            private set;
        }
		
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<PELTELOR.ElreVia.Core.Options.IOptionStorage> OptionStorageProvider
        {
            get;
            private set;
        }
		
		[InjectSingleInstance()]
		public ISingleInstanceProvider<ISingleLineIECTextEditor> SingleLineIECTextEditorProvider
		{
			get;
			private set;
		}

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<PELTELOR.ElreVia.Core.IEngine3> EngineProvider
        {
            get;
            private set;
        }

        [InjectSingleInstance()]
        public ISingleInstanceProvider<IDiffGenericViewer> GenericDiffViewProvider
        {
            get;
            private set;
        }

        [InjectSingleInstance()]
        public ISingleInstanceProvider<IDiffGenericModificationsTable> DiffModificationsTableProvider
        {
            get;
            private set;
        }

        [InjectSingleInstance(Shared=true)]
        public ISharedSingleInstanceProvider<PELTELOR.ElreVia.Core.LanguageModel.ILanguageModelManager> LanguageModelMgrProvider
        {
            get;
            private set;
        }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<PELTELOR.ElreVia.Core.LanguageModel.ICompilerVersionManager6> CompilerVersionMgrProvider
        {
            get;
            private set;
        }

        /// <summary>
        /// Uses InjectFrameForm instead of InjectSingleInstance, and the property holds a proxy
        /// whose FrameForm member APEnvironment reads.
        /// </summary>
        [InjectFrameForm()]
        public IWinFormWrapperProxy FrameFormProxy
        {
            get;
            private set;
        }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IMessageServiceWithKeys> MessageServiceProvider
        {
            get;
            private set;
        }
        /// <summary>
        /// Named with a doubled Provider because it is the injected provider of an
        /// ITargetSettingsProvider.
        /// </summary>
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<ITargetSettingsProvider> TargetSettingsProviderProvider
        {
            get;
            private set;
        }

        [InjectSingleInstance()]
        public ISingleInstanceProvider<IGenericObjectComparer> GenericObjectComparerProvider
        {
            get;
            private set;
        }

        [InjectSingleInstance()]
        public ISingleInstanceProvider<IDiffGenericComparisonService> DiffGenericComparisonServiceProvider
        {
            get;
            private set;
        }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IRecipeUtilities3> RecipeUtilitiesProvider
        {
            get;
            private set;
        }
    }
    #endregion
}
