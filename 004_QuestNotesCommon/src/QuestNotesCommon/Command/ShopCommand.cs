/*
 * Defines the shop window command: the shop type, the items for sale, and the variables that
 * receive the ids of bought and sold items. Items for sale are given as a fixed list or through an
 * array variable.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model.Variable;
using System;
using System.Collections.Generic;

namespace QuestNotesCommon.Command
{
    [Description("ショップウィンドウを表示させます。")]
    [Header("ショップの表示")]
    [Category("その他")]
    [RequiredAPI]
    public class ShopCommand : CommandBase
    {
        public override CommandInvokeType CommandInvokerType
        {
            get { return CommandInvokeType.Compact; }
        }

        /// <summary>
        /// Defaults are the Both type, empty variable ids and an empty sale list.
        /// ShopCommandConsumerBase skips storing results when a result variable id is empty.
        /// </summary>
        public ShopCommand()
        {
            this.ShopType = Command.ShopType.Both;
            this.BuyItemIdContainerVariableId = "";
            this.SellItemIdContainerVariableId = "";
            this.ItemIdList = new List<string>();
            this.ItemIdCollectionVariableId = "";
        }

        [Description("可能な行動の違いによるショップの種類を選択します。")]
        [Header("タイプ")]
        public ShopType ShopType { get; set; }

        /// <summary>
        /// Names an array variable whose values are item ids, separate from the fixed ItemIdList.
        /// </summary>
        [Description("商品にするアイテムのIDが入った配列変数のIDを指定します。")]
        [Header("配列変数ID")]
        [CommandControlMember(CommandControlMemberType.Variable)]
        public VariableId ItemIdCollectionVariableId { get; set; }


        [CommandControlMember(CommandControlMemberType.Variable)]
        [Header("購入変数ID")]
        [Description("購入したアイテムのIDを保存する変数のIDを指定します。")]
        public VariableId BuyItemIdContainerVariableId { get; set; }

        [Description("売却したアイテムのIDを保存する変数のIDを指定します。")]
        [CommandControlMember(CommandControlMemberType.Variable)]
        [Header("売却変数ID")]
        public VariableId SellItemIdContainerVariableId { get; set; }

        [Description("ここに追加されたアイテムが販売されます。")]
        [Header("販売アイテムリスト")]
        public List<string> ItemIdList { get; set; }

        /// <summary>
        /// Marked Browsable(false), and the constructor leaves it false.
        /// </summary>
        [Browsable(false)]
        [Description("名誉点を利用したショップの場合かどうかを指定します。")]
        [Header("名誉点")]
        public bool IsHonorShop { get; set; }

        public override System.String ToString()
        {
            return string.Format("[{0}]　タイプ:{1}", this.Name, this.ShopType.GetText());
        }
    }
}
