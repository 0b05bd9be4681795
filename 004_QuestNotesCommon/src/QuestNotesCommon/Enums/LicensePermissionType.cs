/*
 * Allow or prohibit choice for a license setting; Allow is zero and so the default.
 */
using System;

namespace QuestNotesCommon.Enums
{
	//権利者設定の許可か不許可
	public enum LicensePermissionType
	{
		[QuestNotesCommon.Attribute.Label("許可")]
		Allow = 0,
		[QuestNotesCommon.Attribute.Label("不許可")]
		Prohibit,

		//許可(Allow の別名)
		Ok = Allow,

		//許可(Allow の別名)
		Licensed = Allow
	}
}
