using System;
using System.Diagnostics;
using System.Drawing;
using PELTELOR.ElreVia;
using PELTELOR.ElreVia.Commands;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.ObjectManagerUtilities;
using PELTELOR.ElreVia.RecipeManObject;
using PELTELOR.ElreVia.RecipeMan;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.RecipeManEditor
{
/// <summary>
/// Helper methods and properties shared by the recipe commands.
/// </summary>
public abstract class CommandHelper
{
    #region Static methods

    /// <summary>
    /// Find a recipe with a given name in the given recipe list.
    /// </summary>
    /// <param name="recipes">The recipes to search in for the the recipe.</param>
    /// <param name="stName">The name of the recipe to find.</param>
    /// <returns>
    /// null, if there wasn't any with the given name.
    /// The found recipe with the given name else.
    /// </returns>
    public static IRecipe FindRecipeByName(IRecipeList recipes, string stName)
    {
        Debug.Assert(recipes != null);
        Debug.Assert(stName != null);

        // The first recipe with an exactly matching name wins; the comparison is case-sensitive.
        foreach (IRecipe target in recipes)
        {
            if (target.Name == stName)
            {
                return target;
            }
        }
        return null;
    }
    /// <summary>
    /// Gets the recipe definition for the given recipe path, but is batch specific,
    /// so it has two more paramters (the recipe defintion path and the batch command to call).
    /// </summary>
    /// <param name="stRecipeDefPath">The recipe definition path.</param>
    /// <param name="batchCommand">The batchcomand to call the method.</param>
    /// <returns>the guid of the recipe definition.</returns>
    /// <exception cref="BatchExecutionException">
    /// If there wasn't any recipe definition found.
    /// </exception>
    public static Guid GetRecipeDefinition(string stRecipeDefPath, string[] batchCommand)
    {
        #region pre-condition testing

        Debug.Assert(stRecipeDefPath != null, "stRecipeDefPath != null");

        // Path lookup is done only in the primary project, so a batch call without one fails
        // early.
        if (APEnvironment.Engine.Projects.PrimaryProject == null)
        {
            throw new BatchExecutionException(batchCommand, Strings.PrimaryProjectNecessary);
        }

        #endregion

        // A path like "A.B.C" becomes the segments A, B, C; empty segments from doubled or
        // trailing dots are dropped.
        string[] pathSegments = stRecipeDefPath.Split(
            new char[] { '.' },
            StringSplitOptions.RemoveEmptyEntries
        );
        Guid[] recipeDefIDs = APEnvironment.ObjectMgr.GetAllObjects(
            APEnvironment.Engine.Projects.PrimaryProject.Handle,
            pathSegments
        );
        // Exactly one match is required; none or several both throw, so an ambiguous path is never
        // resolved silently.
        if (recipeDefIDs.Length == 0)
        {
            throw new BatchExecutionException(
                batchCommand,
                string.Format(Strings.RecipeDefinitionNotFound, stRecipeDefPath)
            );
        }
        else if (recipeDefIDs.Length > 1)
        {
            throw new BatchExecutionException(
                batchCommand,
                string.Format(Strings.RecipeDefinitionAmbigous, stRecipeDefPath)
            );
        }
        return recipeDefIDs[0];
    }

    /// <summary>
    /// Get the available variables, or the available childs or siblings, when the selected line
    /// is a leaf or a node, or when the "Add Node..." is selected on a HorizontalBaseDefinition.
    /// </summary>
    /// <param name="bFindChilds">If is true, find the available childs,
    /// else find available siblings.</param>
    /// <returns>the available variables, the available childs or siblings.</returns>
    public static string[] GetAvailableChildsOrSiblings(bool bFindChilds)
    {
        #region pre-condition testing
        string[] noResults = new string[0];

        ITreeTableNode selectedTreeTableNodeInView
            = RecipeEdInFront.SelectedTreeTableNodeInView;
        if (selectedTreeTableNodeInView is BaseRecipeDefinitionNode)
        {
            BaseRecipeDefinitionNode recipedefinitionSelected
                = selectedTreeTableNodeInView as BaseRecipeDefinitionNode;

            // Empty placeholder rows have no variable path, so nothing is offered for them.
            if (recipedefinitionSelected.IsEmptyNode)
            {
                return noResults;
            }
            AddVariableHelper addVariableHelper
                = new AddVariableHelper(RecipeEdInFront, null);
            addVariableHelper.StructuredView = true;
            addVariableHelper.UseLengthyOperation = false;
            IRecipeDefinitionObject recipeDef
                = RecipeEdInFront.GetImplementationObject(false);
            //Find the path, where we have to start our search for
            //possible variable names
            string stPath;
            if (bFindChilds)
            {
                stPath = recipedefinitionSelected.VariablePathToNode;
                if (recipedefinitionSelected is HorizontalRecipeDefinitionNode)
                {
                    // never childs in horizontal recipe
                    return new string[0];
                }
            }
            else
            {
                //When Siblings are found, the path has to be cut so that the
                //current selected line is on the same stage
                stPath = recipedefinitionSelected.VariablePathToNode;
                // With a null path iCut stays -1, which is treated like a top-level node.
                int iCut = -1;
                if (stPath != null)
                {
                    iCut = stPath.LastIndexOf('.');
                }
                if (iCut == -1)
                {
                    //We are at the stage 0
                    return new string[0];
                }
                // Drops the last segment, e.g. "a.b.c" becomes "a.b", so the search starts at the
                // parent.
                stPath = stPath.Substring(0, iCut);
            }
            //Find the childs/siblings...
            //The returned array consists of every available variable as a fullpath starting from the start variable AND includes empty strings "" with the 
            //number of "." from start variable
            string[] availableChilds;
            if ((recipedefinitionSelected.NodeType == StructuredNodeType.Structure && !bFindChilds) ||
                (recipedefinitionSelected.NodeType == StructuredNodeType.Array && bFindChilds))
            {
                // siblings for children of a structure or childs for an array: return all components
                // of an array or all element of a structure
                availableChilds = addVariableHelper.FindAvailableChilds(
                    recipeDef,
                    stPath,
                    RecipeEdInFront.ObjectGuid,
                    true);
            }
            else
            {
                // childs for children of an array or siblings of a structure element: return
                // all (childs of) components of all (childs of this) arrays and all (childs of) structure elements of all (childs of this) structures
                availableChilds = addVariableHelper.FindAvailableChilds(
                    recipeDef,
                    stPath,
                    RecipeEdInFront.ObjectGuid,
                    false);
            }

            if (availableChilds.Length != 0)
            {
                if (recipedefinitionSelected.NodeType == StructuredNodeType.Array)
                {
                    if (bFindChilds)
                    {
                        //gebe alle Elemente des Arrays zurück
                        for (int i=0; i < availableChilds.Length; i++)
                        {
                            string st = availableChilds[i];
                            // Keeps only the last segment, e.g. "a.arr[2]" becomes "arr[2]"; with
                            // no dot the whole string remains.
                            availableChilds[i] = st.Substring(st.LastIndexOf(".") + 1);
                        }
                        return availableChilds;
                    }
                }
                if (recipedefinitionSelected.NodeType == StructuredNodeType.Array && !bFindChilds)
                {
                    //gebe wie üblich nur die übereinstimmenden Geschwister zurück
                    System.Collections.Generic.List<string> sibblingsTemp
                        = new System.Collections.Generic.List<string>();
                    for (int i = 0; i < availableChilds.Length; i++)
                    {
                        string st = availableChilds[i];
                        //wir wollen in diesem Schritt alle ohne die aktuellen
                        if (!st.StartsWith(recipedefinitionSelected.VariablePathToNode))
                        {
                            sibblingsTemp.Add(
                                st.Substring(st.LastIndexOf(".") + 1)
                            );
                        }
                    }
                    availableChilds = new string[sibblingsTemp.Count];
                    sibblingsTemp.CopyTo(availableChilds);
                    return availableChilds;
                }
                if (recipedefinitionSelected.NodeType == StructuredNodeType.Structure)
                {
                    if (bFindChilds)
                    {
                        //gebe alle Elemente der Struktur zurück
                        for (int i = 0; i < availableChilds.Length; i++)
                        {
                            string st = availableChilds[i];
                            availableChilds[i] = st.Substring(st.LastIndexOf(".") + 1);
                        }
                        return availableChilds;
                    }
                }
                if (recipedefinitionSelected.NodeType == StructuredNodeType.Structure && !bFindChilds)
                {
                    //gebe wie üblich nur die übereinstimmenden Geschwister zurück
                    System.Collections.Generic.List<string> sibblingsTemp
                        = new System.Collections.Generic.List<string>();
                    // Cuts at the last '[', e.g. "a.arr[3].x" gives "a.arr"; this throws if the
                    // path contains no '['.
                    string startString = recipedefinitionSelected.VariablePathToNode.Substring(
                        0,
                        recipedefinitionSelected.VariablePathToNode.LastIndexOf('[')
                    );
                    for (int i = 0; i < availableChilds.Length; i++)
                    {
                        string st = availableChilds[i];
                        // geschwister sind alle, die mit dem start_String (also hier nicht mehr die
                        // Array-Elemente, sonder der Arrayname) beginnen, aber nicht mit dem
                        // vollständigem Pfad (sind zwar gleich, aber nicht auf derselben Ebene)
                        if (st.StartsWith(startString) && !st.StartsWith(recipedefinitionSelected.VariablePathToNode))
                        {
                            sibblingsTemp.Add(
                                st.Substring(st.LastIndexOf(".") + 1)
                            );
                        }
                    }
                    availableChilds = new string[sibblingsTemp.Count];
                    sibblingsTemp.CopyTo(availableChilds);
                    return availableChilds;
                }

                // The +1 skips the dot after stPath, e.g. stPath "a.b" with "a.b.c.d" leaves
                // "c.d".
                int cutUntilHere = stPath.Length + 1; //this is too much, remove the first stPath
                System.Collections.Generic.List<string> availableChildsTemp
                    = new System.Collections.Generic.List<string>();
                for (int i = 0; i < availableChilds.Length; i++)
                {
                    string st = availableChilds[i];
                    // Entries no longer than the prefix, such as the empty strings in the result,
                    // are dropped.
                    if (st.Length > cutUntilHere)
                    {
                        //but not if it is an empty string!!!
                        availableChilds[i] = st.Substring(cutUntilHere);
                        availableChildsTemp.Add(availableChilds[i]);
                    }
                }
                availableChilds = new string[availableChildsTemp.Count];
                availableChildsTemp.CopyTo(availableChilds);
            }
            return availableChilds;
        }
        #endregion
        // Reached when nothing is selected or the selection is not a recipe definition node.
        return noResults;
    }
    /// <summary>
    /// Get the combined path of the selected line + the name of the variable, which was
    /// added from the AddVariables-dialog or when a new empty Line is inserted.
    /// </summary>
    /// <param name="bForNewChild">Flag which specifies if the line was a child or a sibling.
    /// </param>
    /// <param name="VarName">The variable name, which has been added
    /// or from the new inserted line.</param>
    /// <returns>The combined path (path + variablename), when no line is seleccted,
    /// own variablename is returned.</returns>
    public static string GetWholePathForNewChildOrSibling(bool bForNewChild, string VarName)
    {
        #region pre-condition testing
        string returnString = string.Empty;
        ITreeTableNode selectedTreeTableNodeInView
            = RecipeEdInFront.SelectedTreeTableNodeInView;
        if (selectedTreeTableNodeInView is BaseRecipeDefinitionNode)
        {
            BaseRecipeDefinitionNode selectedNode
                = (BaseRecipeDefinitionNode)selectedTreeTableNodeInView;
            if (bForNewChild)
            {
                // This might have been an "Insert Variable", which we wont support for structured view any more
                if (selectedNode.NodeType == StructuredNodeType.Array)
                {
                    //das Array ist gewählt, und nicht ein Element in ihm
                    //the array is selected, and not an element in it
                    returnString = selectedNode.VariablePathToNode;//this is the array variable

                    // Valid and enabled, when a child is available
                    string indexOfArray = VarName.Substring(VarName.IndexOf("["));
                    returnString += indexOfArray;
                }
                else
                {
                    returnString = selectedNode.VariablePathToNode;
                    returnString += ".";
                    returnString += VarName;
                }
            }
            else //for a sibbling
            {
                string st = selectedNode.VariablePathToNode;
                // An empty placeholder row has no path; like a top-level node it has no parent
                // path, so the name is returned unchanged.
                int iCut = st != null ? st.LastIndexOf('.') : -1;
                if (iCut == -1)
                {
                    //we are at the beginning
                    return VarName;
                }
                returnString = st.Substring(0, iCut);
                returnString += ".";
                returnString += VarName;
            }
        }
        #endregion
        // Empty when no recipe definition node is selected.
        return returnString;
    }
    #endregion // Static methods

    #region Static properties

    /// <summary>
    /// Load an icon from the resources.
    /// The name is filled out with namespace in front and .ico after
    /// </summary>
    public static Icon ResourceGetIcon(string stFilename)
    {
        // Names starting with "_3" are used as given; otherwise the resource namespace is prefixed
        // and ".ico" appended, e.g. "SaveRecipe" becomes
        // "PELTELOR.ElreVia.RecipeManEditor.Resources.SaveRecipe.ico".
        if (!stFilename.StartsWith("_3"))
        {
            stFilename = "PELTELOR.ElreVia.RecipeManEditor.Resources." + stFilename;
        }
        if (!stFilename.EndsWith(".ico"))
        {
            stFilename += ".ico";
        }
        return APEnvironment.Engine.ResourceManager.GetIcon(
            typeof(CommandHelper),
            stFilename
        );
    }

    #region Method extensions to deal with RecipeEditor

    /// <summary>
    /// Gets a <see cref="Boolean"/> value indication whether recipe editor commands are visible.
    /// </summary>
    /// <remarks>
    /// Basically this only means that there's a recipe definition editor open, but the details
    /// depend on the usage (context menu, toolbar &amp; main menu).
    /// </remarks>
    /// <value>
    /// True, if there's a recipe definition editor in front.
    /// </value>
    public static bool IsVisible(bool bContextMenu)
    {
        // Context menus follow the focused editor, menus and toolbars the editor in front, since
        // these may differ.
        return !bContextMenu && IsRecipeEdInFront
            || bContextMenu && IsFocusedRecipeEd;
    }

    /// <summary>
    /// Gets the frontmost recipe definition editor (or null, if there is no such editor).
    /// </summary>
    /// <value>
    /// The <see cref="RecipeDefinitionEditor"/> that is the one that has <see cref="IEditorView.IsInFront"/> true.
    /// Null, if there's no RecipeDefinitionEditor.
    /// </value>
    public static RecipeDefinitionEditor RecipeEdInFront
    {
        get
        {
            // Without a frame there is no editor, so null is returned instead of throwing.
            if (APEnvironment.Engine.Frame != null)
            {
                return APEnvironment.Engine.Frame.EditorViewInFront as RecipeDefinitionEditor;
            }
            else
            {
                return null;
            }
        }
    }
    /// <summary>
    /// Gets the RecipeDefinitionEditor that is the one that is displayed in the active view,
    /// or null, if there's no active view or it's not a RecipeDefinitionEditor.
    /// </summary>
    /// <value>
    /// The <see cref="RecipeDefinitionEditor"/> "recipe editor" that is the one
    /// that has <see cref="IFrame.ActiveView"/> true.
    /// </value>
    public static RecipeDefinitionEditor RecipeEdActiveView
    {
        get
        {
            if (APEnvironment.Engine.Frame != null)
            {
                return APEnvironment.Engine.Frame.ActiveView as RecipeDefinitionEditor;
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Gets a flag indicating wether the structured view is active.
    /// </summary>
    /// <value>
    /// True, when there is a recipe definition editor which shows structured view, false else.
    /// </value>
    public static bool RecipeEditorShowsStructuredView
    {
        get
        {
            RecipeDefinitionEditor editor = RecipeEdInFront;
            if (editor == null)
            {
                return false;
            }
            else
            {
                return editor.EditorShowsStructuredView;
            }
        }
    }
    /// <summary>
    /// Gets a flag indicating whether the recipe definition editor has a valid selection or not.
    /// Used to enabled changing variable type and deleting variables in recipes.
    /// Disable these commands when we have an <see cref="EmptyStructuredNode"/> as the selected row.
    /// </summary>
    /// <value>
    /// True, when the recipe definition editor has a valid selection, false else.
    /// </value>
    public static bool RecipeEditorInStructuredViewHasValidSelection
    {
        get
        {
            RecipeDefinitionEditor editor = RecipeEdInFront;
            if (editor == null)
            {
                return false;
            }
            else
            {
                return editor.IsAtLeastOneVariableNodeSelected;
            }
        }
    }
    /// <summary>
    /// Gets a flag indicating whether all nodes except the ones with a wrong (not upgradeable) data
    /// type are selected.
    /// Used to check if the "select all"-command should be enabled:
    /// If all nodes except the ones with a wrong data type are selected, we do not want
    /// to activate this command again, because this would only select the nodes with a wrong
    /// type again.
    /// </summary>
    /// <value>
    /// True, when all nodes (except the ones with a wrong data type) are selected,
    /// false else.
    /// </value>
    public static bool RecipeEditorInStructuredAllNodesAreSelected
    {
        get
        {
            RecipeDefinitionEditor editor = RecipeEdInFront;
            if (editor == null)
            {
                return false;
            }
            else
            {
                return editor.AllNodesAreSelected;
            }
        }
    }

    /// <summary>
    /// Gets a flag indicating whether there exist at least one recipe definition editor.
    /// </summary>
    /// <remarks>
    /// Compare this to the <see cref="Enabled"/> property of all the recipeEditor commands.
    /// </remarks>
    /// <value>
    /// True, if there exists a recipe definition editor, false else.
    /// </value>
    public static bool IsRecipeEdInFront
    {
        get
        {
            return RecipeEdInFront != null;
        }
    }
    /// <summary>
    /// Gets a flag indicating whether there exist at least one recipe definition editor,
    /// that's currently online.
    /// </summary>
    /// <value>
    /// True, if there exists a recipe definition editor, that's currently online, false else.
    /// </value>
    public static bool IsRecipeEdInFrontOnline
    {
        get
        {
            RecipeDefinitionEditor editor = RecipeEdInFront;
            if (editor == null)
            {
                return false;
            }
            else
            {
                return editor.IsOnline;
            }
        }
    }

    /// <summary>
    /// Gets the first item focused recipe definition editor.
    /// </summary>
    /// <remarks>
    /// Specs say to do so for commands that are supposed to have a tool bar button
    /// and a menu item in the context menu of the recipe definition editor.
    /// This way, the context-menu command can be executed for an editor that's not
    /// in front.
    /// </remarks>
    /// <value>
    /// The item focused recipe definition editor.
    /// </value>
    public static RecipeDefinitionEditor FocusedRecipeEd
    {
        get
        {
            return UIHelper.GetFirstFocusedUiElement<RecipeDefinitionEditor>();
        }
    }
    /// <summary>
    /// Gets a flag indicating whether there exist at least one item focused recipe definition editor.
    /// </summary>
    /// <value>
    /// True, if there exists an item focused recipe definition editor, false else.
    /// </value>
    public static bool IsFocusedRecipeEd
    {
        get
        {
            return FocusedRecipeEd != null;
        }
    }

    #endregion
    #endregion Static properties
}
}
