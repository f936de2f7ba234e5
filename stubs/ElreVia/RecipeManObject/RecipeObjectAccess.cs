// Stand-in of the ElreVia IDE: how the recipe file and online accesses reach their definition in the project.
using System;
using PELTELOR.ElreVia.ApplicationObject;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.RecipeManObject
{
	/// <summary>
	/// The definition an access was created for. Each operation reads the definition anew: from the editor
	/// when one is given, else from the object manager (the definition may have been replaced since), and
	/// changes the object manager's object through GetObjectToModify and SetObject. A definition that is
	/// not in a project is read and changed directly.
	/// </summary>
	class RecipeObjectAccess
	{
		readonly RecipeDefinitionObject _definition;

		public RecipeObjectAccess(RecipeDefinitionObject definition)
		{
			_definition = definition;
		}

		/// <summary>The definition the access was created for, as it was then.</summary>
		public RecipeDefinitionObject Created
		{
			get { return _definition; }
		}

		IMetaObject Meta
		{
			get
			{
				IMetaObject meta = _definition.MetaObject;
				return meta != null && ObjectManager.Instance.ExistsObject(meta.ProjectHandle, meta.ObjectGuid) ? meta : null;
			}
		}

		public string DefinitionName
		{
			get { return _definition.MetaObject != null ? _definition.MetaObject.Name : string.Empty; }
		}

		public RecipeDefinitionObject Read(IRecipeDefinitionEditor optEditor)
		{
			if (optEditor != null)
				return (RecipeDefinitionObject)optEditor.GetObjectToRead().Object;
			IMetaObject meta = Meta;
			return meta != null ? (RecipeDefinitionObject)ObjectManager.Instance.GetObjectToRead(meta.ProjectHandle, meta.ObjectGuid).Object : _definition;
		}

		public void Modify(Action<RecipeDefinitionObject> change)
		{
			IMetaObject meta = Meta;
			if (meta == null)
			{
				change(_definition);
				return;
			}
			IMetaObject toModify = ObjectManager.Instance.GetObjectToModify(meta.ProjectHandle, meta.ObjectGuid);
			bool bDone = false;
			try
			{
				change((RecipeDefinitionObject)toModify.Object);
				bDone = true;
			}
			finally
			{
				ObjectManager.Instance.SetObject(toModify, bDone, null);
			}
		}

		public Recipe FindRecipe(RecipeDefinitionObject definition, string stRecipe)
		{
			Recipe recipe = definition.FindRecipe(stRecipe);
			if (recipe == null)
				throw new ArgumentException(string.Format("The recipe definition '{0}' has no recipe '{1}'.", DefinitionName, stRecipe));
			return recipe;
		}

		/// <summary>The recipe manager above the definition, or null.</summary>
		public IRecipeManObject2 Manager
		{
			get
			{
				IMetaObject meta = _definition.MetaObject;
				if (meta == null || meta.ParentObjectGuid == Guid.Empty || !ObjectManager.Instance.ExistsObject(meta.ProjectHandle, meta.ParentObjectGuid))
					return null;
				return ObjectManager.Instance.GetObjectToRead(meta.ProjectHandle, meta.ParentObjectGuid).Object as IRecipeManObject2;
			}
		}

		/// <summary>The settings of the recipe manager above the definition, or the defaults of a new manager.</summary>
		public IRecipeManagerStorageSettings StorageSettings
		{
			get
			{
				IRecipeManObject2 manager = Manager;
				return manager != null ? manager.StorageSettings : new RecipeManagerObject().StorageSettings;
			}
		}

		/// <summary>The application the definition belongs to: the first parent that is an application object, or Guid.Empty.</summary>
		public Guid ApplicationGuid
		{
			get
			{
				IMetaObject meta = Meta;
				if (meta == null)
					return Guid.Empty;
				IMetaObjectStub stub = new ObjectManagerUtilities.ObjectManagerUtilities().FindOwningObject(meta.ProjectHandle, meta.ObjectGuid, typeof(IApplicationObject));
				return stub != null ? stub.ObjectGuid : Guid.Empty;
			}
		}
	}
}
