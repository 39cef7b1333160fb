using System;
using System.Collections.Generic;

namespace Cynerix.MultilabGlobal.Expressions.Extensions
{
    /// <summary>
    /// Something that adds functions to the formulas a factory parses.
    /// </summary>
    public interface IExpressionVisitor
    {
        void Visit(ExpressionFactory factory);
    }

    /// <summary>
    /// Parses formulas with the built-in functions plus those its visitors add.
    /// </summary>
    public class ExpressionFactory : IDisposable
    {
        private readonly Dictionary<string, Func<object[], object>> _functions =
            new Dictionary<string, Func<object[], object>>(StringComparer.OrdinalIgnoreCase);

        public void AddVisitor(IExpressionVisitor visitor)
        {
            visitor.Visit(this);
        }

        public void AddFunction(string name, Func<object[], object> function)
        {
            _functions[name] = function;
        }

        internal void CopyFunctionsTo(IDictionary<string, Func<object[], object>> functions)
        {
            foreach (KeyValuePair<string, Func<object[], object>> function in _functions)
                functions[function.Key] = function.Value;
        }

        public ParsedExpression Create(string text)
        {
            return ParsedExpression.Parse(text, _functions);
        }

        public void Dispose()
        {
            _functions.Clear();
        }
    }

    /// <summary>
    /// The logarithms: ln(x), log10(x) and log(x, base).
    /// </summary>
    public class ExpressionExpansionPack : IExpressionVisitor
    {
        public void Visit(ExpressionFactory factory)
        {
            factory.AddFunction("ln", a => Math.Log(ParsedExpression.Num(a[0])));
            factory.AddFunction("log10", a => Math.Log10(ParsedExpression.Num(a[0])));
            factory.AddFunction("log", a => Math.Log(ParsedExpression.Num(a[0]), ParsedExpression.Num(a[1])));
        }
    }
}
