/*
 * Static accessors for the recipe editor's persisted options, kept under one fixed sub-key. All
 * values live under the user root, except the expanded-node map, which is under the user-project
 * root. Each getter checks that a value of the expected type is stored and otherwise returns a
 * built-in default, while each setter writes straight to the key. The key object is fetched
 * through CreateSubKey on every access rather than held in a field.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Options;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    static class OptionsHelper
    {
        #region CONSTANTS AND MEMBERS

        /// <summary>
        /// Sub-key name shared by both roots, which keeps these entries apart from other options
        /// stored there.
        /// </summary>
        const string SUB_KEY = "{4090AD03-4576-443b-8770-381F7080FA34}";

        const string STORAGE_TYPE = "StorageType";
        const string TOKEN_SEPARATOR = "TokenSeparator";
        const string FILE_PATH = "FilePath";
        const string FILE_EXTENSION = "FileExtension";
        const string COLUMN_LIST = "ColumnList";
        const string RECIPES_LIST_STYLE_FLAT = "FlatRecipeList";
        const string RECIPES_EXPANDED_NODES = "RecipesExpandedNodes";

        #endregion

        #region PROPERTIES

        public static uint StorageType
        {
            get
            {
                // Checking the type first avoids an invalid cast when a value of another type is
                // stored under this name. Without a stored value, the storage type defaults to 1.
                if (OptionKeyUser.HasValue(STORAGE_TYPE, typeof(uint))) return (uint)OptionKeyUser[STORAGE_TYPE];
                return 1;
            }
            set
            {
                // Any uint is stored as given, with no range check.
                OptionKeyUser[STORAGE_TYPE] = value;
            }
        }

        public static string TokenSeparator
        {
            get
            {
                if (OptionKeyUser.HasValue(TOKEN_SEPARATOR, typeof(string))) return (string)OptionKeyUser[TOKEN_SEPARATOR];
                return ":=";
            }
            set
            {
                OptionKeyUser[TOKEN_SEPARATOR] = value;
            }
        }
        public static string FileExtension
        {
            get
            {
                if (OptionKeyUser.HasValue(FILE_EXTENSION, typeof(string))) return (string)OptionKeyUser[FILE_EXTENSION];
                return ".txtrecipe";
            }
            set
            {
                OptionKeyUser[FILE_EXTENSION] = value;
            }
        }

        public static string FilePath
        {
            get
            {
                if (OptionKeyUser.HasValue(FILE_PATH, typeof(string))) return (string)OptionKeyUser[FILE_PATH];
                return "";
            }
            set
            {
                OptionKeyUser[FILE_PATH] = value;
            }
        }
        public static string ColumnList
        {
            get
            {
                if (OptionKeyUser.HasValue(COLUMN_LIST, typeof(string))) return (string)OptionKeyUser[COLUMN_LIST];
                return "0|1";
            }
            set
            {
                OptionKeyUser[COLUMN_LIST] = value;
            }
        }

        public static bool UseFlatRecipeList
        {
            get
            {
                // A missing or non-bool value counts as true, so the flat list is the default.
                // Otherwise the stored bool decides.
                return !OptionKeyUser.HasValue(RECIPES_LIST_STYLE_FLAT, typeof(bool)) ||
                    (bool)OptionKeyUser[RECIPES_LIST_STYLE_FLAT];
            }
            set
            {
                OptionKeyUser[RECIPES_LIST_STYLE_FLAT] = value;
            }
        }

        public static Dictionary<Guid, string> RecipeListExpandedNodes
        {
            get
            {
                // Unlike the other getters this one has no default, so callers must handle null
                // when nothing has been stored.
                if (OptionKeyUserProject.HasValue(RECIPES_EXPANDED_NODES, typeof(Dictionary<Guid, string>)))
                    return (Dictionary<Guid, string>)OptionKeyUserProject[RECIPES_EXPANDED_NODES];
                return null;
            }
            set
            {
                // Written under the UserProject root, unlike the other options, which use the User
                // root.
                OptionKeyUserProject[RECIPES_EXPANDED_NODES] = value;
            }
        }

        static IOptionKey OptionKeyUser
        {
            get
            {
                return APEnvironment.OptionStorage.GetRootKey(OptionRoot.User).CreateSubKey(SUB_KEY);
            }
        }

        static IOptionKey OptionKeyUserProject
        {
            get
            {
                return APEnvironment.OptionStorage.GetRootKey(OptionRoot.UserProject).CreateSubKey(SUB_KEY);
            }
        }

        #endregion
    }
}
