/*
 * Builds filters piece by piece. True<T>() is a starting point that lets every row through, and
 * And joins two predicates into one lambda over a single parameter, which GenericRepository can
 * take as its filter.
 */
using System;
using System.Linq.Expressions;

namespace eWarehouse.Common
{
    // Combines predicates by rebinding the second one's parameter, so that EF Core can translate the result.
    public static class PredicateBuilder
    {
        public static Expression<Func<T, bool>> True<T>()
        {
            return x => true;
        }

        public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> first, Expression<Func<T, bool>> second)
        {
            // For example, (a => a.X > 1).And(b => b.Y == 2) becomes a => a.X > 1 && a.Y == 2.
            // Without the rebinding, b would stay in a body whose lambda declares only a.
            Expression body = new ParameterRebinder(second.Parameters[0], first.Parameters[0]).Visit(second.Body);
            return Expression.Lambda<Func<T, bool>>(Expression.AndAlso(first.Body, body), first.Parameters);
        }

        private class ParameterRebinder : ExpressionVisitor
        {
            private readonly ParameterExpression from;
            private readonly ParameterExpression to;

            public ParameterRebinder(ParameterExpression from, ParameterExpression to)
            {
                this.from = from;
                this.to = to;
            }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                // Only that exact parameter node is replaced; any other parameter, such as one of
                // a nested lambda, is left as it is.
                return node == from ? to : base.VisitParameter(node);
            }
        }
    }
}
