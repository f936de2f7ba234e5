using System;
using System.Reflection;

namespace PELTELOR.ElreVia.RecipeManEditor {
    using System.Diagnostics;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PELTELOR.ElreVia.RecipeManEditor.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、
        ///   すべての検索リソースの現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AddRecipeCommand_Description {
            get {
                return ResourceManager.GetString("AddRecipeCommand_Description", resourceCulture);
            }
        }
        
        internal static string AddRecipeCommand_Name {
            get {
                return ResourceManager.GetString("AddRecipeCommand_Name", resourceCulture);
            }
        }
        
        internal static string AddVariableCommand_Description {
            get {
                return ResourceManager.GetString("AddVariableCommand_Description", resourceCulture);
            }
        }
        
        internal static string AddVariableCommand_Name {
            get {
                return ResourceManager.GetString("AddVariableCommand_Name", resourceCulture);
            }
        }
        
        internal static string AddVariablesToRecipe {
            get {
                return ResourceManager.GetString("AddVariablesToRecipe", resourceCulture);
            }
        }
        
        internal static string AddVariablesToRecipeDefinition_Error {
            get {
                return ResourceManager.GetString("AddVariablesToRecipeDefinition_Error", resourceCulture);
            }
        }
        
        internal static string AddVariablesToRecipeDefinitionCommandDescription {
            get {
                return ResourceManager.GetString("AddVariablesToRecipeDefinitionCommandDescription", resourceCulture);
            }
        }
        
        internal static string AddVariablesToRecipeDefinitionCommandName {
            get {
                return ResourceManager.GetString("AddVariablesToRecipeDefinitionCommandName", resourceCulture);
            }
        }
        
        internal static string AutoSaveRecipes_Hover {
            get {
                return ResourceManager.GetString("AutoSaveRecipes_Hover", resourceCulture);
            }
        }
        
        internal static string Binary {
            get {
                return ResourceManager.GetString("Binary", resourceCulture);
            }
        }
        
        internal static string BuildingUpdateStructuredVariablesInformation {
            get {
                return ResourceManager.GetString("BuildingUpdateStructuredVariablesInformation", resourceCulture);
            }
        }
        
        internal static string ChangedRecipeDefinition_Message {
            get {
                return ResourceManager.GetString("ChangedRecipeDefinition_Message", resourceCulture);
            }
        }
        
        internal static string Comment {
            get {
                return ResourceManager.GetString("Comment", resourceCulture);
            }
        }
        
        internal static string CompareRecipes_Hover {
            get {
                return ResourceManager.GetString("CompareRecipes_Hover", resourceCulture);
            }
        }
        
        internal static string ContinueLoadAndWrite {
            get {
                return ResourceManager.GetString("ContinueLoadAndWrite", resourceCulture);
            }
        }
        
        internal static string ContinueReadAndSave {
            get {
                return ResourceManager.GetString("ContinueReadAndSave", resourceCulture);
            }
        }
        
        internal static string CreateEmptyRecipe {
            get {
                return ResourceManager.GetString("CreateEmptyRecipe", resourceCulture);
            }
        }
        
        internal static string CurVal {
            get {
                return ResourceManager.GetString("CurVal", resourceCulture);
            }
        }
        
        internal static string DiffAutoSaveRecipes {
            get {
                return ResourceManager.GetString("DiffAutoSaveRecipes", resourceCulture);
            }
        }
        
        internal static string DiffColumnList {
            get {
                return ResourceManager.GetString("DiffColumnList", resourceCulture);
            }
        }
        
        internal static string DiffComma {
            get {
                return ResourceManager.GetString("DiffComma", resourceCulture);
            }
        }
        
        internal static string DiffCompareRecipes {
            get {
                return ResourceManager.GetString("DiffCompareRecipes", resourceCulture);
            }
        }
        
        internal static string DiffFileExtension {
            get {
                return ResourceManager.GetString("DiffFileExtension", resourceCulture);
            }
        }
        
        internal static string DiffFilePath {
            get {
                return ResourceManager.GetString("DiffFilePath", resourceCulture);
            }
        }
        
        internal static string DiffLoadRecipeType {
            get {
                return ResourceManager.GetString("DiffLoadRecipeType", resourceCulture);
            }
        }
        
        internal static string DiffRecipesInPlc {
            get {
                return ResourceManager.GetString("DiffRecipesInPlc", resourceCulture);
            }
        }
        
        internal static string DiffSemicolon {
            get {
                return ResourceManager.GetString("DiffSemicolon", resourceCulture);
            }
        }
        
        internal static string DiffSettings {
            get {
                return ResourceManager.GetString("DiffSettings", resourceCulture);
            }
        }
        
        internal static string DiffSpace {
            get {
                return ResourceManager.GetString("DiffSpace", resourceCulture);
            }
        }
        
        internal static string DiffStorageType {
            get {
                return ResourceManager.GetString("DiffStorageType", resourceCulture);
            }
        }
        
        internal static string DiffTab {
            get {
                return ResourceManager.GetString("DiffTab", resourceCulture);
            }
        }
        
        internal static string DiffTokenSeparator {
            get {
                return ResourceManager.GetString("DiffTokenSeparator", resourceCulture);
            }
        }
        
        internal static string DiffWriteRecipeType {
            get {
                return ResourceManager.GetString("DiffWriteRecipeType", resourceCulture);
            }
        }
        
        internal static string FilePathNecessary_Error {
            get {
                return ResourceManager.GetString("FilePathNecessary_Error", resourceCulture);
            }
        }
        
        internal static string GeneralPageName {
            get {
                return ResourceManager.GetString("GeneralPageName", resourceCulture);
            }
        }
        
        internal static string Hints_Hover {
            get {
                return ResourceManager.GetString("Hints_Hover", resourceCulture);
            }
        }
        
        internal static string InsertManyVarsMightTakeLong {
            get {
                return ResourceManager.GetString("InsertManyVarsMightTakeLong", resourceCulture);
            }
        }
        
        internal static string InsertVariableCommand_Description {
            get {
                return ResourceManager.GetString("InsertVariableCommand_Description", resourceCulture);
            }
        }
        
        internal static string InsertVariableCommand_Name {
            get {
                return ResourceManager.GetString("InsertVariableCommand_Name", resourceCulture);
            }
        }
        
        internal static string InvalidExpression {
            get {
                return ResourceManager.GetString("InvalidExpression", resourceCulture);
            }
        }
        
        internal static string InvalidRecipeVariable_Message {
            get {
                return ResourceManager.GetString("InvalidRecipeVariable_Message", resourceCulture);
            }
        }
        
        internal static string InvalidType_Pattern {
            get {
                return ResourceManager.GetString("InvalidType_Pattern", resourceCulture);
            }
        }
        
        internal static string LoadRecipeCommand_Description {
            get {
                return ResourceManager.GetString("LoadRecipeCommand_Description", resourceCulture);
            }
        }
        
        internal static string LoadRecipeCommand_Name {
            get {
                return ResourceManager.GetString("LoadRecipeCommand_Name", resourceCulture);
            }
        }
        
        internal static string LoadType_ExactVariableList_Hover {
            get {
                return ResourceManager.GetString("LoadType_ExactVariableList_Hover", resourceCulture);
            }
        }
        
        internal static string LoadType_MatchingVariableNames_Hover {
            get {
                return ResourceManager.GetString("LoadType_MatchingVariableNames_Hover", resourceCulture);
            }
        }
        
        internal static string LoadTypeMatchingNames_Hover {
            get {
                return ResourceManager.GetString("LoadTypeMatchingNames_Hover", resourceCulture);
            }
        }
        
        internal static string LoadWriteModificationPreventingLoginWithoutChanges {
            get {
                return ResourceManager.GetString("LoadWriteModificationPreventingLoginWithoutChanges", resourceCulture);
            }
        }
        
        internal static string LoadWriteRecipeCommand_Description {
            get {
                return ResourceManager.GetString("LoadWriteRecipeCommand_Description", resourceCulture);
            }
        }
        
        internal static string LoadWriteRecipeCommand_Name {
            get {
                return ResourceManager.GetString("LoadWriteRecipeCommand_Name", resourceCulture);
            }
        }
        
        internal static string MaxVal {
            get {
                return ResourceManager.GetString("MaxVal", resourceCulture);
            }
        }
        
        internal static string MinVal {
            get {
                return ResourceManager.GetString("MinVal", resourceCulture);
            }
        }
        
        internal static string ModificationPreventingLoginWithoutChanges {
            get {
                return ResourceManager.GetString("ModificationPreventingLoginWithoutChanges", resourceCulture);
            }
        }
        
        internal static string ModificationsOnlyOnNewObjectPlugin {
            get {
                return ResourceManager.GetString("ModificationsOnlyOnNewObjectPlugin", resourceCulture);
            }
        }
        
        internal static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        internal static string NoRecipeDefinitionSpecified {
            get {
                return ResourceManager.GetString("NoRecipeDefinitionSpecified", resourceCulture);
            }
        }
        
        internal static string NoRecipeFilesFount_Error {
            get {
                return ResourceManager.GetString("NoRecipeFilesFount_Error", resourceCulture);
            }
        }
        
        internal static string OnlineChangeWarning {
            get {
                return ResourceManager.GetString("OnlineChangeWarning", resourceCulture);
            }
        }
        
        internal static string OverwriteOnDownload_Hover {
            get {
                return ResourceManager.GetString("OverwriteOnDownload_Hover", resourceCulture);
            }
        }
        
        internal static string PrimaryProjectNecessary {
            get {
                return ResourceManager.GetString("PrimaryProjectNecessary", resourceCulture);
            }
        }
        
        internal static string ProgramsInputAssistantCategorieName {
            get {
                return ResourceManager.GetString("ProgramsInputAssistantCategorieName", resourceCulture);
            }
        }
        
        internal static string ReadingFileInfo {
            get {
                return ResourceManager.GetString("ReadingFileInfo", resourceCulture);
            }
        }
        
        internal static string ReadRecipeCommand_Description {
            get {
                return ResourceManager.GetString("ReadRecipeCommand_Description", resourceCulture);
            }
        }
        
        internal static string ReadRecipeCommand_Name {
            get {
                return ResourceManager.GetString("ReadRecipeCommand_Name", resourceCulture);
            }
        }
        
        internal static string ReadSaveModificationPreventingLoginWithoutChanges {
            get {
                return ResourceManager.GetString("ReadSaveModificationPreventingLoginWithoutChanges", resourceCulture);
            }
        }
        
        internal static string ReadSaveRecipeCommand_Description {
            get {
                return ResourceManager.GetString("ReadSaveRecipeCommand_Description", resourceCulture);
            }
        }
        
        internal static string ReadSaveRecipeCommand_Name {
            get {
                return ResourceManager.GetString("ReadSaveRecipeCommand_Name", resourceCulture);
            }
        }
        
        internal static string RecipeAdded {
            get {
                return ResourceManager.GetString("RecipeAdded", resourceCulture);
            }
        }
        
        internal static string RecipeCannotBeAdded {
            get {
                return ResourceManager.GetString("RecipeCannotBeAdded", resourceCulture);
            }
        }
        
        internal static string RecipeCommandCategory_Description {
            get {
                return ResourceManager.GetString("RecipeCommandCategory_Description", resourceCulture);
            }
        }
        
        internal static string RecipeCommandCategory_Name {
            get {
                return ResourceManager.GetString("RecipeCommandCategory_Name", resourceCulture);
            }
        }
        
        internal static string RecipeDefinitionAmbigous {
            get {
                return ResourceManager.GetString("RecipeDefinitionAmbigous", resourceCulture);
            }
        }
        
        internal static string RecipeDefinitionEditor_Description {
            get {
                return ResourceManager.GetString("RecipeDefinitionEditor_Description", resourceCulture);
            }
        }
        
        internal static string RecipeDefinitionEditor_Name {
            get {
                return ResourceManager.GetString("RecipeDefinitionEditor_Name", resourceCulture);
            }
        }
        
        internal static string RecipeDefinitionNotFound {
            get {
                return ResourceManager.GetString("RecipeDefinitionNotFound", resourceCulture);
            }
        }
        
        internal static string RecipeManager_Name {
            get {
                return ResourceManager.GetString("RecipeManager_Name", resourceCulture);
            }
        }
        
        internal static string RecipeManagerEditor_Description {
            get {
                return ResourceManager.GetString("RecipeManagerEditor_Description", resourceCulture);
            }
        }
        
        internal static string RecipeManagerEditor_Name {
            get {
                return ResourceManager.GetString("RecipeManagerEditor_Name", resourceCulture);
            }
        }
        
        internal static string RecipeManColumnConfiguration_Error {
            get {
                return ResourceManager.GetString("RecipeManColumnConfiguration_Error", resourceCulture);
            }
        }
        
        internal static string RecipeManExtensionConfiguration_Error {
            get {
                return ResourceManager.GetString("RecipeManExtensionConfiguration_Error", resourceCulture);
            }
        }
        
        internal static string RecipeNameRequired {
            get {
                return ResourceManager.GetString("RecipeNameRequired", resourceCulture);
            }
        }
        
        internal static string RecipeRemoved {
            get {
                return ResourceManager.GetString("RecipeRemoved", resourceCulture);
            }
        }
        
        internal static string Recipes {
            get {
                return ResourceManager.GetString("Recipes", resourceCulture);
            }
        }
        
        internal static string Recipes_VariableDuplicate_Warning {
            get {
                return ResourceManager.GetString("Recipes_VariableDuplicate_Warning", resourceCulture);
            }
        }
        
        internal static string RecipesInPlc_Hover {
            get {
                return ResourceManager.GetString("RecipesInPlc_Hover", resourceCulture);
            }
        }
        
        internal static string RecipeVariableAddChildCommand_Description {
            get {
                return ResourceManager.GetString("RecipeVariableAddChildCommand_Description", resourceCulture);
            }
        }
        
        internal static string RecipeVariableAddChildCommand_Name {
            get {
                return ResourceManager.GetString("RecipeVariableAddChildCommand_Name", resourceCulture);
            }
        }
        
        internal static string RecipeVariableAddSiblingCommand_Description {
            get {
                return ResourceManager.GetString("RecipeVariableAddSiblingCommand_Description", resourceCulture);
            }
        }
        
        internal static string RecipeVariableAddSiblingCommand_Name {
            get {
                return ResourceManager.GetString("RecipeVariableAddSiblingCommand_Name", resourceCulture);
            }
        }
        
        internal static string RecipeVariableIdsNotUnique {
            get {
                return ResourceManager.GetString("RecipeVariableIdsNotUnique", resourceCulture);
            }
        }
        
        internal static string RecipeVariables {
            get {
                return ResourceManager.GetString("RecipeVariables", resourceCulture);
            }
        }
        
        internal static string RemoveRecipeCommand_Description {
            get {
                return ResourceManager.GetString("RemoveRecipeCommand_Description", resourceCulture);
            }
        }
        
        internal static string RemoveRecipeCommand_Name {
            get {
                return ResourceManager.GetString("RemoveRecipeCommand_Name", resourceCulture);
            }
        }
        
        internal static string RemoveVariableCommand_Description {
            get {
                return ResourceManager.GetString("RemoveVariableCommand_Description", resourceCulture);
            }
        }
        
        internal static string RemoveVariableCommand_Name {
            get {
                return ResourceManager.GetString("RemoveVariableCommand_Name", resourceCulture);
            }
        }
        
        internal static string SaveRecipeCommand_Description {
            get {
                return ResourceManager.GetString("SaveRecipeCommand_Description", resourceCulture);
            }
        }
        
        internal static string SaveRecipeCommand_Name {
            get {
                return ResourceManager.GetString("SaveRecipeCommand_Name", resourceCulture);
            }
        }
        
        internal static string SaveWithoutModification {
            get {
                return ResourceManager.GetString("SaveWithoutModification", resourceCulture);
            }
        }
        
        internal static string SelectDirectory {
            get {
                return ResourceManager.GetString("SelectDirectory", resourceCulture);
            }
        }
        
        internal static string StoragePageName {
            get {
                return ResourceManager.GetString("StoragePageName", resourceCulture);
            }
        }
        
        internal static string Textual {
            get {
                return ResourceManager.GetString("Textual", resourceCulture);
            }
        }
        
        internal static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
        
        internal static string UpdateAllVariablesCommand_Name {
            get {
                return ResourceManager.GetString("UpdateAllVariablesCommand_Name", resourceCulture);
            }
        }
        
        internal static string UpdateSelectedVariablesCommand_Name {
            get {
                return ResourceManager.GetString("UpdateSelectedVariablesCommand_Name", resourceCulture);
            }
        }
        
        internal static string UpdateStructuredVariablesCommand_Description {
            get {
                return ResourceManager.GetString("UpdateStructuredVariablesCommand_Description", resourceCulture);
            }
        }
        
        internal static string UpdateStructuredVariablesCommand_Name {
            get {
                return ResourceManager.GetString("UpdateStructuredVariablesCommand_Name", resourceCulture);
            }
        }
        
        internal static string UpdateStructuredVariablesDetailsTitleAdd {
            get {
                return ResourceManager.GetString("UpdateStructuredVariablesDetailsTitleAdd", resourceCulture);
            }
        }
        
        internal static string UpdateStructuredVariablesDetailsTitleRemove {
            get {
                return ResourceManager.GetString("UpdateStructuredVariablesDetailsTitleRemove", resourceCulture);
            }
        }
        
        internal static string UpdateVariablesInsert {
            get {
                return ResourceManager.GetString("UpdateVariablesInsert", resourceCulture);
            }
        }
        
        internal static string UpdateVariablesPreparations {
            get {
                return ResourceManager.GetString("UpdateVariablesPreparations", resourceCulture);
            }
        }
        
        internal static string UpdateVariablesRemove {
            get {
                return ResourceManager.GetString("UpdateVariablesRemove", resourceCulture);
            }
        }
        
        internal static string UploadRecipeFile {
            get {
                return ResourceManager.GetString("UploadRecipeFile", resourceCulture);
            }
        }
        
        internal static string UploadRecipeFileFinish {
            get {
                return ResourceManager.GetString("UploadRecipeFileFinish", resourceCulture);
            }
        }
        
        internal static string UploadRecipeFileInitialize {
            get {
                return ResourceManager.GetString("UploadRecipeFileInitialize", resourceCulture);
            }
        }
        
        internal static string UploadRecipesFromDeviceCommand_Description {
            get {
                return ResourceManager.GetString("UploadRecipesFromDeviceCommand_Description", resourceCulture);
            }
        }
        
        internal static string UploadRecipesFromDeviceCommand_Name {
            get {
                return ResourceManager.GetString("UploadRecipesFromDeviceCommand_Name", resourceCulture);
            }
        }
        
        internal static string UploadRecipesFromDeviceCommand_UpdateWarning {
            get {
                return ResourceManager.GetString("UploadRecipesFromDeviceCommand_UpdateWarning", resourceCulture);
            }
        }
        
        internal static string Variable {
            get {
                return ResourceManager.GetString("Variable", resourceCulture);
            }
        }
        
        internal static string Variables {
            get {
                return ResourceManager.GetString("Variables", resourceCulture);
            }
        }
        
        internal static string WriteRecipeCommand_Description {
            get {
                return ResourceManager.GetString("WriteRecipeCommand_Description", resourceCulture);
            }
        }
        
        internal static string WriteRecipeCommand_Name {
            get {
                return ResourceManager.GetString("WriteRecipeCommand_Name", resourceCulture);
            }
        }
        
        internal static string WriteWithoutModification {
            get {
                return ResourceManager.GetString("WriteWithoutModification", resourceCulture);
            }
        }
    }
}
