/*
 * Replays a client's query on an Entity Framework query. Include paths from the ClientQuery are
 * applied first. SourceExpressionVisitor then swaps queryable constants for a lambda body over a
 * Level2Container parameter, and Deserializer, given that rewritten expression and the assemblies,
 * produces an Expression from clientQuery.XmlExpression. ContextParameterBinder puts the real
 * context in place of the parameter, and the provider turns the result into a new ObjectQuery. The
 * visitor hands the parameter over through ContextParameterExpression, which is set only once the
 * visit has met a queryable constant.
 */
namespace Cynerix.iM2.Level2.Entities
{
    #region Using
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Core.Objects.DataClasses;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;

    using Cynerix.iM2.Dal;
    #endregion

    public static class ObjectQueryExtension
    {
        /// <summary>
        /// Both arguments must be non-null. Each IncludeList entry is applied with Include in list
        /// order, each on the query built so far, and an empty list returns source unchanged.
        /// </summary>
        public static ObjectQuery<TEntity> ApplyIncludePath<TEntity>(this ObjectQuery<TEntity> source,
            ClientQuery clientQuery) where TEntity : class
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (clientQuery == null)
            {
                throw new ArgumentNullException("clientQuery");
            }

            // With IncludeList 'A' then 'B', the result is source.Include("A").Include("B").
            return clientQuery.IncludeList.Aggregate(source,
                (current, includeItem) => current.Include(includeItem));
        }

        /// <summary>
        /// source must belong to a Level2Container, because its context is cast to that type.
        /// assemblies may stay null and is passed to Deserializer as given.
        /// </summary>
        public static ObjectQuery<TEntity> ApplyClientQuery<TEntity>(this ObjectQuery<TEntity> source,
            ClientQuery clientQuery, IEnumerable<Assembly> assemblies = null) where TEntity : class
        {
            source = source.ApplyIncludePath(clientQuery);

            var sourceExpressionVisitor = new SourceExpressionVisitor();
            // Visit must run before ContextParameterExpression is read below, or that getter
            // throws; the visit replaces queryable constants with expressions over the context
            // parameter.
            var targetExpression = sourceExpressionVisitor.Visit(((IQueryable)source).Expression);
            var deserialize = new Deserializer(targetExpression, assemblies);

            // Whatever the deserializer returns is then bound to source's context, so any use of
            // the recorded context parameter in it points at that context.
            Expression deserializedExpression = deserialize.Deserialize(clientQuery.XmlExpression);

            // EF6 has no CompiledQuery (it caches query plans itself): the context parameter is bound to this
            // context and the query provider builds the query from the expression.
            var deserializedQuery = new ContextParameterBinder(sourceExpressionVisitor.ContextParameterExpression,
                Expression.Constant((Level2Container)source.Context)).Visit(deserializedExpression);

            // The cast relies on Entity Framework's provider returning an ObjectQuery; the new
            // query runs against the context bound above.
            return (ObjectQuery<TEntity>)((IQueryable)source).Provider.CreateQuery<TEntity>(deserializedQuery);
        }
    }

    /// <summary>
    /// Puts the context in place of the context parameter of a query expression.
    /// </summary>
    internal class ContextParameterBinder : ExpressionVisitor
    {
        private readonly ParameterExpression _parameter;
        private readonly Expression _context;

        /// <summary>
        /// ApplyClientQuery supplies the visitor's recorded parameter and a constant that holds the
        /// source's context.
        /// </summary>
        public ContextParameterBinder(ParameterExpression parameter, Expression context)
        {
            _parameter = parameter;
            _context = context;
        }

        /// <summary>
        /// Only the exact instance taken from SourceExpressionVisitor is replaced, since ==
        /// compares references here. Other parameters, even of the same type and name, are visited
        /// as usual.
        /// </summary>
        protected override Expression VisitParameter(ParameterExpression node)
        {
            return node == _parameter ? _context : base.VisitParameter(node);
        }
    }

    internal class SourceExpressionVisitor : ExpressionVisitor
    {
        /// <summary>
        /// Set by GetExpression on every match, so when several queryable constants are visited the
        /// last one wins; it stays null if none was met.
        /// </summary>
        private ParameterExpression _contextParameterExpression;

        public ParameterExpression ContextParameterExpression
        {
            get
            {
                if (this._contextParameterExpression == null)
                {
                    // Reading before a visit, or after a visit that met no queryable constant,
                    // throws here.
                    throw new Exception("ContextParameterExpression cannot be null.");
                }

                return this._contextParameterExpression;
            }
        }

        protected override Expression VisitConstant(ConstantExpression node)
        {
            // Only constants whose Type implements IOrderedQueryable are replaced. The element
            // type of the held query picks the replacement, and the constant's value is otherwise
            // dropped.
            if (typeof(IOrderedQueryable).IsAssignableFrom(node.Type))
            {
                // For example, a constant holding an ObjectQuery<ValueTelegram> becomes
                // context.Telegram.OfType<ValueTelegram>().
                var assignedType = ((IOrderedQueryable)node.Value).ElementType;
                return this.GetExpression(assignedType);
            }
            return base.VisitConstant(node);
        }

        /// <summary>
        /// Matches elementType exactly against a fixed list: a type derived from a listed one does
        /// not fall back to its base entry, and anything unlisted throws at the end.
        /// </summary>
        private Expression GetExpression(Type elementType)
        {
            // Each branch builds a typed lambda from the context to the matching ObjectSet,
            // narrowed with OfType when the entity is read from the PhysicalConfiguration or
            // Telegram set. Only the lambda's parameter and body are kept.
            if (elementType == typeof(Cynerix.iM2.Level2.Entities.AdsBusConfiguration))
            {
                // Declaring the lambda as an Expression makes the compiler build an expression
                // tree rather than a delegate, and that tree is what lets the body be spliced into
                // the query.
                Expression<Func<Level2Container, ObjectQuery<Cynerix.iM2.Level2.Entities.AdsBusConfiguration>>>
                    expression = context =>
                        context.PhysicalConfiguration.OfType<Cynerix.iM2.Level2.Entities.AdsBusConfiguration>();
                // The parameter is kept so that ContextParameterBinder can later swap it for the
                // real context. The body alone,
                // context.PhysicalConfiguration.OfType<AdsBusConfiguration>(), replaces the
                // constant and leaves that parameter free in the tree.
                this._contextParameterExpression = expression.Parameters[0];
                return expression.Body;
            }

            if (elementType == typeof(Cynerix.iM2.Level2.Entities.AdsEtherNetIpConfiguration))
            {
                Expression
                    <Func<Level2Container, ObjectQuery<AdsEtherNetIpConfiguration>>> expression = context =>
                        context.PhysicalConfiguration.OfType<Cynerix.iM2.Level2.Entities.AdsEtherNetIpConfiguration>();
                this._contextParameterExpression = expression.Parameters[0];
                return expression.Body;
            }

            if (elementType == typeof(Cynerix.iM2.Level2.Entities.AdsModbusTcpConfiguration))
            {
                Expression
                    <Func<Level2Container, ObjectQuery<AdsModbusTcpConfiguration>>> expression = context =>
                        context.PhysicalConfiguration.OfType<Cynerix.iM2.Level2.Entities.AdsModbusTcpConfiguration>();
                this._contextParameterExpression = expression.Parameters[0];
                return expression.Body;
            }

            if (elementType == typeof(Cynerix.iM2.Level2.Entities.AdsProfibusConfiguration))
            {
                Expression
                    <Func<Level2Container, ObjectQuery<AdsProfibusConfiguration>>> expression = context =>
                        context.PhysicalConfiguration.OfType<Cynerix.iM2.Level2.Entities.AdsProfibusConfiguration>();
                this._contextParameterExpression = expression.Parameters[0];
                return expression.Body;
            }

            if (elementType == typeof(Cynerix.iM2.Level2.Entities.AdsProfinetConfiguration))
            {
                Expression
                    <Func<Level2Container, ObjectQuery<AdsProfinetConfiguration>>> expression = context =>
                        context.PhysicalConfiguration.OfType<Cynerix.iM2.Level2.Entities.AdsProfinetConfiguration>();
                this._contextParameterExpression = expression.Parameters[0];
                return expression.Body;
            }

            // BusConfiguration is also read through PhysicalConfiguration with OfType, like the
            // Ads types above.
            if (elementType == typeof(Cynerix.iM2.Level2.Entities.BusConfiguration))
            {
                Expression
                    <Func<Level2Container, ObjectQuery<BusConfiguration>>> expression = context =>
                        context.PhysicalConfiguration.OfType<Cynerix.iM2.Level2.Entities.BusConfiguration>();
                this._contextParameterExpression = expression.Parameters[0];
                return expression.Body;
            }

            // ChannelConfiguration has its own set, so the body is the set itself with no OfType
            // narrowing.
            if (elementType == typeof(Cynerix.iM2.Level2.Entities.ChannelConfiguration))
            {
                Expression<Func<Level2Container, ObjectQuery<ChannelConfiguration>>>
                    expression = context => context.ChannelConfiguration;
                this._contextParameterExpression = expression.Parameters[0];
                return expression.Body;
            }

            if (elementType == typeof(Cynerix.iM2.Level2.Entities.HmsAnybusConfiguration))
            {
                Expression<Func<Level2Container, ObjectQuery<Cynerix.iM2.Level2.Entities.HmsAnybusConfiguration>>>
                    expression = context =>
                        context.PhysicalConfiguration.OfType<Cynerix.iM2.Level2.Entities.HmsAnybusConfiguration>();
                this._contextParameterExpression = expression.Parameters[0];
                return expression.Body;
            }

            if (elementType == typeof(Cynerix.iM2.Level2.Entities.HmsEtherNetIpConfiguration))
            {
                Expression
                    <Func<Level2Container, ObjectQuery<HmsEtherNetIpConfiguration>>> expression = context =>
                        context.PhysicalConfiguration.OfType<Cynerix.iM2.Level2.Entities.HmsEtherNetIpConfiguration>();
                this._contextParameterExpression = expression.Parameters[0];
                return expression.Body;
            }

            if (elementType == typeof(Cynerix.iM2.Level2.Entities.HmsProfibusConfiguration))
            {
                Expression
                    <Func<Level2Container, ObjectQuery<HmsProfibusConfiguration>>> expression = context =>
                        context.PhysicalConfiguration.OfType<Cynerix.iM2.Level2.Entities.HmsProfibusConfiguration>();
                this._contextParameterExpression = expression.Parameters[0];
                return expression.Body;
            }

            // Queries typed to PhysicalConfiguration itself take the whole set, without OfType.
            if (elementType == typeof(Cynerix.iM2.Level2.Entities.PhysicalConfiguration))
            {
                Expression
                    <Func<Level2Container, ObjectQuery<PhysicalConfiguration>>> expression =
                        context => context.PhysicalConfiguration;
                this._contextParameterExpression = expression.Parameters[0];
                return expression.Body;
            }

            // The telegram types are read from the Telegram set narrowed by OfType, just as the
            // configuration types use PhysicalConfiguration.
            if (elementType == typeof(Cynerix.iM2.Level2.Entities.ReflectionTelegram))
            {
                Expression
                    <Func<Level2Container, ObjectQuery<ReflectionTelegram>>> expression =
                        context => context.Telegram.OfType<Cynerix.iM2.Level2.Entities.ReflectionTelegram>();
                this._contextParameterExpression = expression.Parameters[0];
                return expression.Body;
            }

            if (elementType == typeof(Cynerix.iM2.Level2.Entities.RegisterTelegram))
            {
                Expression
                    <Func<Level2Container, ObjectQuery<RegisterTelegram>>> expression =
                        context => context.Telegram.OfType<Cynerix.iM2.Level2.Entities.RegisterTelegram>();
                this._contextParameterExpression = expression.Parameters[0];
                return expression.Body;
            }

            // The serial types follow the same OfType pattern on PhysicalConfiguration; each type,
            // base or derived, needs its own branch because matching is exact.
            if (elementType == typeof(Cynerix.iM2.Level2.Entities.SerialConfiguration))
            {
                Expression
                    <Func<Level2Container, ObjectQuery<SerialConfiguration>>> expression =
                        context => context.PhysicalConfiguration.OfType<Cynerix.iM2.Level2.Entities.SerialConfiguration>();
                this._contextParameterExpression = expression.Parameters[0];
                return expression.Body;
            }

            if (elementType == typeof(Cynerix.iM2.Level2.Entities.SerialNoProtocolConfiguration))
            {
                Expression
                    <Func<Level2Container, ObjectQuery<SerialNoProtocolConfiguration>>> expression =
                        context =>
                            context.PhysicalConfiguration.OfType<Cynerix.iM2.Level2.Entities.SerialNoProtocolConfiguration>();
                this._contextParameterExpression = expression.Parameters[0];
                return expression.Body;
            }

            if (elementType == typeof(Cynerix.iM2.Level2.Entities.SerialStxBccEtxProtocolConfiguration))
            {
                Expression
                    <Func<Level2Container, ObjectQuery<SerialStxBccEtxProtocolConfiguration>>> expression =
                        context =>
                            context.PhysicalConfiguration.OfType<Cynerix.iM2.Level2.Entities.SerialStxBccEtxProtocolConfiguration>();
                this._contextParameterExpression = expression.Parameters[0];
                return expression.Body;
            }

            if (elementType == typeof(Cynerix.iM2.Level2.Entities.SerialStxEtxBccProtocolConfiguration))
            {
                Expression
                    <Func<Level2Container, ObjectQuery<SerialStxEtxBccProtocolConfiguration>>> expression =
                        context =>
                            context.PhysicalConfiguration.OfType<Cynerix.iM2.Level2.Entities.SerialStxEtxBccProtocolConfiguration>();
                this._contextParameterExpression = expression.Parameters[0];
                return expression.Body;
            }

            if (elementType == typeof(Cynerix.iM2.Level2.Entities.SerialStxEtxProtocolConfiguration))
            {
                Expression
                    <Func<Level2Container, ObjectQuery<SerialStxEtxProtocolConfiguration>>> expression =
                        context =>
                            context.PhysicalConfiguration.OfType<Cynerix.iM2.Level2.Entities.SerialStxEtxProtocolConfiguration>();
                this._contextParameterExpression = expression.Parameters[0];
                return expression.Body;
            }

            // Adding an entity type means adding a branch like these. The order of the branches
            // does not matter, since each test is an exact type match.
            if (elementType == typeof(Cynerix.iM2.Level2.Entities.TcpIpClientConfiguration))
            {
                Expression
                    <Func<Level2Container, ObjectQuery<TcpIpClientConfiguration>>> expression =
                        context => context.PhysicalConfiguration.OfType<Cynerix.iM2.Level2.Entities.TcpIpClientConfiguration>();
                this._contextParameterExpression = expression.Parameters[0];
                return expression.Body;
            }

            if (elementType == typeof(Cynerix.iM2.Level2.Entities.TcpIpConfiguration))
            {
                Expression
                    <Func<Level2Container, ObjectQuery<TcpIpConfiguration>>> expression =
                        context => context.PhysicalConfiguration.OfType<Cynerix.iM2.Level2.Entities.TcpIpConfiguration>();
                this._contextParameterExpression = expression.Parameters[0];
                return expression.Body;
            }

            if (elementType == typeof(Cynerix.iM2.Level2.Entities.TcpIpServerConfiguration))
            {
                Expression
                    <Func<Level2Container, ObjectQuery<TcpIpServerConfiguration>>> expression =
                        context => context.PhysicalConfiguration.OfType<Cynerix.iM2.Level2.Entities.TcpIpServerConfiguration>();
                this._contextParameterExpression = expression.Parameters[0];
                return expression.Body;
            }

            // The whole Telegram set, used when the client queries the telegram type itself.
            if (elementType == typeof(Cynerix.iM2.Level2.Entities.Telegram))
            {
                Expression<Func<Level2Container, ObjectQuery<Telegram>>>
                    expression = context => context.Telegram;
                this._contextParameterExpression = expression.Parameters[0];
                return expression.Body;
            }

            // TelegramConfiguration has its own set, handled like ChannelConfiguration.
            if (elementType == typeof(Cynerix.iM2.Level2.Entities.TelegramConfiguration))
            {
                Expression<Func<Level2Container, ObjectQuery<TelegramConfiguration>>>
                    expression = context => context.TelegramConfiguration;
                this._contextParameterExpression = expression.Parameters[0];
                return expression.Body;
            }

            if (elementType == typeof(Cynerix.iM2.Level2.Entities.ValueTelegram))
            {
                Expression<Func<Level2Container, ObjectQuery<ValueTelegram>>>
                    expression = context => context.Telegram.OfType<Cynerix.iM2.Level2.Entities.ValueTelegram>();
                this._contextParameterExpression = expression.Parameters[0];
                return expression.Body;
            }
            // Any element type not listed, new entity types included, ends here with a plain
            // Exception raised during the visit in ApplyClientQuery.
            throw new Exception("no match for elementType type.");
        }
    }
}
