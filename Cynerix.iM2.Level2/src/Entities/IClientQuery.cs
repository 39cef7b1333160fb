/*
 * Query-builder contract over T. Each filter, ordering, paging or include call returns a
 * ClientQuery<T>, so calls can be chained, and AsClientQuery gives the non-generic ClientQuery
 * form.
 */
using System;
using System.Linq.Expressions;
using Cynerix.iM2.Dal;

namespace Cynerix.iM2.Level2.Entities
{
    public interface IClientQuery<T>
    {
        ClientQuery AsClientQuery();

        ClientQuery<T> Include(string path);

        ClientQuery<T> OrderBy<TKey>(Expression<Func<T, TKey>> keySelector);

        ClientQuery<T> OrderByDescending<TKey>(Expression<Func<T, TKey>> keySelector);

        ClientQuery<T> Skip(int count);

        ClientQuery<T> Take(int count);

        ClientQuery<T> ThenBy<TKey>(Expression<Func<T, TKey>> keySelector);

        ClientQuery<T> ThenByDescending<TKey>(Expression<Func<T, TKey>> keySelector);

        ClientQuery<T> Where(Expression<Func<T, bool>> predicate);
    }
}
