/*
 * Static helpers for the recipe manager editor: finding the recipe manager under an application
 * and climbing the object tree to a parent application or device, checking online state, resolving
 * enum and alias types through a precompile context, reading subrange borders, setting array
 * indices in variable names to 0, warning about unresolved or duplicate variables in a recipe
 * definition, and validating or escaping names. Object lookups go through the object manager by
 * project handle and GUID, and warnings go to the message storage under the recipe message
 * category.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Text;
using PELTELOR.ElreVia.RecipeManObject;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.LanguageModelUtilities;

namespace PELTELOR.ElreVia.RecipeManEditor
{
   /// <summary>
   /// Class to hold utility functions
   /// </summary>
   public static class Utilities
   {
      /// <summary>
      /// Returns the first direct child of the application whose object type implements
      /// IRecipeManObject, or Guid.Empty when none does; only one level below the application is
      /// searched.
      /// </summary>
      internal static Guid FindRecipeManager(int nProjectHandle, Guid gdApplication)
      {
         IMetaObjectStub moApp = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, gdApplication);
         Debug.Assert(moApp != null);

         foreach (Guid gd in moApp.SubObjectGuids)
         {
            IMetaObjectStub moSub = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, gd);
            if (typeof(IRecipeManObject).IsAssignableFrom(moSub.ObjectType))
            {
               return gd;
            }
         }
         return Guid.Empty;
      }
      
      /// <summary>
      /// Throws on null; for a recipe manager object it builds target settings from the device
      /// identification of its nearest parent device, and for any other object it returns null.
      /// </summary>
      internal static RecipeManagerTargetsettings GetTargetSettings(IMetaObject moToCheck)
      {
         if (moToCheck == null)
            throw new ArgumentNullException("moToCheck");

         if (moToCheck.Object is IRecipeManObject)
            return new RecipeManagerTargetsettings(GetParentDevice(moToCheck.Object as IRecipeManObject).DeviceIdentification);

         return null;
      }
      /// <summary>
      /// replaces the index of any array with 0,i.e.: "Var1[3][4]" -> "Var1[0][0]"
      /// </summary>
      /// <param name="stVariableName"></param>
      /// <param name="stResult"></param>
      /// <returns></returns>
      internal static bool CreateVariableNameArrayIndex0(string stVariableName, out string stResult)
      {
         // Returns false with an empty result when there is no '['. Trace for "a[3].b[4]": the
         // first pass appends "a" and "[0]" and moves nStart past the first ']'; the next '[' is
         // b's, so the second pass appends ".b" and "[0]"; no '[' is left and nothing follows the
         // last ']', giving "a[0].b[0]".
         stResult = "";
         int nOpen = stVariableName.IndexOf('[');
         int nClose = stVariableName.IndexOf(']');
         if (nOpen == -1)
            return false;
         StringBuilder stbName = new StringBuilder();
         int nStart = 0;
         while (nOpen >= 0 && nClose > nOpen)
         {
            stbName.Append(stVariableName.Substring(nStart, nOpen - nStart));
            // Everything between a bracket pair is replaced, so "x[1,2]" also becomes "x[0]".
            stbName.Append("[0]");
            nStart = nClose + 1;
            
            nOpen = nClose;
            nOpen = stVariableName.IndexOf('[', nOpen);
            if (nOpen >= 0)
               nClose = stVariableName.IndexOf(']', nOpen);
         }
         // This appends whatever follows the last handled ']', e.g. the ".c" of "a[1].c".
         if (nClose + 1 < stVariableName.Length)
            stbName.Append(stVariableName.Substring(nClose + 1));
         stResult = stbName.ToString();
         return true;
      }

      /// <summary>
      /// Returns empty when the precompile utilities do not implement IPreCompileUtilities12;
      /// otherwise it resolves the name with the primary project's handle, whatever project objGuid
      /// belongs to.
      /// </summary>
      internal static string CreateQualifiedTypename(IType t, Guid objGuid, string stVarName)
      {
         IPreCompileUtilities12 utils = APEnvironment.LanguageModelUtilitiesOrNull.PreCompileUtils as IPreCompileUtilities12;
         if (utils == null)
            return string.Empty;
         int nProjectHandle = APEnvironment.Engine.Projects.PrimaryProject.Handle;
         return utils.PrependNamespaceToVariableTypename(nProjectHandle, objGuid, t, stVarName);
      }

      private static PELTELOR.ElreVia.DeviceObject.IDeviceObject GetParentDevice(IRecipeManObject parent) 
      {
         Debug.Assert(parent != null && parent.MetaObject != null && parent.MetaObject.ParentObjectGuid != Guid.Empty); 
         // Es muss ja definitiv ein Eltern Device geben
         Guid device = GetParentObjectOfType(parent.MetaObject.ProjectHandle, parent.MetaObject.ObjectGuid, typeof(PELTELOR.ElreVia.DeviceObject.IDeviceObject));
         // Null when no ancestor is a device.
         if (device == Guid.Empty)
            return null;
         return (PELTELOR.ElreVia.DeviceObject.IDeviceObject)APEnvironment.ObjectMgr.GetObjectToRead(parent.MetaObject.ProjectHandle, device).Object;        
      }

      /// <summary>
      /// Check if application is online.
      /// </summary>
      /// <param name="gdApplication"></param>
      /// <returns></returns>
      public static bool IsApplicationOnline(Guid gdApplication)
      {
         // An application the online manager does not know counts as offline.
         IOnlineApplication app = APEnvironment.OnlineMgr.GetApplication(gdApplication);
         if (app == null)
         {
            return false;
         }
         return app.IsLoggedIn;
      }

      public static Guid GetParentApplication(int nProjectHandle, Guid objectGuid)
      {
         return GetParentObjectOfType(nProjectHandle, objectGuid, typeof(PELTELOR.ElreVia.ApplicationObject.IApplicationObject));
      }
      
      /// <summary>
      /// The walk starts at the object itself, so an object of type t returns its own GUID; it
      /// climbs parent links until a match is found, and an object with no parent yields
      /// Guid.Empty.
      /// </summary>
      private static Guid GetParentObjectOfType(int nProjectHandle, Guid objectGuid, Type t)
      {
         IMetaObjectStub mo = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, objectGuid);
         while (!t.IsAssignableFrom(mo.ObjectType))
         {
            if (mo.ParentObjectGuid == Guid.Empty)
            {
               return Guid.Empty;
            }
            mo = APEnvironment.ObjectMgr.GetMetaObjectStub(mo.ProjectHandle, mo.ParentObjectGuid);
         }
         return mo.ObjectGuid;
      }

      internal static bool IsEnumDataType(Guid guidOwningObject, IPreCompileContext pcc, string stType, out IType baseType)
      {
         bool bIsEnumType = false;
         bool fBuiltIn = false;
         baseType = null;

         // Built-in types and constant names are excluded from the search; the first match with
         // the Enum flag supplies the base type, and baseType stays null when none has it.
         IIdentifierInfo[] idInfos = pcc.FindSubelements(Guid.Empty, stType, FindSubelementsFlags.EX_BuiltInTypes | FindSubelementsFlags.EX_ConstantNames, out fBuiltIn);
         if (idInfos != null && idInfos.Length > 0)
         {
            foreach (IIdentifierInfo idInfo in idInfos)
            {
               if (idInfo.Variable != null && idInfo.Variable.HasFlag(VarFlag.Enum))
               {
                  baseType = idInfo.Variable.OriginalType.BaseType;
                  bIsEnumType = true;
                  break;
               }
            }
         }
         return bIsEnumType;
      }
      internal static bool IsAliasDataType(Guid guidOwningObject, IPreCompileContext pcc, string stType, out IType baseType)
      {
         // Unlike IsEnumDataType, no filter flags are used; the first identifier whose signature
         // has the Alias flag and at least one entry gives the type of that first entry.
         IIdentifierInfo[] idInfs = pcc.GetIdentifierInfo(Guid.Empty, /*no filter*/ stType);
         if (idInfs != null && idInfs.Length > 0)
         {
            foreach (IIdentifierInfo idInf in idInfs)
            {
               if (idInf.Signature != null && idInf.Signature.All.Length > 0 && idInf.Signature.GetFlag(SignatureFlag.Alias))
               {
                  baseType = idInf.Signature.All[0].Type;
                  return true;
               }
            }
         }
         baseType = null;
         return false;
      }

      /// <summary>
      /// Literal borders and expressions that are not IExpression6 return their text. An identifier
      /// with identifier info is replaced by its variable's initial value, e.g. a constant MAX
      /// initialised to 10 yields "10"; one without identifier info falls through to its text.
      /// </summary>
      internal static string GetSubRangeBorderValue(IExpression border)
      {
         if (border.IsLiteral == false)
         {
            IExpression6 identifier = border as IExpression6;
            if (identifier == null)
            {
               return border.ToString();
            }
	         IIdentifierInfo2 idInfo = identifier.IdentifierInfo;
	         if (idInfo != null)
	         {
                return idInfo.Variable.Initial.ToString();
	         } 
         }
         return border.ToString();
      }

      /// <summary>
      /// Give warning if type of variable could not be resolved
      /// </summary>
      /// <param name="recipeDef"></param>
      internal static void CheckForInvalidTypes(IRecipeDefinitionObject recipeDef)
      {
         Debug.Assert(recipeDef != null, "recipeDef != null");
         // Only TypeNotFoundException is swallowed, in which case no warnings are added; any other
         // exception from creating or running the checker propagates.
         try
         {
            var typeChecker = APEnvironment.CreateRecipeDefinitionChecker();
            typeChecker.CheckForInvalidTypesToMessageStorage(recipeDef);
         }
         catch (Core.Components.TypeNotFoundException)
         {
         } //nothing to do here, no active application makes this a special case
      }

      internal static void CheckForDuplicates(IRecipeDefinitionObject recipeDef, int nProjectHandle, Guid objectGuid)
      {
         // Every occurrence of a repeated name is warned about, the first included. Example:
         // variables A, B, A, A give varList {A, B}, dupsToWarning [A2, A3] and dups {A}; the
         // first A is then appended, giving [A2, A3, A1], and Reverse yields [A1, A3, A2]. dups
         // only serves as a set of names, so its values stay null.
         Dictionary<string, IRecipeVariable> varList = null;
         Dictionary<string, object> dups = null;
         List<IRecipeVariable> dupsToWarning = null;
         varList = new Dictionary<string, IRecipeVariable>();
         dups = new Dictionary<string, object>();
         dupsToWarning = new List<IRecipeVariable>();

         IRecipeVariableList rvlVars = recipeDef.Variables;
         for (int i = 0; i < rvlVars.Count; i++)
         {
            IRecipeVariable recVar = rvlVars[i];
            if (!varList.ContainsKey(recVar.VariableName))
            {
               varList.Add(recVar.VariableName, recVar);
            }
            else
            {
               dupsToWarning.Add(recVar);
               if (!dups.ContainsKey(recVar.VariableName))
               {
                  dups.Add(recVar.VariableName, null);
               }
            }
         }

         foreach (var dup in dups)
         {
            IRecipeVariable recVar = null;
            if (varList.TryGetValue(dup.Key, out recVar))
            {
               dupsToWarning.Add(recVar);
            }
         }
         dupsToWarning.Reverse();

         foreach (var dupVar in dupsToWarning)
         {
            // Each warning points at the declared name of that variable in the recipe definition
            // and is filed with the given object GUID and project handle.
            ISourcePositionInfo info = recipeDef.SourcePositionHelper.CreateNewPositionInfo();
            info.Variable = dupVar;
            info.VariableDetails = VariablePositionInfo.DeclarationVariableName;
            string stWarning = String.Format(Strings.Recipes_VariableDuplicate_Warning, dupVar.VariableName, recipeDef.MetaObject.Name);

            RecipeMessage msg = new RecipeMessage(PELTELOR.ElreVia.Core.Messages.Severity.Warning, stWarning, objectGuid, nProjectHandle, recipeDef.SourcePositionHelper.GetSourcePosition(info));
            APEnvironment.MessageStorage.AddMessage(APEnvironment.RecipeMessageCategory, msg);
         }
      }

      /// <summary>
      /// Checks that a name contains none of the given invalid characters.
      /// </summary>
      /// <param name="stName"></param>
      /// <returns></returns>
      private static bool ContainsValidIdentifierChars(string stName, char[] arrInvalidChars)
      {
         // True when none of the characters occur, so an empty name passes.
         return stName.IndexOfAny(arrInvalidChars) < 0;
      }
      public static bool IsValidName(string stName)
      {
         // A name is valid only if it has no backtick, backslash or slash and none of the
         // platform's invalid path or file-name characters.
         char[] arrInvalidChars1 = new char[]{ '`', '\\', '/' };
         return ContainsValidIdentifierChars(stName, arrInvalidChars1) 
            && ContainsValidIdentifierChars(stName, Path.GetInvalidPathChars()) 
            && ContainsValidIdentifierChars(stName, Path.GetInvalidFileNameChars());
      }

      /// <summary>
      /// Replaces special characters by dollar escape sequences
      /// </summary>
      internal static string MaskHelperToIECConformString(string st)
      {
         // Example: "a\tb\r\n" becomes "a$Tb$R$N", and a form feed becomes "$P". No replacement
         // produces another key, so the dictionary's enumeration order does not change the result.
         var dict = new Dictionary<string, string>();
         dict["\n"] = "$N";
         dict["\r"] = "$R";
         dict["\u000C"] = "$P";
         dict["\t"] = "$T";
         foreach (var keyValuePair in dict)
         {
            st = st.Replace(keyValuePair.Key, keyValuePair.Value);
         }
         return st;
      }

   }
}
