using System;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Xml.Linq;

namespace Cynerix.iM2.Dal
{
    /// <summary>
    /// Writes a LINQ query expression as XML. The queryable the query starts from becomes a Source element (the
    /// data layer puts its own query there); captured variables are written as their current values. Nodes
    /// handled: operator calls, lambdas and quotes, parameters, member access, constants of simple types,
    /// binary, unary (Convert, Not, ...) and conditional expressions.
    /// </summary>
    public class Serializer
    {
        public XElement Serialize(Expression expression)
        {
            return Write(expression);
        }

        private XElement Write(Expression node)
        {
            switch (node)
            {
                case ConstantExpression constant when constant.Value is IQueryable:
                    return new XElement("Source", WriteType(((IQueryable)constant.Value).ElementType));
                case ConstantExpression constant:
                    return new XElement("Constant", WriteType(constant.Type), constant.Value == null ? null
                        : new XElement("Value", Convert.ToString(constant.Value is DateTime time ? time.ToString("o") : constant.Value, CultureInfo.InvariantCulture)));
                case MemberExpression member when member.Expression == null || member.Expression is ConstantExpression:
                    // A captured variable or a static member: its value now.
                    return Write(Expression.Constant(Expression.Lambda(member).Compile().DynamicInvoke(), member.Type));
                case MemberExpression member:
                    return new XElement("Member", new XAttribute("Name", member.Member.Name), Write(member.Expression));
                case ParameterExpression parameter:
                    return new XElement("Parameter", new XAttribute("Name", parameter.Name), WriteType(parameter.Type));
                case LambdaExpression lambda:
                    return new XElement("Lambda", new XElement("Parameters", lambda.Parameters.Select(Write)), Write(lambda.Body));
                case MethodCallExpression call:
                    MethodInfo method = call.Method;
                    return new XElement("Call", new XAttribute("Name", method.Name), WriteType(method.DeclaringType),
                        new XElement("GenericArguments", method.IsGenericMethod ? method.GetGenericArguments().Select(WriteType) : null),
                        new XElement("ParameterTypes", (method.IsGenericMethod ? method.GetGenericMethodDefinition() : method).GetParameters()
                            .Select(p => new XElement("ParameterType", p.ParameterType.ToString()))),
                        new XElement("Object", call.Object == null ? null : Write(call.Object)),
                        new XElement("Arguments", call.Arguments.Select(Write)));
                case UnaryExpression unary:
                    return new XElement("Unary", new XAttribute("NodeType", unary.NodeType), WriteType(unary.Type), Write(unary.Operand));
                case BinaryExpression binary:
                    return new XElement("Binary", new XAttribute("NodeType", binary.NodeType), Write(binary.Left), Write(binary.Right));
                case ConditionalExpression conditional:
                    return new XElement("Conditional", Write(conditional.Test), Write(conditional.IfTrue), Write(conditional.IfFalse));
                default:
                    throw new NotSupportedException("Expression node not supported: " + node.NodeType);
            }
        }

        /// <summary>A type as its name (generic definitions by name) with its generic arguments inside.</summary>
        internal static XElement WriteType(Type type)
        {
            Type definition = type.IsGenericType ? type.GetGenericTypeDefinition() : type;
            return new XElement("Type", new XAttribute("Name", definition.FullName),
                type.IsGenericType ? type.GetGenericArguments().Select(WriteType) : null);
        }
    }
}
