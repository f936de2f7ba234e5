/*
 * Holds a list of recipe variable information objects as a serializable GenericObject2, so copied
 * recipe variables and their per-recipe values can be stored and read back. Its list is filled
 * once by the internal constructor and exposed only read-only.
 */
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.RecipeManObject;
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    /// <summary>
    /// The TypeGuid and StorageVersion attributes identify this type to storage, so they must stay
    /// unchanged for stored data to be read back.
    /// </summary>
    [TypeGuid("{895560DC-DB17-436a-82F4-7E4689431A0A}")]
    [StorageVersion("3.4.0.0")]
    public class ClipboardData : GenericObject2
    {
        public const string KeyWord = "RecipeData";

        /// <summary>
        /// Serialized under the key VariableInfos. Renaming the key would make earlier stored data
        /// unreadable.
        /// </summary>
        [DefaultSerialization("VariableInfos")]
        [StorageVersion("3.4.0.0")]
        [DefaultDuplication(DuplicationMethod.ReplacingReferences)]
        private List<RecipeVariableInformation> _lstStoredInfo = new List<RecipeVariableInformation>();

        public ClipboardData()
            : base()
        { }

        /// <summary>
        /// Copies element references into a list owned here, so later adds or removes on the
        /// caller's collection do not affect the stored data. A null collection throws
        /// ArgumentNullException.
        /// </summary>
        internal ClipboardData(ICollection<RecipeVariableInformation> variablesToStore)
        {
            if (variablesToStore == null)
            {
                throw new ArgumentNullException("variablesToStore");
            }

            foreach (RecipeVariableInformation elem in variablesToStore)
            {
                _lstStoredInfo.Add(elem);
            }
        }

        public System.Collections.Generic.ICollection<RecipeVariableInformation> StoredInfo
        {
            get
            {
                // The read-only wrapper blocks Add and Remove by callers, but it still reflects
                // the underlying list.
                return _lstStoredInfo.AsReadOnly();
            }
        }

    }
}
