// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.ObjectManagerUtilities.
using System;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ObjectManagerUtilities
{
	public interface IObjectManagerUtilities
	{
		/// <summary>The object itself or its nearest ancestor of the given type, or null.</summary>
		IMetaObjectStub FindOwningObject(int nProjectHandle, Guid objectGuid, Type objectType);
	}

	public class ObjectManagerUtilities : IObjectManagerUtilities
	{
		public IMetaObjectStub FindOwningObject(int nProjectHandle, Guid objectGuid, Type objectType)
		{
			while (objectGuid != Guid.Empty)
			{
				IMetaObjectStub stub = ObjectManager.Instance.GetMetaObjectStub(nProjectHandle, objectGuid);
				if (objectType.IsAssignableFrom(stub.ObjectType))
					return stub;
				objectGuid = stub.ParentObjectGuid;
			}
			return null;
		}
	}
}
