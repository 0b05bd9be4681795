using System;

namespace QuestNotesCommon.Attribute.Validation
{
	/// <summary>
	/// プロパティの値を検証する属性の基底クラス
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public abstract class ValidationAttribute : System.Attribute
	{
		/// <summary>
		/// 検証に失敗したときのメッセージを取得または設定します。未設定の場合は既定のメッセージを使います。
		/// </summary>
		public string Message { get; set; }

		/// <summary>
		/// 値が正しいかどうかを返します。
		/// </summary>
		/// <param name="value">プロパティの値</param>
		/// <param name="source">プロパティを持つオブジェクト</param>
		public abstract bool IsValid(object value, object source);

		/// <summary>
		/// 検証に失敗したときのメッセージを取得します。
		/// </summary>
		/// <param name="propertyName">プロパティ名</param>
		public string GetMessage(string propertyName)
		{
			if (!string.IsNullOrEmpty(this.Message))
			{
				return this.Message;
			}
			return this.GetDefaultMessage(propertyName);
		}

		protected abstract string GetDefaultMessage(string propertyName);
	}
}
