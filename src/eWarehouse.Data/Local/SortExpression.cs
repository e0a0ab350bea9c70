using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace eWarehouse.Data.Local
{
    // A sort key and direction; Apply orders a query by the key's own type (the boxing to object is stripped).
    public class SortExpression<T>
    {
        public Expression<Func<T, object>> SortBy { get; set; }
        public ListSortDirection Direction { get; set; }

        public SortExpression(Expression<Func<T, object>> sortBy, ListSortDirection direction)
        {
            SortBy = sortBy;
            Direction = direction;
        }

        public IOrderedQueryable<T> Apply(IQueryable<T> query)
        {
            Expression body = SortBy.Body is UnaryExpression unary && unary.NodeType == ExpressionType.Convert ? unary.Operand : SortBy.Body;
            LambdaExpression keySelector = Expression.Lambda(body, SortBy.Parameters);
            string method = Direction == ListSortDirection.Ascending ? nameof(Queryable.OrderBy) : nameof(Queryable.OrderByDescending);
            return (IOrderedQueryable<T>)query.Provider.CreateQuery<T>(Expression.Call(typeof(Queryable), method, new[] { typeof(T), body.Type }, query.Expression, Expression.Quote(keySelector)));
        }

        // Counts the rows, sorts them and gives one page (pages count from 1; no paging when either number is 0).
        public static List<T> Page(IQueryable<T> query, SortExpression<T> sortBy, out int totalCount, int pageNumber, int pageSize)
        {
            totalCount = query.Count();
            if (sortBy != null)
                query = sortBy.Apply(query);
            if (pageNumber > 0 && pageSize > 0)
                query = query.Skip((pageNumber - 1) * pageSize).Take(pageSize);
            return query.ToList();
        }
    }
}
