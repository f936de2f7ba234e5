// Stand-in of the ElreVia IDE: the language model of an application, built from the declarations of its
// global variable lists, programs and struct types in the project file: types, signatures, variables,
// name lookup, evaluation of constant expressions and the initial values of all variables.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PELTELOR.ElreVia.ApplicationObject;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Projects;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
	internal class IecType : IType
	{
		readonly string _stName;

		public IecType(TypeClass typeClass, string stName)
		{
			Class = typeClass;
			_stName = stName;
		}

		public TypeClass Class { get; private set; }
		public virtual IType DeRefType => this;
		public virtual IType BaseType => null;

		public override string ToString()
		{
			return _stName;
		}
	}

	internal class ArrayDimension : IArrayDimension
	{
		public ArrayDimension(Expression lower, Expression upper)
		{
			LowerBorder = lower;
			UpperBorder = upper;
		}

		public IExpression LowerBorder { get; private set; }
		public IExpression UpperBorder { get; private set; }

		public override string ToString()
		{
			return LowerBorder + ".." + UpperBorder;
		}
	}

	internal class ArrayType : IecType, IArrayType
	{
		public ArrayType(IType baseType, ArrayDimension[] dimensions, Signature scope)
			: base(TypeClass.Array, "ARRAY [" + string.Join(", ", (object[])dimensions) + "] OF " + baseType)
		{
			Base = baseType;
			Dimensions = dimensions;
			Scope = scope;
		}

		public IType Base { get; private set; }
		public IArrayDimension[] Dimensions { get; private set; }
		/// <summary>The signature the type is declared in, whose names the bounds use.</summary>
		public Signature Scope { get; private set; }
		public override IType DeRefType => Base;
	}

	internal class UserdefType : IecType, IUserdefType
	{
		public UserdefType(Signature signature)
			: base(TypeClass.Userdef, signature.Name)
		{
			Signature = signature;
		}

		public Signature Signature { get; private set; }
		public int SignatureId => Signature.Id;
	}

	internal class SubrangeType : IecType, ISubrangeType2
	{
		public SubrangeType(IecType baseType, Expression lower, Expression upper)
			: base(TypeClass.Subrange, baseType + "(" + lower + ".." + upper + ")")
		{
			_baseType = baseType;
			LowerBorder = lower;
			UpperBorder = upper;
		}

		readonly IecType _baseType;
		public override IType BaseType => _baseType;
		public IExpression LowerBorder { get; private set; }
		public IExpression UpperBorder { get; private set; }
	}

	internal class Variable : IVariable
	{
		readonly VariableXml _declaration;
		IType _type;
		Expression _initial;
		bool _bTypeResolved, _bInitialParsed;

		public Variable(Signature owner, VariableXml declaration)
		{
			Owner = owner;
			_declaration = declaration;
		}

		public Signature Owner { get; private set; }
		public string Name => _declaration.Name;
		public string OrgName => _declaration.Name;
		public string Comment => _declaration.Comment ?? string.Empty;
		public string TypeText => _declaration.Type;
		public IType OriginalType => Type;

		public IType Type
		{
			get
			{
				if (!_bTypeResolved && Owner.Model != null)
				{
					_bTypeResolved = true;
					_type = Owner.Model.ResolveType(IecParser.TryParseType(_declaration.Type), Owner);
				}
				return _type;
			}
		}

		public IExpression Initial
		{
			get
			{
				if (!_bInitialParsed)
					_initial = IecParser.TryParseInitializer(_declaration.Init);
				_bInitialParsed = true;
				return _initial;
			}
		}

		public bool GetFlag(VarFlag flag)
		{
			return flag == VarFlag.Constant && _declaration.Constant;
		}

		public bool HasFlag(VarFlag flag)
		{
			return GetFlag(flag);
		}

		public bool HasAttribute(string stAttribute)
		{
			return false;
		}

		public string GetAttributeValue(string stAttribute)
		{
			return null;
		}

		public override string ToString()
		{
			return Name;
		}
	}

	internal class Signature : ISignature
	{
		UserdefType _type;

		public Signature(AppModel model, int nId, string stName, Guid objectGuid, Operator kind)
		{
			Model = model;
			Id = nId;
			Name = stName;
			ObjectGuid = objectGuid;
			POUType = kind;
		}

		public AppModel Model { get; private set; }
		public int Id { get; private set; }
		public string Name { get; private set; }
		public Guid ObjectGuid { get; private set; }
		public Operator POUType { get; private set; }
		public readonly List<Variable> Variables = new List<Variable>();
		public readonly List<string> MessageList = new List<string>();
		public UserdefType Type => _type ?? (_type = new UserdefType(this));
		public IVariable[] All => Variables.ToArray();
		public IVariable[] Constant => Variables.Where(v => v.GetFlag(VarFlag.Constant)).ToArray();
		public string[] Messages => MessageList.ToArray();

		public Variable Find(string stName)
		{
			return Variables.FirstOrDefault(v => string.Equals(v.Name, stName, StringComparison.OrdinalIgnoreCase));
		}

		public bool GetFlag(SignatureFlag flag)
		{
			return false;
		}

		public string GetAttributeValue(string stAttribute)
		{
			return null;
		}

		public override string ToString()
		{
			return Name;
		}
	}

	internal class IdentifierInfo : IIdentifierInfo2, IExpressionInfo
	{
		public IdentifierInfo(Signature signature, Variable variable, IType type)
		{
			Signature = signature;
			Variable = variable;
			Type = type;
		}

		public string Name => Variable != null ? Variable.Name : Signature.Name;
		public string Comment => Variable != null ? ((Variable)Variable).Comment : string.Empty;
		public IdentifierInfoFlags Flags => Variable != null ? IdentifierInfoFlags.IsVariable : IdentifierInfoFlags.IsSignature;
		public ISignature Signature { get; private set; }
		public IVariable Variable { get; private set; }
		public IType Type { get; private set; }

		public static IdentifierInfo Of(Variable variable)
		{
			return new IdentifierInfo(variable.Owner, variable, variable.Type);
		}
	}

	internal class AppModel : ICompileContext, IScope
	{
		static readonly Dictionary<string, AppModel> s_models = new Dictionary<string, AppModel>();
		static readonly Dictionary<string, TypeClass> s_elementary = new Dictionary<string, TypeClass>(StringComparer.OrdinalIgnoreCase)
		{
			{ "BOOL", TypeClass.Bool }, { "BIT", TypeClass.Bit }, { "BYTE", TypeClass.Byte }, { "WORD", TypeClass.Word },
			{ "DWORD", TypeClass.DWord }, { "LWORD", TypeClass.LWord }, { "SINT", TypeClass.SInt }, { "INT", TypeClass.Int },
			{ "DINT", TypeClass.DInt }, { "LINT", TypeClass.LInt }, { "USINT", TypeClass.USInt }, { "UINT", TypeClass.UInt },
			{ "UDINT", TypeClass.UDInt }, { "ULINT", TypeClass.ULInt }, { "REAL", TypeClass.Real }, { "LREAL", TypeClass.LReal },
			{ "STRING", TypeClass.String }, { "WSTRING", TypeClass.WString }, { "TIME", TypeClass.Time }, { "LTIME", TypeClass.LTime },
			{ "DATE", TypeClass.Date }, { "LDATE", TypeClass.LDate }, { "DATE_AND_TIME", TypeClass.DateAndTime }, { "DT", TypeClass.DateAndTime },
			{ "LDATE_AND_TIME", TypeClass.LDateAndTime }, { "LDT", TypeClass.LDateAndTime }, { "TIME_OF_DAY", TypeClass.TimeOfDay },
			{ "TOD", TypeClass.TimeOfDay }, { "LTIME_OF_DAY", TypeClass.LTimeOfDay }, { "LTOD", TypeClass.LTimeOfDay },
			{ "CHAR", TypeClass.Char }, { "WCHAR", TypeClass.WChar }
		};

		AppModel(int nProjectHandle, Guid applicationGuid)
		{
			ProjectHandle = nProjectHandle;
			ApplicationGuid = applicationGuid;
			ObjectManager om = ObjectManager.Instance;
			foreach (Guid guid in om.GetMetaObjectStub(nProjectHandle, applicationGuid).SubObjectGuids)
			{
				PouObject pou = om.GetObjectToRead(nProjectHandle, guid).Object as PouObject;
				if (pou == null)
					continue;
				Operator kind = pou.Kind == PouKind.Program ? Operator.Program : pou.Kind == PouKind.Struct ? Operator.Struct : Operator.GlobalVariableList;
				Signature signature = new Signature(this, Signatures.Count, pou.Declaration.Name, guid, kind);
				foreach (VariableXml declaration in pou.Declaration.Variables)
					signature.Variables.Add(new Variable(signature, declaration));
				Signatures.Add(signature);
			}
		}

		public int ProjectHandle { get; private set; }
		public Guid ApplicationGuid { get; private set; }
		public readonly List<Signature> Signatures = new List<Signature>();
		public ISignature[] AllSignatures => Signatures.ToArray<ISignature>();

		public ISignature this[int nSignatureId] => nSignatureId >= 0 && nSignatureId < Signatures.Count ? Signatures[nSignatureId] : null;

		public IScope CreateGlobalIScope()
		{
			return this;
		}

		/// <summary>
		/// The model of an application, built on first use. The POUs and their declarations are fixed when the project
		/// is loaded (a reload gets a new handle), so the model is kept until RemoveLanguageModelOfObject forgets it.
		/// </summary>
		public static AppModel Get(int nProjectHandle, Guid applicationGuid)
		{
			if (!ObjectManager.Instance.ExistsObject(nProjectHandle, applicationGuid))
				return null;
			string stKey = nProjectHandle + ":" + applicationGuid;
			AppModel model;
			lock (s_models)
			{
				if (!s_models.TryGetValue(stKey, out model))
					s_models[stKey] = model = new AppModel(nProjectHandle, applicationGuid);
			}
			return model;
		}

		/// <summary>The model of an application in the first loaded project that has it.</summary>
		public static AppModel Get(Guid applicationGuid)
		{
			foreach (IProject project in ObjectManager.Instance.Projects)
			{
				if (ObjectManager.Instance.ExistsObject(project.Handle, applicationGuid))
					return Get(project.Handle, applicationGuid);
			}
			return null;
		}

		/// <summary>The model of the application an object belongs to; for other objects, of the first application.</summary>
		public static AppModel ForObject(Guid objectGuid)
		{
			ObjectManager om = ObjectManager.Instance;
			foreach (IProject project in om.Projects)
			{
				if (objectGuid == Guid.Empty || !om.ExistsObject(project.Handle, objectGuid))
					continue;
				IMetaObjectStub application = new ObjectManagerUtilities.ObjectManagerUtilities().FindOwningObject(project.Handle, objectGuid, typeof(IApplicationObject));
				if (application != null)
					return Get(project.Handle, application.ObjectGuid);
			}
			foreach (IProject project in om.Projects)
			{
				foreach (Guid guid in om.GetAllObjects(project.Handle))
				{
					if (typeof(IApplicationObject).IsAssignableFrom(om.GetMetaObjectStub(project.Handle, guid).ObjectType))
						return Get(project.Handle, guid);
				}
			}
			return null;
		}

		public static void Forget(int nProjectHandle)
		{
			lock (s_models)
			{
				foreach (string stKey in s_models.Keys.Where(k => k.StartsWith(nProjectHandle + ":")).ToList())
					s_models.Remove(stKey);
			}
		}

		public Signature FindPou(string stName)
		{
			return Signatures.FirstOrDefault(s => string.Equals(s.Name, stName, StringComparison.OrdinalIgnoreCase));
		}

		public Signature SignatureOf(Guid objectGuid)
		{
			return Signatures.FirstOrDefault(s => s.ObjectGuid == objectGuid);
		}

		public IType ResolveType(TypeSyntax syntax, Signature scope)
		{
			if (syntax == null)
				return null;
			if (syntax.Dimensions != null)
			{
				IType baseType = ResolveType(syntax.Base, scope);
				if (baseType == null)
					return null;
				ArrayDimension[] dimensions = syntax.Dimensions.Select(d => new ArrayDimension(Bind(d.Key, scope), Bind(d.Value, scope))).ToArray();
				return new ArrayType(baseType, dimensions, scope);
			}
			TypeClass typeClass;
			if (s_elementary.TryGetValue(syntax.Name, out typeClass))
			{
				IecType type = new IecType(typeClass, syntax.Name.ToUpperInvariant() + (syntax.Length != null ? "(" + Bind(syntax.Length, scope) + ")" : ""));
				return syntax.Lower == null ? type : new SubrangeType(type, Bind(syntax.Lower, scope), Bind(syntax.Upper, scope));
			}
			Signature signature = FindPou(syntax.Name);
			return signature != null && signature.POUType == Operator.Struct ? signature.Type : null;
		}

		/// <summary>Resolves the variable accesses in an expression.</summary>
		Expression Bind(Expression expression, Signature scope)
		{
			PathExpression path = expression as PathExpression;
			if (path != null)
				Resolve(path, scope, false);
			OperatorExpression op = expression as OperatorExpression;
			if (op != null)
			{
				foreach (IExpression operand in op.Operands)
					Bind((Expression)operand, scope);
			}
			return expression;
		}

		/// <summary>
		/// Looks a variable access up: the first name in the scope's variables, then among the global variable
		/// lists and programs (and struct types if bTypeNames, for a lone name), then among the global variables.
		/// Names are set to their declared spelling. Returns null when the access is not valid.
		/// </summary>
		public IdentifierInfo Resolve(PathExpression path, Signature scope, bool bTypeNames)
		{
			string stRoot = path.Steps[0].Member;
			Variable variable = scope != null ? scope.Find(stRoot) : null;
			Signature pou = FindPou(stRoot);
			if (variable == null && pou != null && (pou.POUType != Operator.Struct || (bTypeNames && path.Steps.Count == 1)))
				return Resolve(path, scope, new IdentifierInfo(pou, null, pou.Type));
			if (variable == null)
			{
				variable = Signatures.Where(s => s.POUType == Operator.GlobalVariableList).Select(s => s.Find(stRoot)).FirstOrDefault(v => v != null);
				if (variable == null)
					return null;
			}
			return Resolve(path, scope, IdentifierInfo.Of(variable));
		}

		IdentifierInfo Resolve(PathExpression path, Signature scope, IdentifierInfo info)
		{
			path.Steps[0].Member = info.Name;
			foreach (PathExpression.Step step in path.Steps.Skip(1))
			{
				if (step.Member != null)
				{
					UserdefType userdef = info.Type as UserdefType;
					Variable member = userdef != null ? userdef.Signature.Find(step.Member) : null;
					if (member == null)
						return null;
					step.Member = member.Name;
					info = IdentifierInfo.Of(member);
					continue;
				}
				ArrayType array = info.Type as ArrayType;
				if (array == null || array.Dimensions.Length != step.Indices.Count)
					return null;
				for (int i = 0; i < step.Indices.Count; i++)
				{
					int nIndex, nLower, nUpper;
					Bind(step.Indices[i], scope);
					if (TryEvaluateInt(step.Indices[i], scope, out nIndex) && TryGetBounds(array.Dimensions[i], array.Scope, out nLower, out nUpper)
						&& (nIndex < nLower || nIndex > nUpper))
						return null;
				}
				info = new IdentifierInfo((Signature)info.Signature, (Variable)info.Variable, array.Base);
			}
			path.Info = info;
			path.Type = info.Type;
			return info;
		}

		public bool TryGetBounds(IArrayDimension dimension, Signature scope, out int nLower, out int nUpper)
		{
			nUpper = 0;
			return TryEvaluateInt((Expression)dimension.LowerBorder, scope, out nLower) && TryEvaluateInt((Expression)dimension.UpperBorder, scope, out nUpper);
		}

		public bool TryEvaluateInt(Expression expression, Signature scope, out int nValue)
		{
			object value = Evaluate(expression, scope, 0);
			nValue = 0;
			if (!(value is decimal) || (decimal)value != decimal.Truncate((decimal)value) || Math.Abs((decimal)value) > int.MaxValue)
				return false;
			nValue = (int)(decimal)value;
			return true;
		}

		/// <summary>
		/// The value of a constant expression: literals, constants and + - * / MOD on numbers.
		/// Integers are decimal, reals double. Null when the expression is not constant.
		/// </summary>
		public object Evaluate(Expression expression, Signature scope, int nDepth)
		{
			if (expression == null || nDepth > 32)
				return null;
			LiteralExpression literal = expression as LiteralExpression;
			if (literal != null)
				return literal.Value;
			PathExpression path = expression as PathExpression;
			if (path != null)
			{
				IdentifierInfo info = path.Info ?? Resolve(path, scope, false);
				Variable variable = info != null ? (Variable)info.Variable : null;
				if (variable == null || !variable.GetFlag(VarFlag.Constant) || path.Steps[path.Steps.Count - 1].Member == null)
					return null;
				return Evaluate((Expression)variable.Initial, variable.Owner, nDepth + 1);
			}
			OperatorExpression op = expression as OperatorExpression;
			if (op == null)
				return null;
			object left = Evaluate((Expression)op.Operands[0], scope, nDepth);
			if (op.Code == Operator.Neg)
				return left is decimal ? -(decimal)left : left is double ? (object)-(double)left : null;
			object right = Evaluate((Expression)op.Operands[1], scope, nDepth);
			if (!(left is decimal || left is double) || !(right is decimal || right is double))
				return null;
			try
			{
				if (left is decimal && right is decimal)
				{
					decimal a = (decimal)left, b = (decimal)right;
					switch (op.Code)
					{
						case Operator.Add: return a + b;
						case Operator.Sub: return a - b;
						case Operator.Mul: return a * b;
						case Operator.Div: return decimal.Truncate(a / b);
						default: return a % b;
					}
				}
				double x = Convert.ToDouble(left, CultureInfo.InvariantCulture), y = Convert.ToDouble(right, CultureInfo.InvariantCulture);
				switch (op.Code)
				{
					case Operator.Add: return x + y;
					case Operator.Sub: return x - y;
					case Operator.Mul: return x * y;
					case Operator.Div: return x / y;
					default: return x % y;
				}
			}
			catch (ArithmeticException)
			{
				return null;
			}
		}

		/// <summary>The initial values of all variables of the global variable lists and programs, by element or member.</summary>
		public IDictionary<string, string> InitialValues()
		{
			Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			ConverterToIEC converter = new ConverterToIEC(true, true, DisplayMode.Decimal);
			foreach (Signature signature in Signatures.Where(s => s.POUType != Operator.Struct))
			{
				foreach (Variable variable in signature.Variables)
					AddInitialValues(values, converter, signature.Name + "." + variable.Name, variable.Type, (Expression)variable.Initial, signature, 0);
			}
			return values;
		}

		void AddInitialValues(Dictionary<string, string> values, ConverterToIEC converter, string stPath, IType type, Expression initial, Signature scope, int nDepth)
		{
			InitializerExpression initializer = initial as InitializerExpression;
			ArrayType array = type as ArrayType;
			UserdefType userdef = type as UserdefType;
			if (array != null)
			{
				List<int[]> indices = ElementIndices(array);
				for (int i = 0; i < indices.Count; i++)
				{
					Expression element = initializer != null && initializer.Members == null && i < initializer.Elements.Count ? initializer.Elements[i] : null;
					AddInitialValues(values, converter, stPath + "[" + string.Join(", ", indices[i]) + "]", array.Base, element, scope, nDepth);
				}
			}
			else if (userdef != null && userdef.Signature.POUType == Operator.Struct && nDepth < 16)
			{
				foreach (Variable member in userdef.Signature.Variables)
				{
					Expression memberInitial = initializer != null && initializer.Members != null
						? initializer.Members.Where(m => string.Equals(m.Key, member.Name, StringComparison.OrdinalIgnoreCase)).Select(m => m.Value).FirstOrDefault() : null;
					if (memberInitial != null)
						AddInitialValues(values, converter, stPath + "." + member.Name, member.Type, memberInitial, scope, nDepth + 1);
					else
						AddInitialValues(values, converter, stPath + "." + member.Name, member.Type, (Expression)member.Initial, userdef.Signature, nDepth + 1);
				}
			}
			else if (type != null && !(type is UserdefType))
			{
				TypeClass typeClass = type.BaseType != null ? type.BaseType.Class : type.Class;
				object value = Evaluate(initial, scope, 0);
				if (value == null && type is ISubrangeType2)
					value = Evaluate((Expression)((ISubrangeType2)type).LowerBorder, scope, 0);
				values[stPath] = converter.GetLiteralText(value ?? ConverterToIEC.DefaultValue(typeClass), typeClass);
			}
		}

		/// <summary>The indices of all elements of an array, the last index changing fastest; empty when a bound is not constant.</summary>
		public List<int[]> ElementIndices(ArrayType array)
		{
			List<int[]> result = new List<int[]> { new int[0] };
			foreach (IArrayDimension dimension in array.Dimensions)
			{
				int nLower, nUpper;
				if (!TryGetBounds(dimension, array.Scope, out nLower, out nUpper))
					return new List<int[]>();
				result = result.SelectMany(prefix => Enumerable.Range(nLower, Math.Max(0, nUpper - nLower + 1)).Select(i => prefix.Concat(new[] { i }).ToArray())).ToList();
			}
			return result;
		}
	}
}
