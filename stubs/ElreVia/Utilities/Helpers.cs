// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Utilities, small helpers of the IDE the plug-in calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Utilities
{
	/// <summary>Functional helpers over sequences.</summary>
	public static class Fun
	{
		public static IEnumerable<TResult> Map<T, TResult>(Func<T, TResult> func, IEnumerable<T> items)
		{
			return items.Select(func);
		}

		public static T[] ToArr<T>(IEnumerable<T> items)
		{
			return items.ToArray();
		}

		public static bool Exists<T>(IEnumerable<T> items, Func<T, bool> predicate)
		{
			return items.Any(predicate);
		}
	}

	/// <summary>File access of the IDE; the stand-in goes straight to the file system.</summary>
	public class AuthFileStream : FileStream
	{
		public AuthFileStream(string stPath, FileMode mode)
			: base(stPath, mode)
		{
		}
	}

	public static class AuthFile
	{
		public static void Delete(string stPath)
		{
			File.Delete(stPath);
		}
	}

	public static class UIHelper
	{
		/// <summary>
		/// The focused control, or the nearest of its parents, that is a T; null when none is. A
		/// control can name the object that stands for it by its Tag.
		/// </summary>
		public static T GetFirstFocusedUiElement<T>() where T : class
		{
			// Without a window manager (as under Xvfb) no form is active; the form that holds the focus stands for it.
			Form form = Form.ActiveForm ?? Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.ContainsFocus);
			for (Control control = form == null ? null : form.ActiveControl; control != null; control = control.Parent)
			{
				T found = (control as T) ?? Find<T>(control);
				if (found != null)
					return found;
			}
			return null;
		}

		static T Find<T>(Control control) where T : class
		{
			ContainerControl container = control as ContainerControl;
			if (container != null && container.ActiveControl != null)
			{
				T inner = Find<T>(container.ActiveControl);
				if (inner != null)
					return inner;
			}
			return (control as T) ?? (control.Tag as T);
		}
	}

	/// <summary>A position in a text: the line in the upper bits, the column in the lower 16 bits.</summary>
	public static class PositionHelper
	{
		public static void SplitPosition(long nPosition, out long lLine, out short sColumn)
		{
			lLine = nPosition >> 16;
			sColumn = (short)(nPosition & 0xFFFF);
		}

		public static long CombinePosition(long lLine, short sColumn)
		{
			return (lLine << 16) | (ushort)sColumn;
		}
	}

	public static class GuidHelper
	{
		public enum UUIDVersion
		{
			NameBasedMD5 = 3,
			NameBasedSHA1 = 5
		}

		/// <summary>A name-based guid (RFC 4122) from a namespace guid, an object guid and a name.</summary>
		public static Guid CreateNameBasedGuid(Guid namespaceGuid, Guid objectGuid, string stName, UUIDVersion version)
		{
			byte[] name = Encoding.UTF8.GetBytes(objectGuid.ToString() + stName);
			byte[] ns = namespaceGuid.ToByteArray();
			using (HashAlgorithm hash = version == UUIDVersion.NameBasedMD5 ? (HashAlgorithm)MD5.Create() : SHA1.Create())
			{
				byte[] digest = hash.ComputeHash(ns.Concat(name).ToArray());
				byte[] bytes = new byte[16];
				Array.Copy(digest, bytes, 16);
				bytes[7] = (byte)((bytes[7] & 0x0F) | ((int)version << 4));
				bytes[8] = (byte)((bytes[8] & 0x3F) | 0x80);
				return new Guid(bytes);
			}
		}
	}
}
