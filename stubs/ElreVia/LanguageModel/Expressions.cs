// Stand-in of the ElreVia IDE: expressions of the language model and the parser of IEC texts (expressions,
// literals, initial values and type texts).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
	internal abstract class Expression : IExpression3, IExpression6
	{
		public IType Type { get; set; }

		public virtual bool IsLiteral
		{
			get { return false; }
		}

		public virtual ILiteralValue Literal(IScope scope)
		{
			return null;
		}

		public virtual IVariable GetVariable(IScope scope)
		{
			return null;
		}

		public virtual IIdentifierInfo2 IdentifierInfo
		{
			get { return null; }
		}
	}

	internal class LiteralExpression : Expression, ILiteralExpression, ILiteralValue
	{
		/// <summary>decimal for integers, double, bool, string, TimeSpan or DateTime.</summary>
		public readonly object Value;
		readonly string _stText;

		public LiteralExpression(object value, string stText)
		{
			Value = value;
			_stText = stText;
		}

		public override bool IsLiteral
		{
			get { return true; }
		}

		public override ILiteralValue Literal(IScope scope)
		{
			return this;
		}

		public int GetInt(out bool bOverflow)
		{
			bOverflow = false;
			try
			{
				return Convert.ToInt32(Value, CultureInfo.InvariantCulture);
			}
			catch (OverflowException)
			{
				bOverflow = true;
				return 0;
			}
		}

		public override string ToString()
		{
			return _stText;
		}
	}

	/// <summary>A variable access: a name followed by members (".x") and indices ("[1, 2]").</summary>
	internal class PathExpression : Expression, IVariableExpression
	{
		public class Step
		{
			public string Member;
			public List<Expression> Indices;
		}

		public readonly List<Step> Steps = new List<Step>();
		/// <summary>Set when the expression was resolved in an application.</summary>
		public IdentifierInfo Info;

		public string Name
		{
			get { return ToString(); }
		}

		public override IVariable GetVariable(IScope scope)
		{
			return Info != null ? Info.Variable : null;
		}

		public override IIdentifierInfo2 IdentifierInfo
		{
			get { return Info; }
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (Step step in Steps)
			{
				if (step.Member != null)
					sb.Append(sb.Length > 0 ? "." : "").Append(step.Member);
				else
					sb.Append("[").Append(string.Join(", ", step.Indices)).Append("]");
			}
			return sb.ToString();
		}
	}

	internal class OperatorExpression : Expression, IOperatorExpression
	{
		public OperatorExpression(Operator code, params Expression[] operands)
		{
			Code = code;
			Operands = operands;
		}

		public Operator Code { get; private set; }
		public IExpression[] Operands { get; private set; }

		static int Precedence(IExpression e)
		{
			OperatorExpression op = e as OperatorExpression;
			if (op == null || op.Code == Operator.Neg)
				return 3;
			return op.Code == Operator.Add || op.Code == Operator.Sub ? 1 : 2;
		}

		public override string ToString()
		{
			if (Code == Operator.Neg)
				return "-" + Operand(0, 3);
			string stSymbol = Code == Operator.Add ? " + " : Code == Operator.Sub ? " - " : Code == Operator.Mul ? " * " : Code == Operator.Div ? " / " : " MOD ";
			return Operand(0, Precedence(this)) + stSymbol + Operand(1, Precedence(this) + 1);
		}

		string Operand(int i, int nMinPrecedence)
		{
			return Precedence(Operands[i]) < nMinPrecedence ? "(" + Operands[i] + ")" : Operands[i].ToString();
		}
	}

	/// <summary>An initial value of an array ("[1, 2, 3(0)]", repetitions expanded) or of a struct ("(x := 1.5)").</summary>
	internal class InitializerExpression : Expression
	{
		public readonly List<Expression> Elements = new List<Expression>();
		public readonly List<KeyValuePair<string, Expression>> Members;

		public InitializerExpression(bool bStruct)
		{
			if (bStruct)
				Members = new List<KeyValuePair<string, Expression>>();
		}

		public override string ToString()
		{
			if (Members != null)
				return "(" + string.Join(", ", Members.Select(m => m.Key + " := " + m.Value)) + ")";
			return "[" + string.Join(", ", Elements) + "]";
		}
	}

	/// <summary>A type text as parsed, before its names are looked up.</summary>
	internal class TypeSyntax
	{
		public string Name;
		public Expression Length;
		public List<KeyValuePair<Expression, Expression>> Dimensions;
		public Expression Lower, Upper;
		public TypeSyntax Base;
	}

	/// <summary>A recursive descent parser of IEC texts. Its methods throw FormatException on a syntax error.</summary>
	internal class IecParser
	{
		const int MaxRepetition = 100000;
		readonly string _st;
		int _nPos;

		public IecParser(string st)
		{
			_st = st ?? string.Empty;
		}

		public static Expression TryParseExpression(string st)
		{
			return TryParse(st, p => p.ParseExpression());
		}

		public static Expression TryParseInitializer(string st)
		{
			return string.IsNullOrWhiteSpace(st) ? null : TryParse(st, p => p.ParseInitializer());
		}

		public static TypeSyntax TryParseType(string st)
		{
			return TryParse(st, p => p.ParseType());
		}

		static T TryParse<T>(string st, Func<IecParser, T> parse) where T : class
		{
			try
			{
				IecParser parser = new IecParser(st);
				T result = parse(parser);
				return parser.AtEnd ? result : null;
			}
			catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException)
			{
				return null;
			}
		}

		public bool AtEnd
		{
			get
			{
				SkipSpace();
				return _nPos >= _st.Length;
			}
		}

		void SkipSpace()
		{
			while (_nPos < _st.Length && char.IsWhiteSpace(_st[_nPos]))
				_nPos++;
		}

		char Peek(int nOffset = 0)
		{
			return _nPos + nOffset < _st.Length ? _st[_nPos + nOffset] : '\0';
		}

		public bool Eat(string stToken)
		{
			SkipSpace();
			if (string.CompareOrdinal(_st, _nPos, stToken, 0, stToken.Length) != 0)
				return false;
			_nPos += stToken.Length;
			return true;
		}

		public void Expect(string stToken)
		{
			if (!Eat(stToken))
				throw Error("'" + stToken + "' expected");
		}

		FormatException Error(string stMessage)
		{
			return new FormatException(stMessage + " at " + _nPos + " in \"" + _st + "\"");
		}

		static bool IsIdentChar(char c)
		{
			return char.IsLetterOrDigit(c) || c == '_';
		}

		public string PeekIdent()
		{
			SkipSpace();
			if (!char.IsLetter(Peek()) && Peek() != '_')
				return null;
			int nEnd = _nPos;
			while (nEnd < _st.Length && IsIdentChar(_st[nEnd]))
				nEnd++;
			return _st.Substring(_nPos, nEnd - _nPos);
		}

		public string Ident()
		{
			string stIdent = PeekIdent();
			if (stIdent == null)
				throw Error("Identifier expected");
			_nPos += stIdent.Length;
			return stIdent;
		}

		public bool EatKeyword(string stKeyword)
		{
			string stIdent = PeekIdent();
			if (stIdent == null || !stIdent.Equals(stKeyword, StringComparison.OrdinalIgnoreCase))
				return false;
			_nPos += stIdent.Length;
			return true;
		}

		public Expression ParseExpression()
		{
			Expression e = ParseTerm();
			for (;;)
			{
				if (Eat("+"))
					e = new OperatorExpression(Operator.Add, e, ParseTerm());
				else if (Eat("-"))
					e = new OperatorExpression(Operator.Sub, e, ParseTerm());
				else
					return e;
			}
		}

		Expression ParseTerm()
		{
			Expression e = ParseUnary();
			for (;;)
			{
				if (Eat("*"))
					e = new OperatorExpression(Operator.Mul, e, ParseUnary());
				else if (Eat("/"))
					e = new OperatorExpression(Operator.Div, e, ParseUnary());
				else if (EatKeyword("MOD"))
					e = new OperatorExpression(Operator.Mod, e, ParseUnary());
				else
					return e;
			}
		}

		Expression ParseUnary()
		{
			SkipSpace();
			int nStart = _nPos;
			if (Eat("-"))
			{
				Expression operand = ParseUnary();
				LiteralExpression literal = operand as LiteralExpression;
				if (literal != null && (literal.Value is decimal || literal.Value is double))
					return new LiteralExpression(literal.Value is decimal ? (object)(-(decimal)literal.Value) : -(double)literal.Value, _st.Substring(nStart, _nPos - nStart).Trim());
				return new OperatorExpression(Operator.Neg, operand);
			}
			if (Eat("("))
			{
				Expression e = ParseExpression();
				Expect(")");
				return e;
			}
			if (char.IsDigit(Peek()) || Peek() == '\'' || Peek() == '"')
				return ParseLiteral();
			string stIdent = PeekIdent();
			if (stIdent == null)
				throw Error("Expression expected");
			if (Peek(stIdent.Length) == '#' || stIdent.Equals("TRUE", StringComparison.OrdinalIgnoreCase) || stIdent.Equals("FALSE", StringComparison.OrdinalIgnoreCase))
				return ParseLiteral();
			return ParsePath();
		}

		PathExpression ParsePath()
		{
			PathExpression path = new PathExpression();
			path.Steps.Add(new PathExpression.Step { Member = Ident() });
			for (;;)
			{
				SkipSpace();
				if (Peek() == '.' && Peek(1) != '.')
				{
					_nPos++;
					path.Steps.Add(new PathExpression.Step { Member = Ident() });
				}
				else if (Eat("["))
				{
					PathExpression.Step step = new PathExpression.Step { Indices = new List<Expression>() };
					do
						step.Indices.Add(ParseExpression());
					while (Eat(","));
					Expect("]");
					path.Steps.Add(step);
				}
				else
				{
					return path;
				}
			}
		}

		/// <summary>Numbers (1_000, 16#FF, 1.5E3), TRUE/FALSE, strings, typed literals (INT#5, T#1s, D#2024-01-31, DT#..., TOD#...).</summary>
		public LiteralExpression ParseLiteral()
		{
			SkipSpace();
			int nStart = _nPos;
			object value = LiteralValue();
			return new LiteralExpression(value, _st.Substring(nStart, _nPos - nStart));
		}

		object LiteralValue()
		{
			char c = Peek();
			if (c == '\'' || c == '"')
				return StringValue(c);
			if (char.IsDigit(c))
				return NumberValue();
			string stPrefix = Ident().ToUpperInvariant();
			if (stPrefix == "TRUE" || stPrefix == "FALSE")
				return stPrefix == "TRUE";
			Expect("#");
			switch (stPrefix)
			{
				case "T": case "TIME": case "LT": case "LTIME":
					return Duration();
				case "D": case "DATE": case "LD": case "LDATE":
					return DateTime.ParseExact(Word(), "yyyy-MM-dd", CultureInfo.InvariantCulture);
				case "DT": case "DATE_AND_TIME": case "LDT": case "LDATE_AND_TIME":
					return DateTime.ParseExact(Word(), new[] { "yyyy-MM-dd-HH:mm:ss", "yyyy-MM-dd-HH:mm:ss.FFFFFFF", "yyyy-MM-dd-HH:mm" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
				case "TOD": case "TIME_OF_DAY": case "LTOD": case "LTIME_OF_DAY":
					return TimeSpan.ParseExact(Word(), new[] { @"h\:m\:s", @"h\:m\:s\.FFFFFFF", @"h\:m" }, CultureInfo.InvariantCulture);
				default:
					bool bNegative = Eat("-");
					object value = LiteralValue();
					if (bNegative && value is decimal)
						return -(decimal)value;
					if (bNegative && value is double)
						return -(double)value;
					return value;
			}
		}

		string Word()
		{
			int nStart = _nPos;
			while (IsIdentChar(Peek()) || Peek() == ':' || Peek() == '-' || Peek() == '.')
				_nPos++;
			return _st.Substring(nStart, _nPos - nStart);
		}

		string Digits(Func<char, bool> isDigit)
		{
			StringBuilder sb = new StringBuilder();
			while (isDigit(Peek()) || (Peek() == '_' && sb.Length > 0))
			{
				if (Peek() != '_')
					sb.Append(Peek());
				_nPos++;
			}
			if (sb.Length == 0)
				throw Error("Digits expected");
			return sb.ToString();
		}

		object NumberValue()
		{
			string stDigits = Digits(char.IsDigit);
			if (Peek() == '#')
			{
				_nPos++;
				int nRadix = int.Parse(stDigits, CultureInfo.InvariantCulture);
				if (nRadix != 2 && nRadix != 8 && nRadix != 16)
					throw Error("Radix 2, 8 or 16 expected");
				string stValue = Digits(ch => Uri.IsHexDigit(ch) && Convert.ToInt32(ch.ToString(), 16) < nRadix);
				return (decimal)Convert.ToUInt64(stValue, nRadix);
			}
			bool bReal = false;
			if (Peek() == '.' && char.IsDigit(Peek(1)))
			{
				_nPos++;
				stDigits += "." + Digits(char.IsDigit);
				bReal = true;
			}
			if ((Peek() == 'e' || Peek() == 'E') && (char.IsDigit(Peek(1)) || ((Peek(1) == '+' || Peek(1) == '-') && char.IsDigit(Peek(2)))))
			{
				_nPos++;
				stDigits += "E" + (Peek() == '+' || Peek() == '-' ? _st[_nPos++].ToString() : "") + Digits(char.IsDigit);
				bReal = true;
			}
			if (bReal)
				return double.Parse(stDigits, CultureInfo.InvariantCulture);
			return decimal.Parse(stDigits, CultureInfo.InvariantCulture);
		}

		/// <summary>A duration: numbers with the units d, h, m, s, ms, us, ns, e.g. 1h30m or 1.5s.</summary>
		TimeSpan Duration()
		{
			bool bNegative = Eat("-");
			double dTicks = 0;
			do
			{
				string stNumber = Digits(char.IsDigit);
				if (Peek() == '.' && char.IsDigit(Peek(1)))
				{
					_nPos++;
					stNumber += "." + Digits(char.IsDigit);
				}
				double dValue = double.Parse(stNumber, CultureInfo.InvariantCulture);
				string stUnit = new string(_st.Skip(_nPos).TakeWhile(char.IsLetter).ToArray()).ToLowerInvariant();
				string[] units = { "d", "h", "m", "s", "ms", "us", "ns" };
				double[] ticks = { TimeSpan.TicksPerDay, TimeSpan.TicksPerHour, TimeSpan.TicksPerMinute, TimeSpan.TicksPerSecond, TimeSpan.TicksPerMillisecond, 10, 0.01 };
				int nUnit = Array.IndexOf(units, stUnit);
				if (nUnit < 0)
					throw Error("Time unit expected");
				_nPos += units[nUnit].Length;
				dTicks += dValue * ticks[nUnit];
				Eat("_");
			}
			while (char.IsDigit(Peek()));
			return TimeSpan.FromTicks((long)Math.Round(bNegative ? -dTicks : dTicks));
		}

		string StringValue(char cQuote)
		{
			StringBuilder sb = new StringBuilder();
			_nPos++;
			for (;;)
			{
				if (_nPos >= _st.Length)
					throw Error("Unterminated string");
				char c = _st[_nPos++];
				if (c == cQuote)
					return sb.ToString();
				if (c != '$')
				{
					sb.Append(c);
					continue;
				}
				char cEscape = _nPos < _st.Length ? _st[_nPos++] : '\0';
				switch (char.ToUpperInvariant(cEscape))
				{
					case 'N': case 'L': sb.Append('\n'); break;
					case 'R': sb.Append('\r'); break;
					case 'T': sb.Append('\t'); break;
					case 'P': sb.Append('\f'); break;
					case '$': case '\'': case '"': sb.Append(cEscape); break;
					default:
						int nDigits = cQuote == '"' ? 4 : 2;
						if (_nPos - 1 + nDigits > _st.Length)
							throw Error("Bad escape");
						sb.Append((char)Convert.ToInt32(_st.Substring(_nPos - 1, nDigits), 16));
						_nPos += nDigits - 1;
						break;
				}
			}
		}

		/// <summary>An initial value: an expression, "[a, b, n(c)]" for arrays or "(x := a, y := b)" for structs.</summary>
		public Expression ParseInitializer()
		{
			SkipSpace();
			if (Eat("["))
			{
				InitializerExpression init = new InitializerExpression(false);
				do
				{
					int nBefore = _nPos;
					SkipSpace();
					if (char.IsDigit(Peek()))
					{
						string stCount = Digits(char.IsDigit);
						if (Eat("("))
						{
							int nCount = int.Parse(stCount, CultureInfo.InvariantCulture);
							Expression element = Peek() == ')' ? null : ParseInitializer();
							Expect(")");
							if (init.Elements.Count + nCount > MaxRepetition)
								throw Error("Too many elements");
							init.Elements.AddRange(Enumerable.Repeat(element, nCount));
							continue;
						}
					}
					_nPos = nBefore;
					init.Elements.Add(ParseInitializer());
				}
				while (Eat(","));
				Expect("]");
				return init;
			}
			if (Peek() == '(')
			{
				int nBefore = _nPos;
				_nPos++;
				string stName = PeekIdent();
				if (stName != null)
				{
					_nPos += stName.Length;
					if (Eat(":="))
					{
						InitializerExpression init = new InitializerExpression(true);
						init.Members.Add(new KeyValuePair<string, Expression>(stName, ParseInitializer()));
						while (Eat(","))
						{
							stName = Ident();
							Expect(":=");
							init.Members.Add(new KeyValuePair<string, Expression>(stName, ParseInitializer()));
						}
						Expect(")");
						return init;
					}
				}
				_nPos = nBefore;
			}
			return ParseExpression();
		}

		/// <summary>ARRAY [a..b, c..d] OF T, STRING(n), WSTRING[n], T(a..b) for subranges, or a name.</summary>
		public TypeSyntax ParseType()
		{
			TypeSyntax type = new TypeSyntax();
			if (EatKeyword("ARRAY"))
			{
				type.Dimensions = new List<KeyValuePair<Expression, Expression>>();
				Expect("[");
				do
				{
					Expression lower = ParseExpression();
					Expect("..");
					type.Dimensions.Add(new KeyValuePair<Expression, Expression>(lower, ParseExpression()));
				}
				while (Eat(","));
				Expect("]");
				if (!EatKeyword("OF"))
					throw Error("OF expected");
				type.Base = ParseType();
				return type;
			}
			type.Name = Ident();
			bool bString = type.Name.Equals("STRING", StringComparison.OrdinalIgnoreCase) || type.Name.Equals("WSTRING", StringComparison.OrdinalIgnoreCase);
			if (bString && (Eat("(") || Eat("[")))
			{
				type.Length = ParseExpression();
				if (!Eat(")"))
					Expect("]");
			}
			else if (!bString && Eat("("))
			{
				type.Lower = ParseExpression();
				Expect("..");
				type.Upper = ParseExpression();
				Expect(")");
			}
			return type;
		}
	}
}
