using UnityEngine;
using ExpressionEngine;
using EVROLIN.Navigation;

namespace CardEngine.CardEffect {
    /// <summary>
    /// 导航位置表达式（用于表达一个导航节点）
    /// </summary>
    [System.Serializable]
    internal class NavigationNodeExpression<TContext> : ValueExpression<TContext, NavigationNode>
        where TContext : ExpressionContextBase {
    }
}
