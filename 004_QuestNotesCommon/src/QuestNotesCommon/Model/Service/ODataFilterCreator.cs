/*
 * Collects comparison clauses from property lambdas and joins them into one $filter string. Each
 * add call appends one clause, and ToString can be read at any time, giving an empty string before
 * any clause is added.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Model.Service
{
    /// <summary>
    /// ODataの$filterの条件式を組み立てるクラスです。
    /// 追加した条件はすべて and で結ばれます。
    /// </summary>
    /// <typeparam name="T">検索するエンティティの型</typeparam>
    public class ODataFilterCreator<T>
    {
        private readonly List<string> _filters = new List<string>();

        /// <summary>
        /// プロパティの値が一致する条件を追加します。
        /// </summary>
        /// <param name="property">プロパティ(p => p.Name や p => p.PlayerCharacter.Role)</param>
        /// <param name="value">値</param>
        public void AddFilter<TValue>(Expression<Func<T, TValue>> property, TValue value)
        {
            this.AddFilterOperation(property, value, ODataOperator.Equal);
        }

        /// <summary>
        /// プロパティの値と比較する条件を追加します。
        /// </summary>
        /// <param name="property">プロパティ(p => p.Name や p => p.PlayerCharacter.Role)</param>
        /// <param name="value">値</param>
        /// <param name="operation">比較演算子</param>
        public void AddFilterOperation<TValue>(Expression<Func<T, TValue>> property, TValue value, ODataOperator operation)
        {
            // Each clause is the path, the operator's label text and the literal, separated by
            // spaces, such as Name eq 'abc'.
            this._filters.Add(string.Format("{0} {1} {2}", GetPath(property.Body), LabelAttribute.GetText(operation), ODataParam.ToLiteral(value)));
        }

        /// <summary>
        /// $filterの条件式を取得します。
        /// </summary>
        public override string ToString()
        {
            return string.Join(" and ", this._filters);
        }

        /// <summary>
        /// プロパティの式をODataのパス(PlayerCharacter/Role)にします。
        /// </summary>
        private static string GetPath(Expression expression)
        {
            var names = new List<string>();
            // The walk starts at the outermost member and prepends each name, so p =>
            // p.PlayerCharacter.Role gives [PlayerCharacter, Role]. Convert nodes, such as boxing,
            // are stepped through.
            while (true)
            {
                if (expression is UnaryExpression)
                {
                    expression = ((UnaryExpression)expression).Operand;
                }
                else if (expression is MemberExpression)
                {
                    var member = (MemberExpression)expression;
                    names.Insert(0, member.Member.Name);
                    expression = member.Expression;
                }
                else
                {
                    // The loop stops at the lambda parameter or at any other kind of node, such as
                    // a method call.
                    break;
                }
            }
            // A body with no member access, such as p => p or p => p.Name.ToLower(), leaves the
            // list empty and is rejected.
            if (names.Count == 0)
            {
                throw new ArgumentException("property path is required: " + expression);
            }
            return string.Join("/", names);
        }
    }
}
