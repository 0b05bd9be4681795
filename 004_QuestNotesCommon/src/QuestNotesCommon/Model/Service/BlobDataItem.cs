/*
 * Models one stored data entry that can also be a folder, with child entries held in Items so that
 * entries form a tree. Name is the only property that raises a change notification, and it does so
 * only when the new value differs. ShareBlobDataItem adds a description and a license for shared
 * data, using the same Header and Description attributes as Name.
 */
using PhoneGapSharpCore;
using QuestNotesCommon.Attribute;
using System.Collections.ObjectModel;

namespace QuestNotesCommon.Model.Service
{
    public class BlobDataItem : StructuralObjectBase
    {
        /// <summary>
        /// Backing store for Name. It is written only through the setter, so every change made
        /// through Name passes the equality check.
        /// </summary>
        private string NameField;

        [Header("名前")]
        [Description("データの名前を設定します。")]
        public string Name
        {
            get
            {
                return this.NameField;
            }
            set
            {
                // Setting the same value again raises no notification. This keeps bound views from
                // refreshing on a no-op assignment.
                if ((this.NameField != value))
                {
                    this.NameField = value;
                    this.RaisePropertyChanged(Capitalize.With("Name"));
                }
            }
        }

        public string Url
        {
            get;
            set;
        }

        public string Type
        {
            get;
            set;
        }

        public long Size
        {
            get;
            set;
        }

        public string Id
        {
            get;
            set;
        }

        public bool IsReadOnly
        {
            get;
            set;
        }

        public bool IsFolder
        {
            get;
            set;
        }

        public ObservableCollection<BlobDataItem> Items
        {
            get;
            set;
        }

        public BlobDataItem()
        {
            // Created here, so a new entry starts with an empty child list rather than null. It
            // stays that way unless Items is assigned later.
            Items = new ObservableCollection<BlobDataItem>();
        }

        public string GetNonHttpsUrl()
        {
            if (!string.IsNullOrEmpty(Url))
            {
                return Url.Replace("https://", "http://");
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Shows the entry as its Name alone. A null Name yields an empty string, because
        /// string.Format formats a null argument as empty.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}", Name);
        }
    }

    public class ShareBlobDataItem : BlobDataItem
    {
        [Description("データの内容の説明を設定します。")]
        [Header("説明")]
        public string Description
        {
            get; set;
        }

        [Description("公開するデータのライセンスを設定します。")]
        [Header("ライセンス")]
        public LicenseType LicenseType
        {
            get;
            set;
        }
    }
}
