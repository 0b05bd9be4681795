/*
 * Works as a view over the board held by the current user's character, together with the character
 * container. It answers queries about who is present, adds, replaces and removes characters, and
 * stores revealed tips. Character reads and writes share _characterLocker, and tip reads and
 * writes share _tipLocker. GetCharacters resolves each board entry to its container instance, and
 * most other queries filter that list through GetAttendCharacters.
 */
using PhoneGapSharpCore.Extend;
using QuestNotesCommon;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace QuestNotesCommon.Model
{
  public class Scene : ILocationContainer
  {
    object _characterLocker;
    object _tipLocker;

    public Scene()
    {
      _characterLocker = new object();
      _tipLocker = new object();
    }

    #region 看破情報

    /// <summary>
    /// 看破モードにより公開されている情報を取得する
    /// </summary>
    /// <returns></returns>
    public IEnumerable<Tip> GetTips()
    {
      lock (_tipLocker)
      {
        // ToList copies the tips while the lock is held, so callers get a snapshot rather than the
        // live collection.
        return UserDataManager.Character.Board.Tip.ToList();
      }
    }

    /// <summary>
    /// 新しい看破情報を追加する
    /// </summary>
    /// <param name="tip"></param>
    public void AddTip(Tip tip)
    {
      lock (_tipLocker)
      {
        // Any tip already at the same location is removed first, so adding through this method
        // keeps at most one tip per location.
        var current = UserDataManager.Character.Board.Tip.Where(p => p.Location == tip.Location)
          .FirstOrDefault();
        if (current != null)
        {
          UserDataManager.Character.Board.Tip.Remove(current);
        }
        UserDataManager.Character.Board.Tip.Add(tip);
      }
    }

    #endregion

    /// <summary>
    /// 操作できるキャラクターがいるかの判定
    /// </summary>
    /// <returns></returns>
    public bool HasAlivePlayer()
    {
      // Uses the default filters, so objects and knocked-out characters do not count.
      return UserDataManager.Scene.GetAttendCharacters()
        .Where(p => p.IsLogin || p.IsPartyMember)
        .FirstOrDefault() != null;
    }

    /// <summary>
    /// 自分自身しかいない、キャラクターのパーティー
    /// </summary>
    /// <returns></returns>
    public bool HasOtherPlayerCharacterOnParty()
    {

      // Requires at least two characters that are not IsPartyMember among the party, or among the
      // character itself when that is what GetPartyCharactersOrOwn returns. For example, the
      // user's character plus one other such character gives a count of 2, which is true.
      return UserDataManager.Character.GetPartyCharactersOrOwn()
        .Where(p => !p.IsPartyMember)
        .Count() >= 2;
    }

    /// <summary>
    /// 操作しているキャラクターのパーティーメンバーがいるかの判定
    /// </summary>
    /// <returns></returns>
    public bool HasOtherLoginCharacterOnParty()
    {
      return UserDataManager.Character.GetPartyCharactersOrOwn().Where(p => p
        .IsLogin).Count() >= 2;
    }

    /// <summary>
    /// 自分自身しかいない、キャラクターシーン
    /// </summary>
    /// <returns></returns>
    public bool HasOtherPlayerCharacter()
    {

      // Counts IsOriginal, non-party-member characters across the whole scene; a count of 2 or
      // more is true. Knocked-out and object characters are included here.
      return GetCharacters()
        .Where(p => p.IsOriginal && !p.IsPartyMember)
        .Count() >= 2;
    }

    /// <summary>
    /// 操作しているキャラクターのパーティーメンバーがいるかの判定
    /// </summary>
    /// <returns></returns>
    public bool HasOtherLoginCharacter()
    {
      return GetCharacters().Where(p => p.IsLogin).Count() >= 2;
    }

    /// <summary>
    /// 操作できるキャラクターまたはNPCがいるかの判定
    /// </summary>
    /// <returns></returns>
    public bool HasAliveEnemy()
    {
      // True as soon as one attending, non-object, non-knocked-out character is not on the same
      // side as the user's character.
      return GetAttendCharacters()
        .Where(p => !p.IsSameSideWith(UserDataManager.Character))
        .Any();
    }



    /// <summary>
    /// タイルオブジェクトを取得する
    /// </summary>
    /// <param name="location"></param>
    /// <returns></returns>
    public TipObject GetTipObject(Location location)
    {
      return UserDataManager.Character.Board.TipObjects
        .Where(p => p.Location == location)
        .FirstOrDefault();
    }

    /// <summary>
    /// ボードオブジェクトを、Id指定で取得する
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public BoardObject GetBoardObject(string id)
    {
      // Looks across objects and knocked-out characters too. An empty PrivateId is never matched,
      // so an empty id can only match through Id.
      var character = GetAttendCharacters(true, true)
        .Where(p => p.Id == id || !string.IsNullOrEmpty(p.PrivateId) && p.PrivateId == id).FirstOrDefault();
      if (character != null)
      {
        return character.BoardObject;
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// すべてのオブジェクトをクリアする
    /// </summary>
    public void Clear()
    {
      //キャラクターの除去
      foreach (var character in GetAttendCharacters())
      {
        // Only characters that pass the default GetAttendCharacters filters are cleared, so object
        // and knocked-out characters keep their board objects.
        character.BoardObject.Clear();
      }
    }

    /// <summary>
    /// キャラクターの追加
    /// </summary>
    /// <param name="character"></param>
    public void AddOrUpdate(Entity.Character character)
    {
      // The revision is refreshed before the lock is taken.
      character.RefreshRevision();

      lock (_characterLocker)
      {
        //古いものと入れ替え
        var oldCharacter = UserDataManager.Character.Board.Character.Find(character.Id);
        if (oldCharacter != null)
          UserDataManager.Character.Board.Character.Remove(oldCharacter);
        UserDataManager.Character.Board.Character.Add(character);
      }
    }

    /// <summary>
    /// キャラクターの削除
    /// </summary>
    /// <param name="character"></param>
    public void RemoveCharacter(Entity.Character character)
    {
      lock (_characterLocker)
      {
        var current = UserDataManager.Character.Board.Character.Find(character.Id);
        if (current == null)
          return;

        // The character's queued action items are removed while the lock is held, before the board
        // entry itself is removed.
        UserDataManager.ActionManager.RemoveActionItemListByCharacterId(character.Id, true);
        UserDataManager.Character.Board.Character.Remove(current);
      }
    }

    /// <summary>
    /// キャラクター情報を取得する
    /// </summary>
    /// <returns></returns>
    public IEnumerable<Entity.Character> GetCharacters()
    {
      lock (_characterLocker)
      {
        // If the user's character, its board or the board's character list is missing, the result
        // is an empty list rather than null.
        if (UserDataManager.Character == null
          || UserDataManager.Character.Board == null
          || UserDataManager.Character.Board.Character == null)
        {
          return new List<Entity.Character>();
        }
        // Each board entry is swapped for the container's instance with the same Id. Entries the
        // container lacks, and instances without a BoardObject, are dropped. ToList materializes
        // the result under the lock.
        return UserDataManager.Character.Board.Character.Select(p =>
          DataContainerManager.CharacterContainer.Get(p.Id))
          .WithoutNull()
          .Where(p => p.BoardObject != null)
          .ToList();
      }
    }


    /// <summary>
    /// 現在行動できるキャラクター情報を取得する
    /// </summary>
    /// <returns></returns>
    public IEnumerable<Entity.Character> GetAttendCharacters(bool allowObject = false, bool allowKnockout = false)
    {
      // The filters are lazy over the snapshot returned by GetCharacters. Callers that pass
      // neither flag get only attending characters that are not objects and not knocked out.
      var result = GetCharacters();

      if (!allowObject)
      {
        result = result.Where(p => p.BoardObject.ObjectType != ObjectType.Object);
      }
      if (!allowKnockout)
      {
        result = result.Where(p => !p.IsKnockedOut());
      }

      return result.Where(p => p.IsAttendScene());
    }

    public IEnumerable<Entity.Character> GetAttendCharactersByLocation(Location location)
    {
      return GetAttendCharacters(true, true).Where(p => p.Location == location);
    }


    /// <summary>
    /// パーティーメンバーがいて、操作可能なプレイヤーキャラクターが死んでいる場合は
    /// 操作不能なパーティーメンバーは晩餐に招かれるので、それを解除するクエストノーツだけやっている場合に
    /// パーティーがおかしくならないように除外処理する
    /// </summary>
    /// <param name="charcter"></param>
    public void RemovePartyMemberIfPlayerNotExist(Entity.Character charcter)
    {
      var participants = GetCharacters().Where(p => p.IsSamePartyWith(charcter.Id));
      // Removes the whole group when none of its members is a non-party-member. If no one shares
      // the party, the loop has nothing to remove.
      if (!participants.Where(p => !p.IsPartyMember).Any())
      {
        // ToList fixes the set of participants before RemoveCharacter starts changing the board.
        foreach (var participant in participants.ToList())
        {
          RemoveCharacter(participant);
        }
      }
    }

    /// <summary>
    /// 距離取得
    /// </summary>
    /// <param name="characterId"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    public int GetDistance(string characterId, ITargetHolder target)
    {
      // Returns 0 when the character is not found. Each GetCharacters call takes the lock
      // separately.
      var character = GetCharacters().Find(characterId);
      if (character == null)
      {
        return 0;
      }

      var location = target.Location;
      var otherCharacter = GetCharacters().Find(target.TargetCharacterId);
      // When the target names a character that is present, that character's current location is
      // used instead of target.Location.
      if (otherCharacter != null)
      {
        location = otherCharacter.Location;
      }

      return character.Location.GetDistance(location);
    }

    public Location? GetLocation(string characterId)
    {
      var character = GetCharacters().Find(characterId);
      if (character == null)
      {
        return null;
      }

      return character.Location;
    }
  }
}
