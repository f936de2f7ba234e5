namespace PELTELOR.ElreVia.RecipeManEditor
{
   /// <summary>
   /// Class to help with the new feature identification for components
   /// </summary>
   public static class CompilerVersions
   {
      public static bool GE_35_5 // V3.5 Sp5
      {
         get { return APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 5, 0); }
      }
      public static bool GE_V35_11
      {
         get { return APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 11, 0); }
      }
      public static bool GE_V35_14
      {
			get { return APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3,5,14,0); }
		}
		public static bool GE_V35_12_50
		{
			get { return APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 12, 50); }
		}
      public static bool GE_V35_13_10
      {
         get { return APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 13, 10); }
      }
      public static bool LT_V35_13 //ELREVIA 3.5. < SP13
      {
         get { return !APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 13, 0); }
      }
   }
}
