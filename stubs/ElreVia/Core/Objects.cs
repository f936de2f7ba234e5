// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Core.Objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace PELTELOR.ElreVia.Core.Objects
{
	public delegate void ObjectModifiedEventHandler(object sender, ObjectModifiedEventArgs e);
	public delegate void ProjectLoadedEventHandler(object sender, ProjectLoadedEventArgs e);

	public interface IObjectManager
	{
		IMetaObject GetObjectToRead(int nProjectHandle, Guid objectGuid);
		IMetaObject GetObjectToModify(int nProjectHandle, Guid objectGuid);
		void SetObject(IMetaObject metaObject, bool bCommit, object editor);
		void SetObject(IMetaObject metaObject, bool bCommit);
		IMetaObjectStub GetMetaObjectStub(int nProjectHandle, Guid objectGuid);
		bool ExistsObject(int nProjectHandle, Guid objectGuid);
		Guid[] GetAllObjects(int nProjectHandle);
		/// <summary>The objects whose names from the top of the project end with the given path.</summary>
		Guid[] GetAllObjects(int nProjectHandle, string[] path);
		string GetFullName(int nProjectHandle, Guid objectGuid);
		event ProjectLoadedEventHandler ProjectLoaded;
		event ObjectModifiedEventHandler ObjectModified;
	}

	public interface IObjectManager8 : IObjectManager
	{
		IProjectStructure GetProjectStructure(int nProjectHandle);
	}

	public interface IProjectStructure
	{
		IPSNode FindNode(Guid objectGuid, bool bRecursive);
	}

	/// <summary>A node of the project structure, the tree the project view shows.</summary>
	public interface IPSNode
	{
		string GetName(bool bWithDecoration);
	}

	/// <summary>What the object manager knows of an object without loading it.</summary>
	public interface IMetaObjectStub
	{
		int ProjectHandle { get; }
		Guid ObjectGuid { get; }
		Guid ParentObjectGuid { get; }
		Guid[] SubObjectGuids { get; }
		string Name { get; }
		Type ObjectType { get; }
	}

	/// <summary>An object of a project as the object manager hands it out, to read or to modify.</summary>
	public interface IMetaObject
	{
		int ProjectHandle { get; }
		Guid ObjectGuid { get; }
		Guid ParentObjectGuid { get; }
		Guid[] SubObjectGuids { get; }
		string Name { get; }
		bool IsToModify { get; }
		IObject Object { get; }
	}

	/// <summary>The content of a meta object. The object manager sets MetaObject when it hands the object out.</summary>
	public interface IObject
	{
		IMetaObject MetaObject { get; set; }
		/// <summary>The text at a position of the object's content, or null if it has no text there.</summary>
		string GetContentString(ref long nPosition, ref int nLength, bool bWord);
	}

	/// <summary>
	/// Base of objects whose state is the members marked [DefaultSerialization]. Clone copies those
	/// members deeply; the binary archive writes and reads them.
	/// </summary>
	public class GenericObject2 : IObject, ICloneable
	{
		public IMetaObject MetaObject { get; set; }

		public virtual string GetContentString(ref long nPosition, ref int nLength, bool bWord)
		{
			return null;
		}

		public virtual object Clone()
		{
			GenericObject2 copy = (GenericObject2)Activator.CreateInstance(GetType(), true);
			foreach (MemberInfo member in SerializedMembers(GetType()))
				SetMemberValue(copy, member, CloneValue(GetMemberValue(this, member)));
			return copy;
		}

		/// <summary>The members marked [DefaultSerialization] of a type and its bases, by name.</summary>
		public static IEnumerable<MemberInfo> SerializedMembers(Type type)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (MemberInfo member in t.GetFields(flags))
					if (member.IsDefined(typeof(DefaultSerializationAttribute), false))
						yield return member;
				foreach (MemberInfo member in t.GetProperties(flags))
					if (member.IsDefined(typeof(DefaultSerializationAttribute), false))
						yield return member;
			}
		}

		/// <summary>The name a member marked [DefaultSerialization] is archived under.</summary>
		public static string SerializedName(MemberInfo member)
		{
			return ((DefaultSerializationAttribute)member.GetCustomAttributes(typeof(DefaultSerializationAttribute), false)[0]).Name;
		}

		public static object GetMemberValue(object obj, MemberInfo member)
		{
			FieldInfo field = member as FieldInfo;
			return field != null ? field.GetValue(obj) : ((PropertyInfo)member).GetValue(obj, null);
		}

		public static void SetMemberValue(object obj, MemberInfo member, object value)
		{
			FieldInfo field = member as FieldInfo;
			if (field != null)
				field.SetValue(obj, value);
			else
				((PropertyInfo)member).SetValue(obj, value, null);
		}

		static object CloneValue(object value)
		{
			if (value == null || value is string || value.GetType().IsValueType)
				return value;
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CloneValue(array.GetValue(i)), i);
				return copy;
			}
			IList list = value as IList;
			if (list != null)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
					copy.Add(CloneValue(item));
				return copy;
			}
			IDictionary dict = value as IDictionary;
			if (dict != null)
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(value.GetType());
				foreach (DictionaryEntry entry in dict)
					copy.Add(entry.Key, CloneValue(entry.Value));
				return copy;
			}
			ICloneable cloneable = value as ICloneable;
			return cloneable != null ? cloneable.Clone() : value;
		}
	}

	/// <summary>Marks a field or property that the archive writes under the given name.</summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class DefaultSerializationAttribute : Attribute
	{
		public DefaultSerializationAttribute(string stName)
		{
			Name = stName;
		}

		public string Name { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class DefaultDuplicationAttribute : Attribute
	{
		public DefaultDuplicationAttribute(DuplicationMethod method)
		{
			Method = method;
		}

		public DuplicationMethod Method { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property)]
	public class StorageVersionAttribute : Attribute
	{
		public StorageVersionAttribute(string stVersion)
		{
			Version = stVersion;
		}

		public string Version { get; private set; }
	}

	/// <summary>How a member is copied when its object is duplicated.</summary>
	public enum DuplicationMethod
	{
		ReplacingReferences
	}

	/// <summary>Writes an object with its [DefaultSerialization] members to a stream.</summary>
	public interface IArchiveWriter
	{
		void Initialize(System.IO.Stream stream, System.Text.Encoding encoding);
		void Save(object obj);
	}

	/// <summary>Reads back an object that an IArchiveWriter wrote.</summary>
	public interface IArchiveReader
	{
		void Initialize(System.IO.Stream stream);
		object Load();
	}

	public interface IUndoManager
	{
		bool CanUndo { get; }
		bool CanRedo { get; }
		/// <summary>Records an action that was already done; inside a compound action it joins that.</summary>
		void AddAction(IUndoableAction action);
		void BeginCompoundAction(string stDescription);
		void EndCompoundAction();
		void Undo();
		void Redo();
		void Clear();
	}

	public interface IUndoableAction
	{
		string Description { get; }
		object Undo();
		object Redo();
		/// <summary>Takes the given later action into this one; returns false if it can't.</summary>
		bool Merge(IUndoableAction action);
	}

	public class ObjectModifiedEventArgs : EventArgs
	{
		public ObjectModifiedEventArgs(int nProjectHandle, Guid objectGuid, object editor)
		{
			ProjectHandle = nProjectHandle;
			ObjectGuid = objectGuid;
			Editor = editor;
		}

		public int ProjectHandle { get; private set; }
		public Guid ObjectGuid { get; private set; }
		public object Editor { get; private set; }
	}

	public class ProjectLoadedEventArgs : EventArgs
	{
		public ProjectLoadedEventArgs(int nProjectHandle)
		{
			ProjectHandle = nProjectHandle;
		}

		public int ProjectHandle { get; private set; }
	}

}
