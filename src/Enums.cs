/*
 * Two enums over the same five update kinds: one is combinable bit flags and the other is plain
 * ordinals.
 */
namespace PELTELOR.ElreVia.RecipeManEditor
{
    public enum UpdateStructuredVariablesFlag : long
    {
        None = 0,
        RemoveNotExistingVars = 1 << 0,
        UpdateStructsFBs = 1 << 1,
        UpdateArrays = 1 << 2,
        UpdateGVLs = 1 << 3,
        UpdatePRGs = 1 << 4,
    }

    /// <summary>
    /// Each ordinal equals its flag's bit shift. For example, UpdateArrays is 2 here and 1 &lt;&lt;
    /// 2 there.
    /// </summary>
    internal enum UpdateStructuredVariablesType
    {
        Remove=0,
        UpdateStructsFBs=1,
        UpdateArrays=2,
        UpdateGVLs=3,
        UpdatePRGs=4
    }
}
