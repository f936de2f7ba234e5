// Stand-in of the ElreVia IDE: the object manager. It holds the loaded projects as meta objects with guids,
// names and parents. An object's guid is derived from the project's name-independent path of names, so the
// same object in two project files (for project compare) has the same guid.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using PELTELOR.ElreVia.Core.Projects;
using PELTELOR.ElreVia.RecipeManObject;

namespace PELTELOR.ElreVia.Core.Objects
{
	public class ObjectManager : IObjectManager8
	{
		public static readonly ObjectManager Instance = new ObjectManager();

		class Entry : IMetaObjectStub
		{
			public int ProjectHandle { get; set; }
			public Guid ObjectGuid { get; set; }
			public Guid ParentObjectGuid { get; set; }
			public List<Guid> Children = new List<Guid>();
			public Guid[] SubObjectGuids { get { return Children.ToArray(); } }
			public string Name { get; set; }
			public Type ObjectType { get { return Object.GetType(); } }
			public IObject Object;
			public MetaObject Modifying;
		}

		class MetaObject : IMetaObject
		{
			readonly Entry _entry;

			public MetaObject(Entry entry, IObject obj, bool bToModify)
			{
				_entry = entry;
				Object = obj;
				IsToModify = bToModify;
				obj.MetaObject = this;
			}

			public int ProjectHandle { get { return _entry.ProjectHandle; } }
			public Guid ObjectGuid { get { return _entry.ObjectGuid; } }
			public Guid ParentObjectGuid { get { return _entry.ParentObjectGuid; } }
			public Guid[] SubObjectGuids { get { return _entry.SubObjectGuids; } }
			public string Name { get { return _entry.Name; } }
			public bool IsToModify { get; private set; }
			public IObject Object { get; private set; }
			internal Entry Entry { get { return _entry; } }
		}

		class ProjectEntry : IProject, IProjectStructure
		{
			public int Handle { get; set; }
			public string Name { get; set; }
			public string Id { get { return string.Empty; } }
			public Dictionary<Guid, Entry> Objects = new Dictionary<Guid, Entry>();
			public List<Guid> Roots = new List<Guid>();

			public IPSNode FindNode(Guid objectGuid, bool bRecursive)
			{
				Entry entry;
				return Objects.TryGetValue(objectGuid, out entry) ? new PSNode(entry) : null;
			}
		}

		class PSNode : IPSNode
		{
			readonly Entry _entry;

			public PSNode(Entry entry)
			{
				_entry = entry;
			}

			public string GetName(bool bWithDecoration)
			{
				return _entry.Name;
			}
		}

		readonly Dictionary<int, ProjectEntry> _projects = new Dictionary<int, ProjectEntry>();
		int _nNextHandle;

		public event ProjectLoadedEventHandler ProjectLoaded;
		public event ObjectModifiedEventHandler ObjectModified;

		/// <summary>Loads a project file and returns its handle.</summary>
		public int LoadProject(ProjectFile file)
		{
			ProjectEntry project = new ProjectEntry { Handle = _nNextHandle++, Name = file.Name };
			_projects[project.Handle] = project;
			foreach (DeviceXml device in file.Devices)
			{
				Entry deviceEntry = Add(project, null, device.Name, new DeviceObjectStandIn());
				Entry logicEntry = Add(project, deviceEntry, "Plc Logic", new PlcLogicObject());
				foreach (ApplicationXml app in device.Applications)
				{
					Entry appEntry = Add(project, logicEntry, app.Name, new ApplicationObjectStandIn());
					foreach (PouXml pou in app.GlobalVariableLists)
						Add(project, appEntry, pou.Name, new PouObject(PouKind.GlobalVariableList, pou));
					foreach (PouXml pou in app.Programs)
						Add(project, appEntry, pou.Name, new PouObject(PouKind.Program, pou));
					foreach (PouXml pou in app.Structs)
						Add(project, appEntry, pou.Name, new PouObject(PouKind.Struct, pou));
					foreach (RecipeManagerXml recipeMan in app.RecipeManagers)
					{
						Entry manEntry = Add(project, appEntry, recipeMan.Name, new RecipeManagerObject(recipeMan));
						foreach (RecipeDefinitionXml definition in recipeMan.RecipeDefinitions)
							Add(project, manEntry, definition.Name, new RecipeDefinitionObject(definition));
					}
				}
			}
			if (ProjectLoaded != null)
				ProjectLoaded(this, new ProjectLoadedEventArgs(project.Handle));
			return project.Handle;
		}

		public void CloseProject(int nProjectHandle)
		{
			_projects.Remove(nProjectHandle);
		}

		public IProject GetProject(int nProjectHandle)
		{
			ProjectEntry project;
			return _projects.TryGetValue(nProjectHandle, out project) ? project : null;
		}

		public IProject[] Projects
		{
			get { return _projects.Values.ToArray<IProject>(); }
		}

		/// <summary>The objects at the top of a project, in the order of the file.</summary>
		public Guid[] GetRootObjects(int nProjectHandle)
		{
			return Project(nProjectHandle).Roots.ToArray();
		}

		Entry Add(ProjectEntry project, Entry parent, string stName, IObject obj)
		{
			Guid guid = NameBasedGuid((parent == null ? string.Empty : GetFullName(project.Handle, parent.ObjectGuid) + ".") + stName);
			Entry entry = new Entry { ProjectHandle = project.Handle, ObjectGuid = guid, Name = stName, Object = obj };
			new MetaObject(entry, obj, false);
			project.Objects.Add(guid, entry);
			if (parent == null)
			{
				project.Roots.Add(guid);
			}
			else
			{
				entry.ParentObjectGuid = parent.ObjectGuid;
				parent.Children.Add(guid);
			}
			return entry;
		}

		static Guid NameBasedGuid(string stPath)
		{
			using (SHA1 sha = SHA1.Create())
			{
				byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(stPath.ToLowerInvariant()));
				byte[] bytes = new byte[16];
				Array.Copy(hash, bytes, 16);
				return new Guid(bytes);
			}
		}

		ProjectEntry Project(int nProjectHandle)
		{
			ProjectEntry project;
			if (!_projects.TryGetValue(nProjectHandle, out project))
				throw new ArgumentException("No project with handle " + nProjectHandle);
			return project;
		}

		Entry Get(int nProjectHandle, Guid objectGuid)
		{
			Entry entry;
			if (!Project(nProjectHandle).Objects.TryGetValue(objectGuid, out entry))
				throw new ArgumentException("No object " + objectGuid + " in project " + nProjectHandle);
			return entry;
		}

		public IMetaObject GetObjectToRead(int nProjectHandle, Guid objectGuid)
		{
			return Get(nProjectHandle, objectGuid).Object.MetaObject;
		}

		/// <summary>
		/// Hands out a copy of the object to modify. While that copy is out, every caller gets the same
		/// one; SetObject stores it (commit) or drops it.
		/// </summary>
		public IMetaObject GetObjectToModify(int nProjectHandle, Guid objectGuid)
		{
			Entry entry = Get(nProjectHandle, objectGuid);
			if (entry.Modifying == null)
				entry.Modifying = new MetaObject(entry, (IObject)((ICloneable)entry.Object).Clone(), true);
			return entry.Modifying;
		}

		public void SetObject(IMetaObject metaObject, bool bCommit)
		{
			SetObject(metaObject, bCommit, null);
		}

		public void SetObject(IMetaObject metaObject, bool bCommit, object editor)
		{
			MetaObject mo = metaObject as MetaObject;
			if (mo == null || !mo.IsToModify)
				throw new ArgumentException("Not an object to modify");
			Entry entry = mo.Entry;
			if (entry.Modifying != mo)
				return;
			entry.Modifying = null;
			if (!bCommit)
				return;
			entry.Object = (IObject)((ICloneable)mo.Object).Clone();
			new MetaObject(entry, entry.Object, false);
			if (ObjectModified != null)
				ObjectModified(this, new ObjectModifiedEventArgs(entry.ProjectHandle, entry.ObjectGuid, editor));
		}

		public IMetaObjectStub GetMetaObjectStub(int nProjectHandle, Guid objectGuid)
		{
			return Get(nProjectHandle, objectGuid);
		}

		public bool ExistsObject(int nProjectHandle, Guid objectGuid)
		{
			ProjectEntry project;
			return _projects.TryGetValue(nProjectHandle, out project) && project.Objects.ContainsKey(objectGuid);
		}

		public Guid[] GetAllObjects(int nProjectHandle)
		{
			return Project(nProjectHandle).Objects.Keys.ToArray();
		}

		public Guid[] GetAllObjects(int nProjectHandle, string[] path)
		{
			return Project(nProjectHandle).Objects.Values.Where(e => EndsWith(e, path)).Select(e => e.ObjectGuid).ToArray();
		}

		bool EndsWith(Entry entry, string[] path)
		{
			for (int i = path.Length - 1; i >= 0; i--)
			{
				if (entry == null || !string.Equals(entry.Name, path[i], StringComparison.OrdinalIgnoreCase))
					return false;
				entry = entry.ParentObjectGuid == Guid.Empty ? null : Get(entry.ProjectHandle, entry.ParentObjectGuid);
			}
			return true;
		}

		public string GetFullName(int nProjectHandle, Guid objectGuid)
		{
			Entry entry = Get(nProjectHandle, objectGuid);
			return entry.ParentObjectGuid == Guid.Empty ? entry.Name : GetFullName(nProjectHandle, entry.ParentObjectGuid) + "." + entry.Name;
		}

		public IProjectStructure GetProjectStructure(int nProjectHandle)
		{
			return Project(nProjectHandle);
		}
	}
}
