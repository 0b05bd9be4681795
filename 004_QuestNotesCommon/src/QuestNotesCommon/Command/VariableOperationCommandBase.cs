/*
 * Holds the operation type and operand shared by the variable commands, the enum listing every
 * operation, and the extension methods that classify operations. The classifiers drive the
 * consumers. IsCollectionOperation selects list mutation, IsRequireTargetVariable selects where a
 * result is stored, and IsRequireIndex and IsRequireValue decide what ToString displays. An
 * operation may belong to several groups; Get, for example, needs both an index and a target.
 */
namespace QuestNotesCommon.Command
{
    using Attribute;
    using Model.Variable;

    public abstract class VariableOperationCommandBase : VariableCommandBase
    {
        #region property

        /// <summary>
        /// Selects both the computation and the write route in the consumers.
        /// </summary>
        [Header("タイプ")]
        [Description("操作方法を選択します。")]
        public VariableOperationType OperationType { get; set; }

        /// <summary>
        /// Resolved per invoker through GetActualValue; its meaning depends on OperationType, such
        /// as an element to add, a number to add, or a value to search for.
        /// </summary>
        [Header("値")]
        [Description("操作に必要な値を設定します。")]
        [CommandControlMember(CommandControlMemberType.None)]
        public VariableProperty<string> Value { get; set; }

        #endregion

        protected VariableOperationCommandBase() : base()
        {

        }

        /// <summary>
        /// Members have implicit numbers in declaration order, so inserting one shifts the numbers
        /// of every member after it.
        /// </summary>
        public enum VariableOperationType
        {
            [Label("追加"),
            Description("配列変数に「値」を追加します。")]
            Add,
            [Label("挿入"),
            Description("配列変数に「値」を持つ指定したインデックスに挿入します。")]
            Insert,
            [Label("値"),
            Description("配列変数のインデックスから値を取得し、他の変数に代入します。")]
            Get,
            [Label("消去"),
            Description("配列変数のインデックスを消去します。")]
            RemoveAt,
            [Label("値の消去"),
            Description("配列変数の該当する「値」の要素を削除します。")]
            RemoveOf,
            [Label("含んでいるか"),
            Description("配列変数に「値」が含まれているか（True）、いないか（Fales）の状態を変数に代入します。")]
            Contains,
            [Label("インデックス"),
            Description("「値」を持つインデックスの番号を変数に代入します")]
            IndexOf,
            [Label("シャッフル"),
            Description("配列変数の順番をランダムに並べ替えます。")]
            Shuffle,
            [Label("クリア"),
            Description("配列変数の内容を初期化します。")]
            Clear,
            [Label("個数"),
            Description("配列変数の要素数の合計を、任意の変数に代入します。")]
            Count,
            [Label("最大値"),
            Description("配列変数の要素の最大値を任意の変数に代入します。")]
            Max,
            [Label("平均値"),
            Description("配列変数の要素の平均値を任意の変数に代入します。")]
            Average,
            [Label("最小値"),
            Description("配列変数の要素の最小値を任意の変数に代入します。。")]
            Min,

            [Label("代入"),
            Description("変数の値を「値」の数値に変更します。")]
            Substitute,
            [Label("+"),
            Description("変数の値を「値」の数値分だけ加算します。文字列の場合は連結します。")]
            Plus,
            [Label("-"),
            Description("変数の値を「値」の数値分だけ減算します。")]
            Subtract,
            [Label("*"),
            Description("変数の値を「値」の数値分だけ乗算します。。")]
            Multiple,
            [Label("/"),
            Description("変数の値を「値」の数値分だけ除算します。")]
            Divide,
            [Label("%"),
            Description("変数の値を「値」の数値で除算した際の余りの値に変更します。")]
            Surplus,
            [Label("除去"),
            Description("文字列の場合、入力した「値」の数以降の文字列を削除します。")]
            Remove,
            [Label("先頭から除去"),
            Description("文字列から、入力した「値」の数までの文字列を削除します。")]
            RemoveFromtTop,

            /// <summary>
            /// The Save, Load and Delete members fall into none of the four classifier groups
            /// below, so all four return false for them.
            /// </summary>
            [Label("キャラクター変数として保存"),
            Description("指定された変数IDをキャラクター変数として保存します。")]
            Save,
            [Label("ボード変数として保存"),
            Description("指定された変数IDをボード変数として保存します。")]
            SaveBoard,
            [Label("グローバル変数として保存"),
            Description("指定された変数IDをグローバル変数として保存します。")]
            SaveGlobal,

            [Label("キャラクター変数の読み込み"),
            Description("保存されているキャラクター変数を読み込みます。")]
            Load,
            [Label("ボード変数の読み込み"),
            Description("保存されているボード変数を読み込みます。")]
            LoadBoard,
            [Label("グローバル変数の読み込み"),
            Description("保存されているグローバル変数を読み込みます。")]
            LoadGlobal,
            [Label("キャラクター変数の削除"),
            Description("指定された変数IDのキャラクター変数を削除します。")]
            Delete,
            [Label("ボード変数の削除"),
            Description("指定された変数IDのボード変数を削除します。")]
            DeleteBoard,
            [Label("グローバル変数の削除"),
            Description("指定された変数IDのグローバル変数を削除します。")]
            DeleteGlobal,
        }
    }

    public static class VariableCommandExtend
    {
        /// <summary>
        /// True for the arithmetic and string operations and for list operations that take an
        /// element value (Add, Insert, Contains, RemoveOf, IndexOf); Clear, Shuffle, Count and the
        /// aggregates take none.
        /// </summary>
        public static bool IsRequireValue(this VariableOperationCommandBase.VariableOperationType type)
        {
            switch (type)
            {
                case VariableOperationCommandBase.VariableOperationType.Substitute:
                case VariableOperationCommandBase.VariableOperationType.Plus:
                case VariableOperationCommandBase.VariableOperationType.Subtract:
                case VariableOperationCommandBase.VariableOperationType.Multiple:
                case VariableOperationCommandBase.VariableOperationType.Divide:
                case VariableOperationCommandBase.VariableOperationType.Surplus:
                case VariableOperationCommandBase.VariableOperationType.RemoveFromtTop:
                case VariableOperationCommandBase.VariableOperationType.Remove:
                case VariableOperationCommandBase.VariableOperationType.Add:
                case VariableOperationCommandBase.VariableOperationType.Insert:
                case VariableOperationCommandBase.VariableOperationType.Contains:
                case VariableOperationCommandBase.VariableOperationType.RemoveOf:
                case VariableOperationCommandBase.VariableOperationType.IndexOf:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Get, Insert and RemoveAt use a position, as do the scalar arithmetic and string
        /// operations, which act on one element when run by the collection consumer.
        /// </summary>
        public static bool IsRequireIndex(this VariableOperationCommandBase.VariableOperationType type)
        {
            switch (type)
            {
                case VariableOperationCommandBase.VariableOperationType.Substitute:
                case VariableOperationCommandBase.VariableOperationType.Plus:
                case VariableOperationCommandBase.VariableOperationType.Subtract:
                case VariableOperationCommandBase.VariableOperationType.Multiple:
                case VariableOperationCommandBase.VariableOperationType.Divide:
                case VariableOperationCommandBase.VariableOperationType.Surplus:
                case VariableOperationCommandBase.VariableOperationType.Remove:
                case VariableOperationCommandBase.VariableOperationType.RemoveFromtTop:
                case VariableOperationCommandBase.VariableOperationType.RemoveAt:
                case VariableOperationCommandBase.VariableOperationType.Insert:
                case VariableOperationCommandBase.VariableOperationType.Get:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// These are the read operations whose result goes to another variable; Contains and
        /// IndexOf also need a value, and Get also needs an index.
        /// </summary>
        public static bool IsRequireTargetVariable(this VariableOperationCommandBase.VariableOperationType type)
        {
            switch (type)
            {
                case VariableOperationCommandBase.VariableOperationType.Contains:
                case VariableOperationCommandBase.VariableOperationType.Count:
                case VariableOperationCommandBase.VariableOperationType.Min:
                case VariableOperationCommandBase.VariableOperationType.Max:
                case VariableOperationCommandBase.VariableOperationType.Average:
                case VariableOperationCommandBase.VariableOperationType.IndexOf:
                case VariableOperationCommandBase.VariableOperationType.Get:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Exactly the operations that change the list in place; for these, GetValue returns an
        /// empty string and SetValue performs the change.
        /// </summary>
        public static bool IsCollectionOperation(this VariableOperationCommandBase.VariableOperationType type)
        {
            switch (type)
            {
                case VariableOperationCommandBase.VariableOperationType.Add:
                case VariableOperationCommandBase.VariableOperationType.Insert:
                case VariableOperationCommandBase.VariableOperationType.RemoveAt:
                case VariableOperationCommandBase.VariableOperationType.RemoveOf:
                case VariableOperationCommandBase.VariableOperationType.Clear:
                case VariableOperationCommandBase.VariableOperationType.Shuffle:
                    return true;
                default:
                    return false;
            }
        }

    }
}
