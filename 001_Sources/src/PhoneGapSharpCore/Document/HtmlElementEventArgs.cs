using System;

namespace PhoneGapSharpCore.Document
{
    /// <summary>
    /// HtmlElementのイベント引数
    /// </summary>
    public class HtmlElementEventArgs : EventArgs
    {
    }

    /// <summary>
    /// タッチ・マウス位置付きのイベント引数
    /// </summary>
    public class PointerElementEventArgs : HtmlElementEventArgs
    {
        public Point Point { get; private set; }

        public PointerElementEventArgs(Point point)
        {
            this.Point = point;
        }
    }

    /// <summary>
    /// 画面上の位置(Web側から {X:…, Y:…} で渡される)
    /// </summary>
    public class Point
    {
        public double X { get; set; }

        public double Y { get; set; }
    }

    /// <summary>
    /// テンプレートの $event; に埋め込まれるイベント登録スクリプト
    /// </summary>
    public class EventStript
    {
        public string EventScript { get; set; }
    }
}
