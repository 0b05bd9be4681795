/*
 * Defines the common editor contract, plus a typed base that edits an object property by property.
 * The typed base keeps a clone of the data as a preview. It builds one EditorColumnView per
 * EditableProperty found on the data. On Commit it has every column write back, then clones the
 * preview again.
 */
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using System.Collections.Generic;

using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Editor;

namespace QuestNotesClientHtml.View.Main.Editor
{
    public abstract class EditorViewBase : HtmlControlBase, IConsumer
    {
        /// <summary>
        /// SetData hands an untyped object to the editor; the typed base casts it with `as`, so an
        /// object of another type becomes null.
        /// </summary>
        public abstract void SetData(object data);
        public abstract void DataReflect();
        public abstract void Commit();

        public virtual void EndEdit()
        {
        }
    }
    public abstract class EditorViewBase<T> : EditorViewBase
        where T : class, ISerializedCloneable
    {
        private List<EditorColumnView> _columns;
        private T _editableData;

        public EditorViewBase()
        {
            this._columns = new List<EditorColumnView>();
        }

        public T EditableData
        {
            get { return this._editableData; }
            set
            {
                this._editableData = value;
                // The preview is cloned again on every assignment, so it starts as a separate copy
                // of whatever data was just set.
                this.EditableDataPreview = EditableData.Clone();
            }
        }
        public T EditableDataPreview { get; private set; }

        public override void DataReflect()
        {
        }

        public override void Commit()
        {
            foreach (var column in this._columns)
            {
                // Each column decides for itself what to write, based on its own visibility and
                // property type.
                column.Commit();
            }

            // Runs after all columns have written back, so the preview reflects the committed
            // data.
            this.EditableDataPreview = this.EditableData.Clone();
        }

        public override void SetData(object data)
        {
            this.EditableData = data as T;
        }

        public IEnumerable<EditorColumnView> CreateColumnViews()
        {
            // The list is reset on every call, so Commit reaches only the columns from the latest
            // CreateColumnViews call.
            this._columns.Clear();

            foreach (var property in EditableProperty.Load(EditableData))
            {
                var columnView = new EditorColumnView();
                columnView.EditableProperty = property;
                this._columns.Add(columnView);
            }

            return this._columns;
        }
    }
}
