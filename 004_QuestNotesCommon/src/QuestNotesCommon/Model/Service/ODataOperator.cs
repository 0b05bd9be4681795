/*
 * Comparison operators whose labels are the OData filter tokens ge, gt, lt, le, ne and eq.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Model.Service
{
    public enum ODataOperator
    {
        [Label("ge")]
        GreaterOrEqual,
        [Label("gt")]
        Greater,
        [Label("lt")]
        Less,
        [Label("le")]
        LessOrEqual,
        [Label("ne")]
        NotEqual,
        [Label("eq")]
        Equal
    }
}
