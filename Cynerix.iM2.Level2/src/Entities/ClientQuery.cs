/*
 * Builds a LINQ query over T on the client and keeps it in two forms: an expression tree held by a
 * nested queryable, and an XML copy made by the Dal serializer. Each builder method applies the
 * matching Queryable operator to the nested queryable, keeps only the resulting expression, and
 * wraps it in a new ClientQuery<T>, whose constructor serializes it again. Include paths go into
 * one list that every derived query shares. AsClientQuery passes the include list and the XML to
 * the non-generic ClientQuery.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;
using Cynerix.iM2.Dal;

namespace Cynerix.iM2.Level2.Entities
{
    public class ClientQuery<T> : IClientQuery<T>
    {
        private readonly ClientQueryInternal<T> _clientQueryInternal;
        private readonly Serializer _serializer;
        private readonly List<string> _includeList;
        /// <summary>
        /// Computed once, in the constructor, so it always matches the expression this instance was
        /// built with.
        /// </summary>
        private readonly XElement _xmlExpression;

        public ClientQuery()
        {
            _clientQueryInternal = new ClientQueryInternal<T>();
            _serializer = new Serializer();
            _includeList = new List<string>();

            _xmlExpression = _serializer.Serialize(_clientQueryInternal.Expression);
        }

        /// <summary>
        /// Used by the builder methods; it stores the same list object it is given rather than a
        /// copy.
        /// </summary>
        private ClientQuery(List<string> includeList, ClientQueryInternal<T> clientQueryInternal)
        {
            _clientQueryInternal = clientQueryInternal;
            _serializer = new Serializer();
            _includeList = includeList;

            _xmlExpression = _serializer.Serialize(_clientQueryInternal.Expression);
        }

        public ClientQuery AsClientQuery()
        {
            return new ClientQuery(_includeList, _xmlExpression);
        }

        public ClientQuery<T> Include(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentException("Invalid path argument.");
            }
            // The list is shared with the instance this came from and with every query built from
            // it, so the path shows up on all of them.
            _includeList.Add(path);
            return new ClientQuery<T>(_includeList, _clientQueryInternal);
        }
        public ClientQuery<T> OrderBy<TKey>(Expression<Func<T, TKey>> keySelector)
        {
            // Queryable.OrderBy asks the nested queryable's provider to compose a new query; only
            // its Expression is kept and rewrapped, so callers keep getting ClientQuery<T>.
            return new ClientQuery<T>(_includeList, new ClientQueryInternal<T>(_clientQueryInternal.OrderBy(keySelector).Expression));
        }
        public ClientQuery<T> OrderByDescending<TKey>(Expression<Func<T, TKey>> keySelector)
        {
            return new ClientQuery<T>(_includeList, new ClientQueryInternal<T>(_clientQueryInternal.OrderByDescending(keySelector).Expression));
        }
        public ClientQuery<T> Skip(int count)
        {
            return new ClientQuery<T>(_includeList, new ClientQueryInternal<T>(_clientQueryInternal.Skip(count).Expression));
        }
        public ClientQuery<T> Take(int count)
        {
            return new ClientQuery<T>(_includeList, new ClientQueryInternal<T>(_clientQueryInternal.Take(count).Expression));
        }
        public ClientQuery<T> ThenBy<TKey>(Expression<Func<T, TKey>> keySelector)
        {
            return new ClientQuery<T>(_includeList, new ClientQueryInternal<T>(_clientQueryInternal.ThenBy(keySelector).Expression));
        }
        public ClientQuery<T> ThenByDescending<TKey>(Expression<Func<T, TKey>> keySelector)
        {
            return new ClientQuery<T>(_includeList, new ClientQueryInternal<T>(_clientQueryInternal.ThenByDescending(keySelector).Expression));
        }
        public ClientQuery<T> Where(Expression<Func<T, bool>> predicate)
        {
            return new ClientQuery<T>(_includeList, new ClientQueryInternal<T>(_clientQueryInternal.Where(predicate).Expression));
        }

        private class ClientQueryInternal<TChild> : IOrderedQueryable<TChild>
        {
            /// <summary>
            /// Taken from an empty list's AsQueryable, so it is the LINQ-to-Objects provider; here
            /// it composes operator calls into expression trees.
            /// </summary>
            private readonly IQueryProvider _provider;        
            private readonly Expression _expression;

            public ClientQueryInternal()
            {
                _provider = new List<TChild>().AsQueryable().Provider;
                // The root of every expression tree built from this query is a constant node
                // holding this instance.
                _expression = Expression.Constant(this);
            }

            public ClientQueryInternal(Expression expression)
            {
                _provider = new List<TChild>().AsQueryable().Provider;
                _expression = expression;
            }

            public IEnumerator<TChild> GetEnumerator()
            {
                return ((IEnumerable<TChild>)_provider.Execute(_expression)).GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return ((IEnumerable)_provider.Execute(_expression)).GetEnumerator();
            }

            public Type ElementType
            {
                get { return typeof(TChild); }
            }

            public Expression Expression
            {
               get { return _expression; }
            }

            public IQueryProvider Provider
            {
                get { return _provider; }
            }
        }
    }
}
