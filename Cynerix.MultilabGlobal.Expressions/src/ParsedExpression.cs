using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Cynerix.MultilabGlobal.Expressions.Extensions;

namespace Cynerix.MultilabGlobal.Expressions
{
    /// <summary>
    /// A formula parsed into a function of its parameters. Grammar, lowest precedence first:
    /// or (|| or) · and (&amp;&amp; and) · comparison (= == != &lt;&gt; &lt; &lt;= &gt; &gt;=) · + - · * / % · ^ ·
    /// unary - ! not · number (invariant culture), true, false, [any name], name, name(arguments),
    /// ( ... ). Values are doubles or booleans. if(condition, value) is false when the condition
    /// fails; if(condition, value, other) gives the other value instead.
    /// </summary>
    public sealed class ParsedExpression
    {
        /// <summary>
        /// These are used only when the functions passed to Parse have no entry of that name, so a
        /// passed function overrides a built-in. Names ignore case.
        /// </summary>
        private static readonly Dictionary<string, Func<object[], object>> BuiltIns =
            new Dictionary<string, Func<object[], object>>(StringComparer.OrdinalIgnoreCase)
            {
                { "min", a => a.Select(Num).Min() },
                { "max", a => a.Select(Num).Max() },
                { "abs", a => Math.Abs(Num(a[0])) },
                { "sqrt", a => Math.Sqrt(Num(a[0])) },
                { "exp", a => Math.Exp(Num(a[0])) },
                { "pow", a => Math.Pow(Num(a[0]), Num(a[1])) },
                { "round", a => Math.Round(Num(a[0]), a.Length > 1 ? (int)Num(a[1]) : 0, MidpointRounding.AwayFromZero) },
            };

        private readonly string _text;
        private readonly IDictionary<string, Func<object[], object>> _functions;
        private readonly List<string> _parameters = new List<string>();
        private int _pos;
        /// <summary>
        /// Parse builds this once, and each Evaluate runs the same tree with a new resolver.
        /// </summary>
        private Func<Func<string, object>, object> _evaluate;

        private ParsedExpression(string text, IDictionary<string, Func<object[], object>> functions)
        {
            _text = text;
            _functions = functions;
        }

        /// <summary>
        /// The names the formula refers to, each once, in order of appearance.
        /// </summary>
        public IList<string> Parameters
        {
            get { return _parameters; }
        }

        /// <exception cref="ExpressionFormatException">The text is no valid formula.</exception>
        public static ParsedExpression Parse(string text, IDictionary<string, Func<object[], object>> functions = null)
        {
            if (text == null)
                throw new ArgumentNullException("text");

            ParsedExpression parsed = new ParsedExpression(text, functions ?? new Dictionary<string, Func<object[], object>>());
            parsed._evaluate = parsed.ParseOr();
            parsed.SkipBlanks();
            if (parsed._pos < text.Length)
                throw parsed.Error("unexpected '" + text[parsed._pos] + "'");
            return parsed;
        }

        /// <summary>
        /// The value (double or bool); resolve gives the value of each parameter.
        /// </summary>
        public object Evaluate(Func<string, object> resolve)
        {
            return _evaluate(resolve);
        }

        internal static double Num(object value)
        {
            // true counts as 1 and false as 0. Other values go through Convert, so the string
            // "2.5" reads in invariant culture and null counts as 0.
            return value is bool ? ((bool)value ? 1d : 0d) : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        private static bool Bool(object value)
        {
            // Any nonzero number counts as true.
            return value is bool ? (bool)value : Num(value) != 0d;
        }

        private Func<Func<string, object>, object> ParseOr()
        {
            var left = ParseAnd();
            while (Accept("||") || AcceptWord("or"))
            {
                // l is copied because the lambda would otherwise read left after it is reassigned
                // and call itself.
                var l = left; var r = ParseAnd();
                // The right side runs only when the left side is false.
                left = p => Bool(l(p)) || Bool(r(p));
            }
            return left;
        }

        private Func<Func<string, object>, object> ParseAnd()
        {
            var left = ParseComparison();
            while (Accept("&&") || AcceptWord("and"))
            {
                var l = left; var r = ParseComparison();
                // The right side runs only when the left side is true.
                left = p => Bool(l(p)) && Bool(r(p));
            }
            return left;
        }

        private Func<Func<string, object>, object> ParseComparison()
        {
            // Only one comparison is read. In "a < b < c" the second "<" is left over, and Parse
            // rejects it.
            var left = ParseAdditive();
            // Two-character operators are tried first, so "<" never takes the start of "<=".
            foreach (string op in new[] { "==", "!=", "<>", "<=", ">=", "=", "<", ">" })
            {
                if (!Accept(op))
                    continue;
                var l = left; var r = ParseAdditive();
                switch (op)
                {
                    case "==":
                    // Both sides are compared as numbers, so true = 1 holds.
                    case "=": return p => Num(l(p)) == Num(r(p));
                    case "!=":
                    case "<>": return p => Num(l(p)) != Num(r(p));
                    case "<=": return p => Num(l(p)) <= Num(r(p));
                    case ">=": return p => Num(l(p)) >= Num(r(p));
                    case "<": return p => Num(l(p)) < Num(r(p));
                    default: return p => Num(l(p)) > Num(r(p));
                }
            }
            return left;
        }

        private Func<Func<string, object>, object> ParseAdditive()
        {
            var left = ParseMultiplicative();
            while (true)
            {
                var l = left;
                // Evaluation is left-associative: 10 - 3 - 2 gives 5.
                if (Accept("+")) { var r = ParseMultiplicative(); left = p => Num(l(p)) + Num(r(p)); }
                else if (Accept("-")) { var r = ParseMultiplicative(); left = p => Num(l(p)) - Num(r(p)); }
                else return left;
            }
        }

        private Func<Func<string, object>, object> ParseMultiplicative()
        {
            var left = ParsePower();
            while (true)
            {
                var l = left;
                if (Accept("*")) { var r = ParsePower(); left = p => Num(l(p)) * Num(r(p)); }
                else if (Accept("/")) { var r = ParsePower(); left = p => Num(l(p)) / Num(r(p)); }
                else if (Accept("%")) { var r = ParsePower(); left = p => Num(l(p)) % Num(r(p)); }
                else return left;
            }
        }

        private Func<Func<string, object>, object> ParsePower()
        {
            var left = ParseUnary();
            if (!Accept("^"))
                return left;
            // Recursing on the right makes ^ right-associative: 2^3^2 is 2^9, which is 512.
            var r = ParsePower();
            return p => Math.Pow(Num(left(p)), Num(r(p)));
        }

        private Func<Func<string, object>, object> ParseUnary()
        {
            // Unary minus binds tighter than ^: -2^2 is (-2)^2, which is 4.
            if (Accept("-")) { var o = ParseUnary(); return p => -Num(o(p)); }
            if (Accept("+")) return ParseUnary();
            if (Accept("!") || AcceptWord("not")) { var o = ParseUnary(); return p => !Bool(o(p)); }
            return ParsePrimary();
        }

        private Func<Func<string, object>, object> ParsePrimary()
        {
            SkipBlanks();
            if (_pos >= _text.Length)
                throw Error("unexpected end");

            char c = _text[_pos];
            if (Accept("("))
            {
                var inner = ParseOr();
                Expect(")");
                return inner;
            }

            if (c == '[')
            {
                // A bracketed name may hold any character except ']', spaces included, so "[ flow
                // rate ]" gives the parameter "flow rate".
                int end = _text.IndexOf(']', _pos + 1);
                if (end < 0)
                    throw Error("missing ']'", ExpressionExceptionResult.InvalidParameterSyntax);
                string name = _text.Substring(_pos + 1, end - _pos - 1).Trim();
                if (name.Length == 0)
                    throw Error("empty parameter name", ExpressionExceptionResult.InvalidParameterSyntax);
                _pos = end + 1;
                return Parameter(name);
            }

            // Digits and dots are taken greedily, so "1.2.3" fails as an invalid number instead of
            // being split.
            if (char.IsDigit(c) || c == '.')
            {
                int start = _pos;
                while (_pos < _text.Length && (char.IsDigit(_text[_pos]) || _text[_pos] == '.'))
                    _pos++;
                if (_pos < _text.Length && (_text[_pos] == 'e' || _text[_pos] == 'E'))
                {
                    _pos++;
                    if (_pos < _text.Length && (_text[_pos] == '+' || _text[_pos] == '-'))
                        _pos++;
                    while (_pos < _text.Length && char.IsDigit(_text[_pos]))
                        _pos++;
                }
                double number;
                if (!double.TryParse(_text.Substring(start, _pos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    throw Error("invalid number");
                // The number is parsed once, and every evaluation returns the same value.
                return p => number;
            }

            if (char.IsLetter(c) || c == '_')
            {
                int start = _pos;
                while (_pos < _text.Length && (char.IsLetterOrDigit(_text[_pos]) || _text[_pos] == '_'))
                    _pos++;
                string name = _text.Substring(start, _pos - start);
                // true and false are constants in any letter case, so a parameter with one of
                // these names must be written in brackets.
                if (string.Equals(name, "true", StringComparison.OrdinalIgnoreCase)) return p => true;
                if (string.Equals(name, "false", StringComparison.OrdinalIgnoreCase)) return p => false;
                // Blanks may stand between a name and '(', so "f (x)" is a call.
                return Accept("(") ? Function(name) : Parameter(name);
            }

            throw Error("unexpected '" + c + "'");
        }

        private Func<Func<string, object>, object> Parameter(string name)
        {
            // Each parameter is kept once, compared case-sensitively, so "X" and "x" are two
            // parameters.
            if (!_parameters.Contains(name))
                _parameters.Add(name);
            return p => p(name);
        }

        private Func<Func<string, object>, object> Function(string name)
        {
            var args = new List<Func<Func<string, object>, object>>();
            if (!Accept(")"))
            {
                do
                {
                    args.Add(ParseOr());
                }
                while (Accept(","));
                Expect(")");
            }

            // if is handled before the function lookup, so a passed function named if is never
            // used.
            if (string.Equals(name, "if", StringComparison.OrdinalIgnoreCase))
            {
                if (args.Count < 2 || args.Count > 3)
                    throw Error("if takes a condition, a value and an optional other value");
                // Only the chosen branch is evaluated.
                return p => Bool(args[0](p)) ? args[1](p) : (args.Count == 3 ? args[2](p) : false);
            }

            Func<object[], object> function;
            if (!_functions.TryGetValue(name, out function) && !BuiltIns.TryGetValue(name, out function))
                throw Error("unknown function '" + name + "'");
            // All arguments are evaluated in order before the function runs.
            return p => function(args.Select(a => a(p)).ToArray());
        }

        private void SkipBlanks()
        {
            while (_pos < _text.Length && char.IsWhiteSpace(_text[_pos]))
                _pos++;
        }

        private bool Accept(string token)
        {
            SkipBlanks();
            // At the end of the text no token matches, because the compared lengths differ.
            if (string.CompareOrdinal(_text, _pos, token, 0, token.Length) != 0)
                return false;
            _pos += token.Length;
            return true;
        }

        private bool AcceptWord(string word)
        {
            SkipBlanks();
            int end = _pos + word.Length;
            // A word must not run on into a letter, digit, '_' or '(', so "order" is not read as
            // "or", and "not(" is left for a function call.
            if (end > _text.Length || string.Compare(_text, _pos, word, 0, word.Length, StringComparison.OrdinalIgnoreCase) != 0
                || (end < _text.Length && (char.IsLetterOrDigit(_text[end]) || _text[end] == '_' || _text[end] == '(')))
                return false;
            _pos = end;
            return true;
        }

        private void Expect(string token)
        {
            if (!Accept(token))
                throw Error("'" + token + "' expected");
        }

        private ExpressionFormatException Error(string message, ExpressionExceptionResult result = ExpressionExceptionResult.InvalidFormat)
        {
            // The position is where parsing stopped, counted from 0.
            return new ExpressionFormatException(string.Format(CultureInfo.InvariantCulture, "{0} at position {1} of \"{2}\"", message, _pos, _text), result);
        }
    }
}
