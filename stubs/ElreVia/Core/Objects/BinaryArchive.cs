// Stand-in of the ElreVia IDE: the binary archive. It writes an object tree: GenericObject2 objects by their
// [TypeGuid] with their [DefaultSerialization] members by name, arrays and lists with their element type,
// strings, primitives, guids and enums; the reader builds a new tree from it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.Objects
{
	enum ArchiveTag : byte
	{
		Null, String, Boolean, Int32, Int64, UInt32, Double, Guid, Enum, Array, List, Object
	}

	public class BinaryArchiveWriter : IArchiveWriter
	{
		BinaryWriter _writer;

		/// <summary>The archive starts with the code page of its strings' encoding.</summary>
		public void Initialize(Stream stream, Encoding encoding)
		{
			encoding = encoding ?? Encoding.UTF8;
			_writer = new BinaryWriter(stream, encoding);
			_writer.Write(encoding.CodePage);
		}

		public void Save(object obj)
		{
			Write(obj);
			_writer.Flush();
		}

		void Write(object value)
		{
			if (value == null) { _writer.Write((byte)ArchiveTag.Null); return; }
			Type type = value.GetType();
			if (type.IsEnum)
			{
				_writer.Write((byte)ArchiveTag.Enum);
				_writer.Write(type.AssemblyQualifiedName);
				_writer.Write(Convert.ToInt64(value));
			}
			else if (value is string) { _writer.Write((byte)ArchiveTag.String); _writer.Write((string)value); }
			else if (value is bool) { _writer.Write((byte)ArchiveTag.Boolean); _writer.Write((bool)value); }
			else if (value is int) { _writer.Write((byte)ArchiveTag.Int32); _writer.Write((int)value); }
			else if (value is long) { _writer.Write((byte)ArchiveTag.Int64); _writer.Write((long)value); }
			else if (value is uint) { _writer.Write((byte)ArchiveTag.UInt32); _writer.Write((uint)value); }
			else if (value is double) { _writer.Write((byte)ArchiveTag.Double); _writer.Write((double)value); }
			else if (value is Guid) { _writer.Write((byte)ArchiveTag.Guid); _writer.Write(((Guid)value).ToByteArray()); }
			else if (value is Array)
			{
				Array array = (Array)value;
				_writer.Write((byte)ArchiveTag.Array);
				_writer.Write(type.GetElementType().AssemblyQualifiedName);
				_writer.Write(array.Length);
				foreach (object item in array)
					Write(item);
			}
			else if (value is IList)
			{
				IList list = (IList)value;
				_writer.Write((byte)ArchiveTag.List);
				_writer.Write(type.AssemblyQualifiedName);
				_writer.Write(list.Count);
				foreach (object item in list)
					Write(item);
			}
			else if (value is GenericObject2)
			{
				_writer.Write((byte)ArchiveTag.Object);
				_writer.Write(TypeGuidOf(type).ToByteArray());
				List<MemberInfo> members = GenericObject2.SerializedMembers(type).ToList();
				_writer.Write(members.Count);
				foreach (MemberInfo member in members)
				{
					_writer.Write(GenericObject2.SerializedName(member));
					Write(GenericObject2.GetMemberValue(value, member));
				}
			}
			else
				throw new InvalidOperationException("The archive can't store a " + type.FullName);
		}

		static Guid TypeGuidOf(Type type)
		{
			object[] attrs = type.GetCustomAttributes(typeof(TypeGuidAttribute), false);
			if (attrs.Length == 0)
				throw new InvalidOperationException(type.FullName + " has no TypeGuid and can't be archived");
			return ((TypeGuidAttribute)attrs[0]).Guid;
		}
	}

	public class BinaryArchiveReader : IArchiveReader
	{
		BinaryReader _reader;

		public void Initialize(Stream stream)
		{
			_reader = new BinaryReader(stream, Encoding.GetEncoding(new BinaryReader(stream).ReadInt32()));
		}

		public object Load()
		{
			return Read();
		}

		object Read()
		{
			switch ((ArchiveTag)_reader.ReadByte())
			{
				case ArchiveTag.Null: return null;
				case ArchiveTag.String: return _reader.ReadString();
				case ArchiveTag.Boolean: return _reader.ReadBoolean();
				case ArchiveTag.Int32: return _reader.ReadInt32();
				case ArchiveTag.Int64: return _reader.ReadInt64();
				case ArchiveTag.UInt32: return _reader.ReadUInt32();
				case ArchiveTag.Double: return _reader.ReadDouble();
				case ArchiveTag.Guid: return new Guid(_reader.ReadBytes(16));
				case ArchiveTag.Enum:
					return Enum.ToObject(Type.GetType(_reader.ReadString(), true), _reader.ReadInt64());
				case ArchiveTag.Array:
				{
					Type elementType = Type.GetType(_reader.ReadString(), true);
					Array array = Array.CreateInstance(elementType, _reader.ReadInt32());
					for (int i = 0; i < array.Length; i++)
						array.SetValue(Read(), i);
					return array;
				}
				case ArchiveTag.List:
				{
					IList list = (IList)Activator.CreateInstance(Type.GetType(_reader.ReadString(), true));
					int nCount = _reader.ReadInt32();
					for (int i = 0; i < nCount; i++)
						list.Add(Read());
					return list;
				}
				case ArchiveTag.Object:
				{
					Type type = FindType(new Guid(_reader.ReadBytes(16)));
					object obj = Activator.CreateInstance(type, true);
					Dictionary<string, MemberInfo> members = GenericObject2.SerializedMembers(type).ToDictionary(GenericObject2.SerializedName);
					int nCount = _reader.ReadInt32();
					for (int i = 0; i < nCount; i++)
					{
						string stName = _reader.ReadString();
						object value = Read();
						MemberInfo member;
						if (members.TryGetValue(stName, out member))
							GenericObject2.SetMemberValue(obj, member, value);
					}
					return obj;
				}
				default:
					throw new InvalidDataException("Not an archive");
			}
		}

		static readonly Dictionary<Guid, Type> _typesByGuid = new Dictionary<Guid, Type>();

		/// <summary>The type with the [TypeGuid] among the loaded assemblies; found types are remembered.</summary>
		static Type FindType(Guid typeGuid)
		{
			lock (_typesByGuid)
			{
				Type found;
				if (_typesByGuid.TryGetValue(typeGuid, out found))
					return found;
				foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					foreach (Type type in ComponentModel.ComponentModel.LoadableTypes(assembly))
					{
						foreach (TypeGuidAttribute attr in type.GetCustomAttributes(typeof(TypeGuidAttribute), false))
							if (attr.Guid == typeGuid)
							{
								_typesByGuid[typeGuid] = type;
								return type;
							}
					}
				}
			}
			throw new InvalidDataException("No type with the guid " + typeGuid);
		}
	}
}
