/*
 * Base for temp data entries. The attributes let XML and data-contract serializers read and write
 * the two subclasses where the base type is declared. Its defaults log nothing and load a
 * completed null result.
 */
using System;
using System.Threading.Tasks;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using PhoneGapSharpCore;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Interface;

namespace QuestNotesCommon.Model.Character
{
    [XmlInclude(typeof(TempSkill))]
    [KnownType(typeof(TempSkill))]
    [XmlInclude(typeof(TempEquip))]
    [KnownType(typeof(TempEquip))]
    public class TempDataItemBase : StructuralObjectBase
    {
		public virtual void ShowLog(QuestNotesCommon.Model.Entity.Character character)
		{
		}
		public virtual Task<IDetailData> Load()
		{
			return TaskUtility.AsTask((IDetailData)null);
		}
	}
}
