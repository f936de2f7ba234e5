// Stand-in of the ElreVia IDE: the language model manager and its contexts, the compiler version manager,
// the converter of values to IEC literals and the parser of pasted declarations.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PELTELOR.ElreVia.Core.Projects;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
	public class LanguageModelManager : ILanguageModelManager2
	{
		/// <summary>The type of a declaration's type text in an application, e.g. "ARRAY[1..N] OF MyStruct"; null when unknown.</summary>
		public static IType ParseType(int nProjectHandle, Guid applicationGuid, string stTypeText)
		{
			AppModel model = AppModel.Get(nProjectHandle, applicationGuid);
			return model != null ? model.ResolveType(IecParser.TryParseType(stTypeText), null) : null;
		}

		/// <summary>
		/// The initial value of every elementary element and member of the variables of an application's global
		/// variable lists and programs, as IEC literal by expression, e.g. "GVL.arr[1]" -> "0", "GVL.st.x" -> "1.5".
		/// </summary>
		public static IDictionary<string, string> InitialValues(int nProjectHandle, Guid applicationGuid)
		{
			AppModel model = AppModel.Get(nProjectHandle, applicationGuid);
			return model != null ? model.InitialValues() : new Dictionary<string, string>();
		}

		public IPreCompileContext GetPrecompileContext(Guid gdApplication)
		{
			return new PrecompileContext(gdApplication);
		}

		public ICompileContext GetCompileContext(Guid gdApplication)
		{
			return AppModel.Get(gdApplication);
		}

		public ICompileContext GetReferenceContextIfAvailable(Guid gdApplication)
		{
			return AppModel.Get(gdApplication);
		}

		public IScope GlobalSignatures(bool bReferenceContext)
		{
			return AppModel.ForObject(Guid.Empty);
		}

		public ISignature FindSignature(Guid objectGuid, out IPreCompileContext context)
		{
			AppModel model = AppModel.ForObject(objectGuid);
			Signature signature = model != null ? model.SignatureOf(objectGuid) : null;
			context = signature != null ? new PrecompileContext(model.ApplicationGuid) : null;
			return signature;
		}

		/// <summary>The stand-in keeps declarations, not source texts, so no expression is found at a text position.</summary>
		public IExpression FindExpressionAtSourcePosition(ISourcePosition position, WhatToFind what, out IPreCompileContext context)
		{
			AppModel model = AppModel.ForObject(position.ObjectGuid);
			context = new PrecompileContext(model != null ? model.ApplicationGuid : Guid.Empty);
			return null;
		}

		public IConverterToIEC GetConverterToIEC(bool bPrefixes, bool bQuoteStrings, DisplayMode mode)
		{
			return new ConverterToIEC(bPrefixes, bQuoteStrings, mode);
		}

		public IScanner CreateScanner(string stText, bool b1, bool b2, bool b3, bool b4)
		{
			return new DeclarationParser(stText);
		}

		public IParser3 CreateParser(IScanner scanner)
		{
			return (DeclarationParser)scanner;
		}

		public void RemoveLanguageModelOfObject(int nProjectHandle, Guid objectGuid)
		{
			AppModel.Forget(nProjectHandle);
		}
	}

	public class CompilerVersionManager : ICompilerVersionManager6
	{
		static readonly Version s_version = new Version(3, 5, 19, 0);

		public bool CompilerVersionGreaterEq(int nMajor, int nMinor, int nServicePack, int nPatch)
		{
			return s_version >= new Version(nMajor, nMinor, nServicePack, nPatch);
		}
	}

	/// <summary>The context of one application, or with Guid.Empty of the application of the object each call names.</summary>
	internal class PrecompileContext : IPreCompileContext, IPrecompileScope5
	{
		static readonly IIdentifierInfo[] s_none = new IIdentifierInfo[0];
		readonly Guid _applicationGuid;

		public PrecompileContext(Guid applicationGuid)
		{
			_applicationGuid = applicationGuid;
		}

		public string LibraryPath => string.Empty;

		AppModel Model(Guid gdObject)
		{
			return _applicationGuid != Guid.Empty ? AppModel.Get(_applicationGuid) : AppModel.ForObject(gdObject);
		}

		IdentifierInfo Resolve(Guid gdObject, string stName, bool bTypeNames)
		{
			AppModel model = Model(gdObject);
			PathExpression path = IecParser.TryParseExpression(stName) as PathExpression;
			return model != null && path != null ? model.Resolve(path, model.SignatureOf(gdObject), bTypeNames) : null;
		}

		public IIdentifierInfo[] GetIdentifierInfo(Guid gdObject, string stName)
		{
			IdentifierInfo info = Resolve(gdObject, stName, true);
			return info != null ? new IIdentifierInfo[] { info } : s_none;
		}

		public IIdentifierInfo[] GetIdentifierInfo(string stName)
		{
			return GetIdentifierInfo(Guid.Empty, stName);
		}

		public IExpressionInfo GetExpressionInfo(Guid gdObject, string stExpression)
		{
			return Resolve(gdObject, stExpression, false);
		}

		public ISignature[] FindSignature(string stName)
		{
			AppModel model = Model(Guid.Empty);
			Signature signature = model != null ? model.FindPou(stName) : null;
			return signature != null ? new ISignature[] { signature } : new ISignature[0];
		}

		/// <summary>The members of a struct, global variable list or program the access path stands for.</summary>
		public IIdentifierInfo[] FindSubelements(Guid gdObject, string stAccessPath, FindSubelementsFlags flags, out bool bVerbose)
		{
			bVerbose = false;
			IdentifierInfo info = Resolve(gdObject, stAccessPath, false);
			UserdefType userdef = info != null ? info.Type as UserdefType : null;
			if (userdef == null)
				return s_none;
			return userdef.Signature.Variables
				.Where(v => (flags & FindSubelementsFlags.EX_ConstantNames) == 0 || !v.GetFlag(VarFlag.Constant))
				.Select(v => (IIdentifierInfo)IdentifierInfo.Of(v)).ToArray();
		}

		public IPrecompileScope5 CreatePrecompileScope(Guid gdObject)
		{
			return this;
		}
	}

	/// <summary>Formats values as IEC literals, e.g. 5 as "5" or "16#5", "abc" as "'abc'", TRUE, T#1s500ms.</summary>
	public class ConverterToIEC : IConverterToIEC
	{
		readonly bool _bPrefixes, _bQuoteStrings;
		readonly DisplayMode _mode;

		public ConverterToIEC(bool bPrefixes, bool bQuoteStrings, DisplayMode mode)
		{
			_bPrefixes = bPrefixes;
			_bQuoteStrings = bQuoteStrings;
			_mode = mode;
		}

		static readonly TypeClass[] s_integers =
		{
			TypeClass.SInt, TypeClass.USInt, TypeClass.Byte, TypeClass.Int, TypeClass.UInt, TypeClass.Word,
			TypeClass.DInt, TypeClass.UDInt, TypeClass.DWord, TypeClass.LInt, TypeClass.ULInt, TypeClass.LWord
		};

		/// <summary>The .NET value of an IEC literal for a type, e.g. (short)5 for "5" and INT; throws FormatException.</summary>
		public static object ToValue(string stLiteral, TypeClass typeClass)
		{
			LiteralExpression literal = IecParser.TryParseExpression(stLiteral) as LiteralExpression;
			if (literal == null && (typeClass == TypeClass.String || typeClass == TypeClass.WString))
				return stLiteral;
			if (literal == null)
				throw new FormatException("Not a literal: " + stLiteral);
			try
			{
				return ConvertValue(literal.Value, typeClass);
			}
			catch (Exception e) when (e is InvalidCastException || e is OverflowException)
			{
				throw new FormatException("Not a literal of " + typeClass + ": " + stLiteral, e);
			}
		}

		static object ConvertValue(object value, TypeClass typeClass)
		{
			CultureInfo inv = CultureInfo.InvariantCulture;
			switch (typeClass)
			{
				case TypeClass.Bool: case TypeClass.Bit: return value is bool ? value : Convert.ToDecimal(value, inv) != 0;
				case TypeClass.SInt: return Convert.ToSByte(value, inv);
				case TypeClass.USInt: case TypeClass.Byte: return Convert.ToByte(value, inv);
				case TypeClass.Int: return Convert.ToInt16(value, inv);
				case TypeClass.UInt: case TypeClass.Word: return Convert.ToUInt16(value, inv);
				case TypeClass.DInt: return Convert.ToInt32(value, inv);
				case TypeClass.UDInt: case TypeClass.DWord: return Convert.ToUInt32(value, inv);
				case TypeClass.LInt: return Convert.ToInt64(value, inv);
				case TypeClass.ULInt: case TypeClass.LWord: return Convert.ToUInt64(value, inv);
				case TypeClass.Real: return Convert.ToSingle(value, inv);
				case TypeClass.LReal: return Convert.ToDouble(value, inv);
				case TypeClass.Time: case TypeClass.LTime: case TypeClass.TimeOfDay: case TypeClass.LTimeOfDay:
					return value is TimeSpan ? value : TimeSpan.FromMilliseconds(Convert.ToDouble(value, inv));
				case TypeClass.Date: case TypeClass.LDate: case TypeClass.DateAndTime: case TypeClass.LDateAndTime:
					return (DateTime)value;
				default: return Convert.ToString(value, inv);
			}
		}

		/// <summary>The value a variable of a type starts with when it has no initial value.</summary>
		public static object DefaultValue(TypeClass typeClass)
		{
			switch (typeClass)
			{
				case TypeClass.Real: case TypeClass.LReal: return 0.0;
				case TypeClass.Bool: case TypeClass.Bit: return false;
				case TypeClass.Date: case TypeClass.LDate: case TypeClass.DateAndTime: case TypeClass.LDateAndTime: return new DateTime(1970, 1, 1);
				case TypeClass.Time: case TypeClass.LTime: case TypeClass.TimeOfDay: case TypeClass.LTimeOfDay: return TimeSpan.Zero;
				case TypeClass.String: case TypeClass.WString: case TypeClass.Char: case TypeClass.WChar: return string.Empty;
				default: return 0m;
			}
		}

		public string GetLiteralText(object value, TypeClass typeClass)
		{
			if (value == null)
				return string.Empty;
			if (value is string && typeClass != TypeClass.String && typeClass != TypeClass.WString && typeClass != TypeClass.Char && typeClass != TypeClass.WChar)
			{
				try
				{
					value = ToValue((string)value, typeClass);
				}
				catch (FormatException)
				{
					return (string)value;
				}
			}
			value = ConvertValue(value, typeClass);
			int nInteger = Array.IndexOf(s_integers, typeClass);
			if (nInteger >= 0 && _mode != DisplayMode.Decimal)
			{
				ulong nBits = Convert.ToDecimal(value) < 0 ? unchecked((ulong)Convert.ToInt64(value)) & (ulong.MaxValue >> (64 - (8 << (nInteger / 3)))) : Convert.ToUInt64(value);
				string stDigits = _mode == DisplayMode.Hexadecimal ? nBits.ToString("X") : Convert.ToString(unchecked((long)nBits), 2);
				return (_bPrefixes ? (_mode == DisplayMode.Hexadecimal ? "16#" : "2#") : "") + stDigits;
			}
			switch (typeClass)
			{
				case TypeClass.Bool: case TypeClass.Bit: return (bool)value ? "TRUE" : "FALSE";
				case TypeClass.Real: return ((float)value).ToString("R", CultureInfo.InvariantCulture);
				case TypeClass.LReal: return ((double)value).ToString("R", CultureInfo.InvariantCulture);
				case TypeClass.String: case TypeClass.Char: return Quote((string)value, '\'');
				case TypeClass.WString: case TypeClass.WChar: return Quote((string)value, '"');
				case TypeClass.Time: return "T#" + Duration((TimeSpan)value);
				case TypeClass.LTime: return "LTIME#" + Duration((TimeSpan)value);
				case TypeClass.TimeOfDay: case TypeClass.LTimeOfDay:
					return (typeClass == TypeClass.TimeOfDay ? "TOD#" : "LTOD#") + ((TimeSpan)value).ToString(@"h\:mm\:ss\.FFFFFFF", CultureInfo.InvariantCulture).TrimEnd('.');
				case TypeClass.Date: case TypeClass.LDate:
					return (typeClass == TypeClass.Date ? "D#" : "LDATE#") + ((DateTime)value).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
				case TypeClass.DateAndTime: case TypeClass.LDateAndTime:
					return (typeClass == TypeClass.DateAndTime ? "DT#" : "LDT#") + ((DateTime)value).ToString("yyyy-MM-dd-HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture).TrimEnd('.');
				default: return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
		}

		string Quote(string st, char cQuote)
		{
			if (!_bQuoteStrings)
				return st;
			StringBuilder sb = new StringBuilder().Append(cQuote);
			foreach (char c in st)
			{
				switch (c)
				{
					case '$': sb.Append("$$"); break;
					case '\n': sb.Append("$N"); break;
					case '\r': sb.Append("$R"); break;
					case '\t': sb.Append("$T"); break;
					case '\f': sb.Append("$P"); break;
					default: sb.Append(c == cQuote ? "$" + c : c.ToString()); break;
				}
			}
			return sb.Append(cQuote).ToString();
		}

		static string Duration(TimeSpan span)
		{
			StringBuilder sb = new StringBuilder(span < TimeSpan.Zero ? "-" : "");
			span = span.Duration();
			long[] parts = { span.Days, span.Hours, span.Minutes, span.Seconds, span.Milliseconds, span.Ticks % TimeSpan.TicksPerMillisecond / 10 };
			string[] units = { "d", "h", "m", "s", "ms", "us" };
			for (int i = 0; i < parts.Length; i++)
			{
				if (parts[i] != 0)
					sb.Append(parts[i]).Append(units[i]);
			}
			return sb.Length == 0 || sb.ToString() == "-" ? "0ms" : sb.ToString();
		}
	}

	/// <summary>Parses pasted declarations "a, b : INT := 1;", with or without VAR_GLOBAL ... END_VAR.</summary>
	internal class DeclarationParser : IScanner, IParser3
	{
		static readonly Regex s_declaration = new Regex(@"^\s*([A-Za-z_]\w*(?:\s*,\s*[A-Za-z_]\w*)*)\s*:(?!=)\s*(.+?)\s*(?::=\s*(.+?))?\s*$", RegexOptions.Singleline);
		readonly string _stText;

		public DeclarationParser(string stText)
		{
			_stText = stText ?? string.Empty;
		}

		public ISignature ParseGlobalVarlist(string stName)
		{
			Signature signature = new Signature(null, 0, stName, Guid.Empty, Operator.GlobalVariableList);
			string stText = Regex.Replace(_stText, @"\(\*.*?\*\)|//[^\n]*", " ", RegexOptions.Singleline);
			stText = Regex.Replace(stText, @"\b(VAR_GLOBAL|VAR|END_VAR|CONSTANT|RETAIN|PERSISTENT)\b", " ", RegexOptions.IgnoreCase);
			foreach (string stStatement in stText.Split(';').Where(s => s.Trim().Length > 0))
			{
				Match match = s_declaration.Match(stStatement);
				if (!match.Success || IecParser.TryParseType(match.Groups[2].Value) == null)
				{
					signature.MessageList.Add("Not a declaration: " + stStatement.Trim());
					continue;
				}
				foreach (string stVariable in match.Groups[1].Value.Split(','))
				{
					VariableXml declaration = new VariableXml { Name = stVariable.Trim(), Type = match.Groups[2].Value, Init = match.Groups[3].Success ? match.Groups[3].Value : null };
					signature.Variables.Add(new Variable(signature, declaration));
				}
			}
			if (signature.Variables.Count == 0 && signature.MessageList.Count == 0)
				signature.MessageList.Add("No declarations");
			return signature;
		}
	}
}
