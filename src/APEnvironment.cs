/*
 * Gives the recipe editor static access to shared platform services and factories, all supplied by
 * one DependencyBag that is built on first use. Properties return the Value of a shared provider,
 * so every caller reaches the same service object. Create methods call Create on a non-shared
 * provider each time they are called. FrameForm is the one member that reads a proxy instead of a
 * provider.
 */
using System;
using PELTELOR.ElreVia.Core.Engine;
using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.InputAssistant;
using PELTELOR.ElreVia.RecipeManObject;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ObjectManagerUtilities;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.ProjectCompare;
using PELTELOR.ElreVia.IECTextEditor;
using PELTELOR.ElreVia.Core.OnlineWin;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    #region ComponentHelper
	/// <summary>
	/// Each member reads s_bag.Value first, so touching any member, including a Create method,
	/// builds the bag and runs dependency injection before the requested service is returned.
	/// </summary>
	internal static class APEnvironment
	{
		/// <summary>
		/// Uses Create on a non-shared provider rather than a cached Value, so the result is not
		/// kept here between calls.
		/// </summary>
		public static IRecipeDefinitionChecker CreateRecipeDefinitionChecker()
		{
			return (s_bag.Value.RecipeDefinitionCheckerProvider.Create());
		}

        public static PELTELOR.ElreVia.Core.Online.IOnlineManager OnlineMgr
        {
            get
            {
                // Returns the provider's Value instead of calling Create, matching the Shared =
                // true injection of OnlineMgrProvider.
                return (s_bag.Value.OnlineMgrProvider.Value);
            }
        }

        public static IUndoManager CreateUndoMgr()
        {
            return (s_bag.Value.UndoMgrProvider.Create());
        }

        public static PELTELOR.ElreVia.Core.TargetSettings.ITargetSettingsManager TargetSettingsMgr
		{
			get
			{
				return (s_bag.Value.TargetSettingsMgrProvider.Value);
			}
		}

		public static IVariablesInputAssistantCategory CreateVariablesInputAssistantCategory()
		{
			return (s_bag.Value.VariablesInputAssistantCategoryProvider.Create());
		}

		public static IIntelliSenseBuilder CreateIntelliSenseBuilder()
		{
			return (s_bag.Value.IntelliSenseBuilderProvider.Create());
		}

		public static IInputAssistantService CreateInputAssistantService()
		{
			return (s_bag.Value.InputAssistantServiceProvider.Create());
		}

        public static IObjectManager ObjectMgr
        {
            get
            {
                return (s_bag.Value.ObjectMgrProvider.Value);
            }
        }

        public static IObjectManagerUtilities ObjectMgrUtilities
        {
            get
            {
                return (s_bag.Value.ObjectMgrUtilitiesProvider.Value);
            }
        }

		/// <summary>
		/// Writer and reader come from separate providers, so a caller that round-trips data must
		/// create one of each.
		/// </summary>
		public static IArchiveWriter CreateBinaryArchiveWriter()
		{
			return (s_bag.Value.BinaryArchiveWriterProvider.Create());
		}

		public static IArchiveReader CreateBinaryArchiveReader()
		{
			return (s_bag.Value.BinaryArchiveReaderProvider.Create());
		}


        public static PELTELOR.ElreVia.Core.Messages.IMessageCategory RecipeMessageCategory
        {
            get
            {
                return (s_bag.Value.RecipeMessageCategoryProvider.Value);
            }
        }
        public static IMessageStorage MessageStorage
        {
            get
            {
                return (s_bag.Value.MessageStorageProvider.Value);
            }
        }

        /// <summary>
        /// Its provider is the only one injected with Optional = true, and this is the only
        /// accessor whose name ends in OrNull.
        /// </summary>
        public static ILanguageModelUtilities LanguageModelUtilitiesOrNull
        {
            get
            {
                return (s_bag.Value.LanguageModelUtilitiesProvider.Value);
            }
        }

        public static PELTELOR.ElreVia.Core.Options.IOptionStorage OptionStorage
        {
            get
            {
                return (s_bag.Value.OptionStorageProvider.Value);
            }
        }

        public static ISingleLineIECTextEditor CreateSingleLineIECTextEditor()
        {
            return (s_bag.Value.SingleLineIECTextEditorProvider.Create());
        }

        /// <summary>
        /// Typed as IEngine3 and not a base engine interface, so callers can use the members that
        /// IEngine3 adds.
        /// </summary>
        public static PELTELOR.ElreVia.Core.IEngine3 Engine
        {
            get
            {
                return (s_bag.Value.EngineProvider.Value);
            }
        }

        public static IDiffGenericViewer CreateGenericDiffView()
        {
            return (s_bag.Value.GenericDiffViewProvider.Create());
        }

        public static IDiffGenericModificationsTable CreateDiffModificationsTable()
        {
            return (s_bag.Value.DiffModificationsTableProvider.Create());
        }

        public static PELTELOR.ElreVia.Core.LanguageModel.ILanguageModelManager LanguageModelMgr
        {
            get
            {
                return (s_bag.Value.LanguageModelMgrProvider.Value);
            }
        }

        public static PELTELOR.ElreVia.Core.LanguageModel.ICompilerVersionManager6 CompilerVersionMgr
        {
            get
            {
                return (s_bag.Value.CompilerVersionMgrProvider.Value);
            }
        }

        /// <summary>
        /// Unlike the other accessors, this reads FrameForm from an injected proxy object, not the
        /// Value of a single-instance provider.
        /// </summary>
        public static IWinFormWrapper FrameForm
        {
            get
            {
                return (s_bag.Value.FrameFormProxy.FrameForm);
            }
        }
        public static IMessageServiceWithKeys MessageService
        {
            get
            {
                return (s_bag.Value.MessageServiceProvider.Value);
            }
        }
        public static ITargetSettingsProvider TargetSettingsProvider
        {
            get
            {
                // The bag property is named TargetSettingsProviderProvider because it is a
                // provider that yields an ITargetSettingsProvider.
                return (s_bag.Value.TargetSettingsProviderProvider.Value);
            }
        }

        public static IGenericObjectComparer CreateGenericObjectComparer()
        {
            return (s_bag.Value.GenericObjectComparerProvider.Create());
        }

        public static IDiffGenericComparisonService CreateDiffGenericComparisonService()
        {
            return (s_bag.Value.DiffGenericComparisonServiceProvider.Create());
        }

        public static IRecipeUtilities3 RecipeUtilities
        {
            get
            {
                return (s_bag.Value.RecipeUtilitiesProvider.Value);
            }
        }

        /// <summary>
        /// Lazy with a factory uses the ExecutionAndPublication mode, so concurrent first callers
        /// share one DependencyBag. If the constructor throws during injection, Lazy caches that
        /// exception and rethrows it on every later access.
        /// </summary>
        static Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() => new DependencyBag());

	}
    #endregion ComponentHelper
}
