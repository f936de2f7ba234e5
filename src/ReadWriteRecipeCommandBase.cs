/*
 * Shared base for commands that transfer one recipe, usable from the recipe editor UI and as batch
 * commands. For interactive use, CreateBatchArguments may ask for confirmation and encodes the
 * selected recipe into a counted string array. ExecuteBatch parses such an array and passes the
 * values to Execute, which derived commands override. A null recipe definition path marks an
 * interactive call that acts on the editor in front; a dotted path makes the command look the
 * definition up in the primary project. Nested disposable helpers bracket the work, handling
 * online access ownership, temporary recipes, compound actions and editor update suspension.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.RecipeManObject;
using PELTELOR.ElreVia.Utilities;
using Objects=PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    public abstract class ReadWriteRecipeCommandBase
    {
        /// <summary>
        /// Result of the confirmation step. Cancel stops the command; the other two values become
        /// "false" or "true" in the last batch argument.
        /// </summary>
        protected enum ExecutionMode
        {
            Cancel = 0,
            Normally,
            WithoutModification,
        }

        public abstract string Name { get; }

        public abstract string Description { get; }

        public abstract bool Enabled { get; }

        /// <summary>
        /// Builds {count, definition path, recipe name, file path, mode}. The path stays null so
        /// the command later works on the editor in front, and the file slot is left null for
        /// derived classes to fill.
        /// </summary>
        public virtual string[] CreateBatchArguments() // must be overriden if the command needs parameters besides recipe definition path, recipe name, and file path
        {
            RecipeDefinitionEditor ed = CommandHelper.RecipeEdInFront;
            if (ed == null)
            {
                throw new Exception("Interactive call not allowed in this state");
            }

            // Confirmation runs before the selection check, so a cancelled prompt returns null
            // without inspecting the selection.
            ExecutionMode mode = CheckInteractiveExecutionMode();
            if (mode == ExecutionMode.Cancel)
            {
                return null;
            }

            string stRecipeDefPath = null; // refer to the editors visible recipe definition
            RecipeIdentificationAndLocation[] selectedRecipes = ed.SelectedRecipes;
            // Exactly one selected recipe is required, except for UploadRecipesFromDeviceCommand,
            // which may run with any number selected.
            if (selectedRecipes.Length != 1 && !(this is UploadRecipesFromDeviceCommand))
            {
                throw new Exception("Interactive call not allowed in this state");
            }

            // This fixed name is kept only when the selection count is not one, which the check
            // above permits just for UploadRecipesFromDeviceCommand. It still satisfies the
            // non-empty name rule in ParseArguments.
            string name = "DummyForUploadRecipesFromDeviceCommand";
            if (selectedRecipes.Length == 1)
            {
                name = ((IRecipeList2)ed.GetImplementationObject(false).Recipes).GetRecipeById(selectedRecipes[0].RecipeId).Name;
            }

            // Only ExecutionMode.Normally yields "false"; WithoutModification yields "true", which
            // ParseArguments reads back as withoutModifications.
            return new string[] { "5", stRecipeDefPath, name, null, mode == ExecutionMode.Normally ? "false" : "true" };
        }

        public virtual void AddedToUI() { }

        public void RemovedFromUI() { }

        public Guid Category 
        { 
            get 
            {
                return RecipeCommandCategory.Guid; 
            }
        }
        
        public virtual string ToolTipText 
        { 
            get 
            {
                return Description;
            }
        }

        public virtual Icon SmallIcon 
        { 
            get
            {
                return null;
            }
        }

        public virtual Icon LargeIcon 
        { 
            get 
            {
                return SmallIcon;
            }
        }

        /// <summary>
        /// Without a primary project the command is hidden. Otherwise, context-menu placement needs
        /// an active recipe editor view, and other placements need a recipe editor in front.
        /// </summary>
        public virtual bool IsVisible(bool bContextMenu) 
        { 
            if (APEnvironment.Engine.Projects.PrimaryProject == null)
            {
                return false; // commands directly or indirectly using APEnvironment.ObjectMgr must not be visible if there is no primary project
            }

            if (bContextMenu)
            {
                return CommandHelper.RecipeEdActiveView != null;
            }

            return CommandHelper.IsRecipeEdInFront;
        }

        /// <summary>
        /// Batch commands are addressed as "recipes" plus the derived token, e.g. {"recipes",
        /// "writerecipe"}. The same array labels every batch error thrown here.
        /// </summary>
        public virtual string[] BatchCommand { get { return new string[] { "recipes", BatchCommandToken }; } }

        /// <summary>
        /// Rejects null or empty input, then parses and forwards the values to Execute. A null
        /// arguments[1] makes the run interactive.
        /// </summary>
        public virtual void ExecuteBatch(string[] arguments)
        {
            #region Check
            if (arguments == null)
            {
                throw new ArgumentNullException("arguments");
            }
            if (arguments.Length < 1)
            {
                throw new BatchTooFewArgumentsException(BatchCommand, arguments.Length, 1);
            }
            #endregion
            #region Parse
            string stRecipeDefPath, stRecipe, stOptRecipeFile;
            bool withoutModifications;
            ParseArguments(arguments, out stRecipeDefPath, out stRecipe, out stOptRecipeFile, out withoutModifications);
            #endregion

            Execute(stRecipeDefPath, stRecipe, stOptRecipeFile, withoutModifications);
        }

        /// <summary>
        /// arguments[0] holds the declared count, which must equal the array length exactly. For
        /// example, {"3", "A.Defs", "R1"} parses with no file and withoutModifications false, while
        /// a "5" with only four entries throws too-few-arguments.
        /// </summary>
        private void ParseArguments(string[] arguments, out string stRecipeDefPath, out string stRecipe, out string stOptRecipeFile, out bool withoutModifications)
        {
            Debug.Assert(arguments != null, "arguments != null");
            Debug.Assert(arguments.Length >= 1);

            #region Check
            int count;
            if (!int.TryParse(arguments[0], out count))
            {
                throw new BatchWrongArgumentTypeException(BatchCommand, 0, "int");
            }
            if (arguments.Length < count)
            {
                throw new BatchTooFewArgumentsException(BatchCommand, arguments.Length, count);
            }
            if (arguments.Length > count)
            {
                throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, count);
            }            
            #endregion

            stRecipeDefPath = arguments[1];
            // The recipe name is required in every call; a null definition path is accepted and
            // means the editor in front.
            if (string.IsNullOrEmpty(arguments[2]))
            {
                throw new BatchExecutionException(BatchCommand, Strings.RecipeNameRequired);
            }
            stRecipe = arguments[2];
            if (count > 3)
            {
                stOptRecipeFile = arguments[3];
            }
            else
            {
                stOptRecipeFile = null;
            }
            if (count > 4)
            {
                // Only the exact lowercase string "true" sets the flag; any other text, including
                // "True", leaves it false.
                withoutModifications = arguments[4] == "true";
            }
            else
            {
                withoutModifications = false;
            }
        }

        /// <summary>
        /// Falls back to Normally when the command defines no confirmation, when recipes are not
        /// held in the PLC, or when the message service is not an IMessageService4. A prompt
        /// appears only when none of these applies.
        /// </summary>
        protected virtual ExecutionMode CheckInteractiveExecutionMode()
        {
            ConditionalExecutionInfoBase ci = ConditionalExecutionInteractively;

            if (ci == null)
            {
                return ExecutionMode.Normally;
            }
            
            if (!RecipesInPlc)
            {
                return ExecutionMode.Normally;
            }

            IMessageService4 msgSrv = APEnvironment.Engine.MessageService as IMessageService4;
            if (msgSrv != null)
            {
                return ci.Prompt(msgSrv);
            }
            return ExecutionMode.Normally;
        }

        #region Write, Read command helpers
        /// <summary>
        /// Interactive calls use the editor's online access and mark it not to be disposed. Batch
        /// calls create a fresh access, which the wrapper disposes at the end of its using block.
        /// </summary>
        private OnlineAccessWrapper GetOnlineAccess(string stOptRecipeDefPath)
        {
           if (stOptRecipeDefPath == null)
           {
               // Interactive call: use editors access
               return new OnlineAccessWrapper(Editor.OnlineAccess, false);
           }

           // Batch call: retrieve path recipe definition and access this
           IRecipeDefinitionObject2 rdo = GetRecipeDefinition(stOptRecipeDefPath);
           Debug.Assert(rdo != null, "rdo != null");
           return new OnlineAccessWrapper(rdo.CreateOnlineAccess(), true);
        }

        /// <summary>
        /// Pairs an online access with an ownership flag, so callers write the same using block
        /// whichever way the access was obtained.
        /// </summary>
        protected class OnlineAccessWrapper : IDisposable
        {
            private IRecipeDefinitionOnlineAccess _onlineAccess;
            private bool _bDoDispose;

            public OnlineAccessWrapper(IRecipeDefinitionOnlineAccess onlineAccess, bool bDispose)
            {
                Debug.Assert(onlineAccess != null);
                _onlineAccess = onlineAccess;
                _bDoDispose = bDispose;
            }
            public IRecipeDefinitionOnlineAccess OnlineAccess
            {
                get { return _onlineAccess; }
            }

            #region IDisposable Members

            public void Dispose()
            {
                if (_bDoDispose)
                {
                    _onlineAccess.Dispose();
                }
            }

            #endregion
        }

        /// <summary>
        /// The path is split on dots with empty parts dropped, so "App..Recipes." looks up {"App",
        /// "Recipes"}. No match, more than one match, or a match that is not a recipe definition
        /// each throw a BatchExecutionException.
        /// </summary>
        protected IRecipeDefinitionObject2 GetRecipeDefinition(string stRecipeDefPath)
        {
            Debug.Assert(stRecipeDefPath != null, "stRecipeDefPath != null");
            if (APEnvironment.Engine.Projects.PrimaryProject == null)
            {
                throw new BatchExecutionException(BatchCommand, Strings.PrimaryProjectNecessary);
            }

            string[] pathArr = stRecipeDefPath.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            Guid[] guids = APEnvironment.ObjectMgr.GetAllObjects(APEnvironment.Engine.Projects.PrimaryProject.Handle, pathArr);
            if (guids.Length == 0)
            {
                throw new BatchExecutionException(BatchCommand, string.Format(Strings.RecipeDefinitionNotFound, stRecipeDefPath));
            }
            else if (guids.Length > 1)
            {
                throw new BatchExecutionException(BatchCommand, string.Format(Strings.RecipeDefinitionAmbigous, stRecipeDefPath));
            }

            IRecipeDefinitionObject2 rdo = APEnvironment.ObjectMgr.GetObjectToRead(
                     APEnvironment.Engine.Projects.PrimaryProject.Handle, guids[0]).Object as IRecipeDefinitionObject2;
            #region check
            if (rdo == null)
            {
                throw new BatchExecutionException(BatchCommand, string.Format(Strings.NoRecipeDefinitionSpecified, stRecipeDefPath));
            }
            #endregion
            return rdo;
        }

        protected IRecipeDefinitionObject2 GetRecipeDefinitionInteractiveOrNot(string stOptRecipeDefPath)
        {
            if (stOptRecipeDefPath == null)
            {
                // interactive call
                return (IRecipeDefinitionObject2)Editor.GetImplementationObject(false);
            }

            // batch call
            return GetRecipeDefinition(stOptRecipeDefPath);
        }

        protected void CheckForInvalidTypes(string stOptRecipeDefPath)
        {
            IRecipeDefinitionObject2 rdo = GetRecipeDefinitionInteractiveOrNot(stOptRecipeDefPath);
            Debug.Assert(rdo != null, "rdo != null");
            Utilities.CheckForInvalidTypes(rdo);
        }

        /// <summary>
        /// Every helper reads this property afresh, so it follows whichever recipe editor is in
        /// front at that moment.
        /// </summary>
        protected virtual RecipeDefinitionEditor Editor
        {
            get { return CommandHelper.RecipeEdInFront; }
        }

        protected virtual void Execute(string stRecipeDefPath, string stRecipe, string stFilePath, bool withoutModifications)
        {
            // Empty. Has to be overriden
        }

        protected bool OneRecipeSelected
        {
            get
            {
                RecipeDefinitionEditor ed = Editor;
                if (ed == null)
                {
                    return false;
                }
                return ed.SelectedRecipes.Length == 1;
            }
        }

        /// <summary>
        /// With no application frame the command counts as batch-driven and is always enabled; with
        /// a frame, exactly one recipe must be selected in the editor.
        /// </summary>
        protected bool EnabledNonInteractiveOrOneRecipeSelected
        {
            get
            {
                if (APEnvironment.Engine.Frame == null)
                {
                    // non interactive call
                    return true;
                }
                return OneRecipeSelected;
            }
        }

        /// <summary>
        /// The whole class follows this rule: a null definition path means the editor in front, and
        /// any other string is a batch path.
        /// </summary>
        protected bool InteractiveCall(string stRecipeDefPath)
        {
            return stRecipeDefPath == null;
        }        

        /// <summary>
        /// Inspects the object that owns the editor's recipe definition. If that owner is not an
        /// IRecipeManObject3, the property reports true, so the confirmation prompt is still shown.
        /// </summary>
        protected bool RecipesInPlc
        {
            get
            {
                Debug.Assert(Editor != null, "Editor != null");
                IRecipeDefinitionObject rdo = Editor.GetImplementationObject(false);
                Debug.Assert(rdo != null, "rdo != null");
                Debug.Assert(rdo.MetaObject != null, "rdo.MetaObject != null");
                IRecipeManObject3 rmo = APEnvironment.ObjectMgr.GetObjectToRead(
                    rdo.MetaObject.ProjectHandle, rdo.MetaObject.ParentObjectGuid).Object as IRecipeManObject3;
                if (rmo == null)
                {
                    return true;
                }
                return rmo.RecipesInPlc;
            }
        }

        /// <summary>
        /// Saves the editor before writing. The showError flag is true only for batch calls. A
        /// RecipeOperationCanceledException ends the command quietly, while other exceptions
        /// propagate.
        /// </summary>
        protected void WriteRecipe(string stRecipeDefPath, string stRecipe)
        {
            try
            {
                if (Editor != null)
                {
                    Editor.Save(true);
                }
                // write to device
                using (OnlineAccessWrapper wrapper = GetOnlineAccess(stRecipeDefPath))
                {
                    Debug.Assert(wrapper != null);
                    bool showError = !InteractiveCall(stRecipeDefPath);
                    wrapper.OnlineAccess.WriteRecipe(stRecipe, 3 * 1000, showError);
                }
            }
            catch (RecipeOperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Unlike WriteRecipe, this does not save first and does not catch cancellations. The
        /// editor is passed only on interactive calls; batch reads pass null.
        /// </summary>
        protected void ReadRecipe(string stRecipeDefPath, string stRecipe)
        {
            using (OnlineAccessWrapper wrapper = GetOnlineAccess(stRecipeDefPath))
            {
                Debug.Assert(wrapper != null);
                IRecipeDefinitionEditor ed = InteractiveCall(stRecipeDefPath) ? Editor : null;
                wrapper.OnlineAccess.ReadToRecipe(stRecipe, 3 * 1000, ed);
            }
        }

        #region Conditional Execution
        /// <summary>
        /// Null by default, meaning no confirmation; derived commands return a prompt description
        /// to be asked before an interactive run.
        /// </summary>
        protected virtual ConditionalExecutionInfoBase ConditionalExecutionInteractively
        {
            get { return null; }
        }

        /// <summary>
        /// Holds the prompt text and the message key handed to the message service; subclasses turn
        /// the user's answer into an ExecutionMode.
        /// </summary>
        protected abstract class ConditionalExecutionInfoBase
        {
            internal ConditionalExecutionInfoBase(string msg, string msgKey)
            {
                Debug.Assert(msg != null, "msg != null");
                Debug.Assert(msgKey != null, "msgKey != null");
                _message = msg;
                _messageKey = msgKey;
            }
            private string _messageKey;
            private string _message;
            protected string Message { get { return _message; } }
            protected string MessageKey { get { return _messageKey; } }
            internal abstract ExecutionMode Prompt(IMessageService4 msgSrv);
        }

        protected class ConditionalExecutionInfoPromptContinueCancel : ConditionalExecutionInfoBase
        {
            internal ConditionalExecutionInfoPromptContinueCancel(string msg, string msgKey) : base(msg, msgKey) { }
            internal override ExecutionMode Prompt(IMessageService4 msgSrv)
            {
                Debug.Assert(msgSrv != null, "msgSrv != null");
                // Yes is the default answer; any other result maps to Cancel.
                if (msgSrv.Prompt(Message, PromptChoice.YesNo, PromptResult.Yes, MessageKey) != PromptResult.Yes)
                {
                    return ExecutionMode.Cancel;
                }
                return ExecutionMode.Normally;
            }
        }

        /// <summary>
        /// One choice in a multiple-choice prompt: the text shown and the mode returned when it is
        /// picked.
        /// </summary>
        protected class TextAndExecutionMode
        {
            internal TextAndExecutionMode(string text, ExecutionMode mode)
            {
                Text = text;
                Mode = mode;
            }
            internal string Text;
            internal ExecutionMode Mode;
        }

        protected class ConditionalExecutionInfoOptions : ConditionalExecutionInfoBase
        {
            internal ConditionalExecutionInfoOptions(string msg, string msgKey, TextAndExecutionMode[] options, int defaultIndex) : base(msg, msgKey)
            {
                Debug.Assert(options != null, "options != null");
                _options = options;
                _defaultIndex = defaultIndex;
            }
            private TextAndExecutionMode[] _options;
            private int _defaultIndex;
            private string[] Options
            {
                get
                {
                    // Texts are taken in the order of _options, so the index the prompt returns
                    // maps straight back through ModeFromResult.
                    return Fun.ToArr(Fun.Map<TextAndExecutionMode, string>(arg => arg.Text, _options));
                }
            }

            private ExecutionMode ModeFromResult(int result)
            {
                return _options[result].Mode;
            }
            internal override ExecutionMode Prompt(IMessageService4 msgSrv)
            {
                Debug.Assert(msgSrv != null, "msgSrv != null");
                int result = msgSrv.MultipleChoicePrompt(Message, Options, _defaultIndex, true, MessageKey);
                // A negative result counts as cancel. For example, options {Continue→Normally,
                // Keep→WithoutModification} with a returned 1 give WithoutModification.
                if (result < 0)
                {
                    return ExecutionMode.Cancel;
                }
                return ModeFromResult(result);
            }
        }

        /// <summary>
        /// Supplies the recipe name to work on: either the given one, or a newly created temporary
        /// recipe that Dispose removes again. Creation and removal each build a new access, through
        /// the editor for interactive calls and through the project object otherwise.
        /// </summary>
        protected class OptionalTemporaryRecipe : IDisposable
        {
            internal OptionalTemporaryRecipe(bool createTemp, string orgRecipeName, string optRecipeDefPath, ReadWriteRecipeCommandBase caller)
            {
                Debug.Assert(caller != null, "caller != null");
                // The original name is required even when a temporary recipe is created in its
                // place.
                if (orgRecipeName == null)
                {
                    throw new ArgumentNullException("orgRecipeName");
                }
                _optRecipeDefPath = optRecipeDefPath;
                _caller = caller;
                if (createTemp)
                {
                    _recipeName = CreateTempRecipe();
                    _recipeCreated = true;
                }
                else
                {
                    _recipeName = orgRecipeName;
                }
            }
            private string _recipeName;
            private ReadWriteRecipeCommandBase _caller;
            private bool _recipeCreated;
            private string _optRecipeDefPath;
            private string CreateTempRecipe()
            {
                IRecipesAccess acc = CreateAccess();
                Debug.Assert(acc != null, "acc != null");
                string name = UniqueRecipeName(acc);
                acc.CreateRecipe(name);
                return name;
            }
            private void RemoveTempRecipe()
            {
                IRecipesAccess acc = CreateAccess();
                Debug.Assert(acc != null, "acc != null");
                acc.RemoveRecipe(_recipeName);
            }

            /// <summary>
            /// The lambda reads uniqueName on each check, so the names tried are "TempRecipe", then
            /// "TempRecipe_0", "TempRecipe_1" and so on. With the first two taken, the result is
            /// "TempRecipe_1".
            /// </summary>
            private string UniqueRecipeName(IRecipesAccess acc)
            {
                Debug.Assert(acc != null, "acc != null");
                string uniqueName = "TempRecipe";
                int i = 0;
                while (Fun.Exists<string>(acc.AvailableRecipes, name => name == uniqueName))
                {
                    uniqueName = string.Format("TempRecipe_{0}", i++);
                }
                return uniqueName;
            }

            /// <summary>
            /// An interactive call with no editor in front throws instead of falling back to a
            /// batch lookup.
            /// </summary>
            private IRecipesAccess CreateAccess()
            {
                if (_caller.InteractiveCall(_optRecipeDefPath))
                {
                    if (_caller.Editor == null)
                    {
                        throw new ArgumentException("Missing recipes editor or wrong batch argument", "_optRecipeDefPath");
                    }
                    return new EditorAccess(_caller.Editor);
                }
                IRecipeDefinitionObject rdo = _caller.GetRecipeDefinition(_optRecipeDefPath);
                Debug.Assert(rdo != null, "rdo != null");
                return new ObjectAccess(rdo.MetaObject.ProjectHandle, rdo.MetaObject.ObjectGuid);
            }

            /// <summary>
            /// Works on the recipe definition through the object manager, using the project handle
            /// and object GUID, and fetches the object again on every call.
            /// </summary>
            private class ObjectAccess : IRecipesAccess
            {
                private int _projectHandle;
                private Guid _objectGuid;

                internal ObjectAccess(int projectHandle, Guid objectGuid)
                {
                    _projectHandle = projectHandle;
                    _objectGuid = objectGuid;
                }

                #region IRecipesAccess Members

                public System.Collections.Generic.IEnumerable<string> AvailableRecipes
                {
                    get
                    {
                        IRecipeDefinitionObject rdo = Get(false);
                        // Returns a list of names copied at call time, so later changes to the
                        // recipes do not appear in it.
                        System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>(rdo.Recipes.Count);
                        foreach (IRecipe recipe in rdo.Recipes)
                        {
                            names.Add(recipe.Name);
                        }
                        return names;
                    }
                }

                public void CreateRecipe(string name)
                {
                    IRecipeDefinitionObject rdo = Get(true);
                    try
                    {
                        rdo.Recipes.Add(rdo.CreateRecipe(name));
                    }
                    finally
                    {
                        // SetObject runs in finally, so the object fetched for modification is
                        // handed back even if creating or adding the recipe throws.
                        APEnvironment.ObjectMgr.SetObject(rdo.MetaObject, true, null);
                    }
                }

                public void RemoveRecipe(string name)
                {
                    IRecipeDefinitionObject rdo = Get(true);
                    try
                    {
                        // Only the first recipe with a matching name is removed. If no recipe
                        // matches, the recipes stay unchanged but the object is still written
                        // back.
                        for (int i = 0; i < rdo.Recipes.Count; i++)
                        {
                            if (rdo.Recipes[i].Name == name)
                            {
                                rdo.Recipes.Remove(rdo.Recipes[i]);
                                break;
                            }
                        }
                    }
                    finally
                    {
                        APEnvironment.ObjectMgr.SetObject(rdo.MetaObject, true, null);
                    }
                }


                /// <summary>
                /// toModify selects a fetch for modification rather than a read-only fetch.
                /// CreateRecipe and RemoveRecipe use it and then write the object back with
                /// SetObject.
                /// </summary>
                private IRecipeDefinitionObject Get(bool toModify)
                {
                    if (toModify)
                    {
                        return (IRecipeDefinitionObject)APEnvironment.ObjectMgr.GetObjectToModify(_projectHandle, _objectGuid).Object;
                    }
                    else
                    {
                        return (IRecipeDefinitionObject)APEnvironment.ObjectMgr.GetObjectToRead(_projectHandle, _objectGuid).Object;
                    }
                }

                #endregion
            }

            /// <summary>
            /// Routes the same three operations through the open recipe editor instead of the
            /// object manager.
            /// </summary>
            private class EditorAccess : IRecipesAccess
            {
                private RecipeDefinitionEditor _ed;
                internal EditorAccess(RecipeDefinitionEditor ed)
                {
                    Debug.Assert(ed != null, "ed != null");
                    _ed = ed;
                }

                #region IRecipesAccess Members

                public System.Collections.Generic.IEnumerable<string> AvailableRecipes
                {
                    get
                    {
                        return Fun.Map<ExistingRecipeInformation, string>(arg => arg.Recipe.Name, _ed.GetAvailableRecipes());
                    }
                }

                public void CreateRecipe(string name)
                {
                    Debug.Assert(name != null, "name != null");
                    _ed.AddRecipe(name, null);
                }

                public void RemoveRecipe(string name)
                {
                    Debug.Assert(name != null, "name != null");
                    _ed.RemoveRecipeByName(name);
                }

                #endregion
            }
            private interface IRecipesAccess
            {
                System.Collections.Generic.IEnumerable<string> AvailableRecipes { get; }
                void CreateRecipe(string name);
                void RemoveRecipe(string name);
            }

            internal string RecipeName
            {
                get { return _recipeName; }
            }

            #region IDisposable Members

            /// <summary>
            /// Removes the recipe only when this instance created it; a caller-supplied name is
            /// never deleted.
            /// </summary>
            public void Dispose()
            {
                if (_recipeCreated)
                {
                    RemoveTempRecipe();
                }
            }

            #endregion
        }
        #endregion
        #region BeginUpdate, Compound Action
        /// <summary>
        /// Opens a compound action named "RecipesAction" on the editor for interactive calls only
        /// and closes it in Dispose. For batch calls, or with no editor in front, both steps do
        /// nothing.
        /// </summary>
        protected class CompoundActionIfNecessary : IDisposable
        {
            internal CompoundActionIfNecessary(ReadWriteRecipeCommandBase caller, string stRecipeDefPath)
            {
                Debug.Assert(caller != null, "caller != null");
                if (caller.InteractiveCall(stRecipeDefPath))
                {
                    _ed = caller.Editor;
                }
                if (_ed != null)
                {
                    _ed.BeginCompoundAction("RecipesAction");
                }
            }

            #region IDisposable Members

            private RecipeDefinitionEditor _ed;
            public void Dispose()
            {
                if (_ed != null)
                {
                    _ed.EndCompoundAction();
                }
            }

            #endregion
        }
        /// <summary>
        /// Brackets the work with BeginUpdate and EndUpdate on the given editor. A null editor
        /// makes both calls do nothing, so batch runs can use the same using block.
        /// </summary>
        protected class BeginUpdateEndUpdateAssignerIfEditor : IDisposable
        {
            internal BeginUpdateEndUpdateAssignerIfEditor(RecipeDefinitionEditor optEd)
            {
                _ed = optEd;
                if (_ed != null)
                {
                    _ed.BeginUpdate();
                }
            }

            #region IDisposable Members
            private RecipeDefinitionEditor _ed;
            public void Dispose()
            {
                if (_ed != null)
                {
                    _ed.EndUpdate();
                }
            }
            #endregion
        }
        #endregion
        /// <summary>
        /// Second word of BatchCommand; each derived command supplies its own token.
        /// </summary>
        protected abstract string BatchCommandToken { get; }
        #endregion
    }
}
