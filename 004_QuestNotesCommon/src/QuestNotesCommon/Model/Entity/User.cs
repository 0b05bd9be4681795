using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Newtonsoft.Json;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.View;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Entity
{
	/// <summary>
	/// QuestNotesユーザーモデルクラス
	/// </summary>
	[DataContract(IsReference = true)]
	public class User : StructuralObjectBase, IEntity, ISerializedCloneable
	{
		private const string MailInputText = "メールアドレスを入力してください。";

		/// <summary>
		/// 削除可能文字数が更新されてから削除可能になるまでの時間
		/// </summary>
		public const int DeleteCharacterLimitUpdateHour = 5;

		/// <summary>
		/// 初期化
		/// </summary>
		public User()
		{
			// Only these six collections are created here; UserStamp and Characters stay null
			// until assigned.
			Block=new ObservableCollection<Block>();
			CharacterItem=new ObservableCollection<CharacterItem>();
			Favorite=new ObservableCollection<Favorite>();
			PlayerCharacter=new ObservableCollection<PlayerCharacter>();
			Review=new ObservableCollection<Review>();
			Mail=new ObservableCollection<Mail>();
		}

		/// <summary>
		/// ユーザーの未読メール数
		/// </summary>
		[XmlIgnore]
		[Bindable]
		public int UnreadMailCount
		{
			get
			{
				// Recounted on every read with no cache, so Mail must not be null when this is
				// read.
				return Mail.Where(p => !p.IsRead).Count();
			}
		}

		/// <summary>
		/// メール未読数の監視
		/// </summary>
		public void ObserveMailCount()
		{
			// Each call attaches another set of handlers and none are detached here, so calling it
			// twice raises every notification twice.
			foreach(var mail in Mail)
			{
				mail.PropertyChanged+=(s,e)=>
				{
					RaisePropertyChanged(Capitalize.With("UnreadMailCount"));
				};
			}
			// The subscription is on the current Mail instance; a collection assigned to Mail
			// afterwards is not observed.
			Mail.CollectionChanged+=(s,e)=>
			{
				if(e.NewItems!=null)
				{
					foreach(var added in e.NewItems.OfType<Mail>())
					{
						added.PropertyChanged+=(s2,e2)=>
						{
							RaisePropertyChanged(Capitalize.With("UnreadMailCount"));
						};
					}
				}
				// Raised for every collection change, including removals and resets, because those
				// can also change the unread count.
				RaisePropertyChanged(Capitalize.With("UnreadMailCount"));
			};
		}

		/// <summary>
		/// ユーザー識別子
		/// </summary>
		[DataMember]
		public string Id { get; set; }

		/// <summary>
		/// プレイヤー名
		/// </summary>
		[DataMember]
		public string Name { get; set; }

		/// <summary>
		/// メールアドレス
		/// </summary>
		[DataMember]
		public string EmailAddress { get; set; }

		/// <summary>
		/// 簡易会員フラグ
		/// </summary>
		[DataMember]
		public bool IsSimple { get; set; }

		/// <summary>
		/// パスワード
		/// </summary>
		public string Password { get; set; }

		/// <summary>
		/// 使用中キャラクター識別子
		/// </summary>
		[DataMember]
		public string UsingCharacterId { get; set; }

		/// <summary>
		/// ユーザー種別
		/// </summary>
		[DataMember]
		public int Type { get; set; }

		/// <summary>
		/// 保存容量
		/// </summary>
		[DataMember]
		public int ResourceSize { get; set; }

		/// <summary>
		/// 整数型識別子
		/// </summary>
		[DataMember]
		public int IdInt { get; set; }

		/// <summary>
		/// 削除フラグ
		/// </summary>
		[DataMember]
		public bool IsDeleted { get; set; }

		/// <summary>
		/// 拡張保存容量
		/// </summary>
		[DataMember]
		public int ResourceExtendedSize { get; set; }

		/// <summary>
		/// 拡張スタンプ数
		/// </summary>
		[DataMember]
		public int StampExtendedCount { get; set; }

		/// <summary>
		/// 拡張シナリオ数
		/// </summary>
		[DataMember]
		public int ScenarioExtendedCount { get; set; }

		/// <summary>
		/// 最終ログイン時間
		/// </summary>
		[DataMember]
		public DateTime? LastLogin { get; set; }

		/// <summary>
		/// 前回シナリオを公開した時間
		/// </summary>
		[DataMember]
		public DateTime? LastScenarioPublished { get; set; }

		/// <summary>
		/// 最後にキャラクターを削除した時間
		/// </summary>
		[DataMember]
		public DateTime? LastCharacterDeleted { get; set; }

		/// <summary>
		/// ニュースレター送信可能フラグ
		/// </summary>
		[DataMember]
		public bool CanSendNewsLetter { get; set; }

		/// <summary>
		/// アンケート送信可能フラグ
		/// </summary>
		[DataMember]
		public bool CanSendReview { get; set; }

		/// <summary>
		/// お金
		/// </summary>
		[DataMember]
		public int Money { get; set; }

		/// <summary>
		/// 名誉ポイント
		/// </summary>
		[DataMember]
		public int Honor { get; set; }

		/// <summary>
		/// 評価用チケット
		/// </summary>
		[DataMember]
		public int Ticket { get; set; }

		/// <summary>
		/// チケットが最後に配布された日時
		/// </summary>
		public DateTime? LastTicketDistributed { get; set; }

		/// <summary>
		/// ペナルティ種別
		/// </summary>
		[DataMember]
		public int Penalty { get; set; }

		/// <summary>
		/// ペナルティ種別
		/// </summary>
		[IgnoreDataMember]
		[XmlIgnore]
		public PenaltyType PenaltyType
		{
			// Penalty is the stored form; this enum view is excluded from serialization and reads
			// and writes through it.
			get { return Penalty.ToEnum<PenaltyType>(); }
			set { Penalty = (int)value; }
		}

		/// <summary>
		/// ペナルティ付与日時
		/// </summary>
		[DataMember]
		public DateTime? PenaltyAt { get; set; }

		/// <summary>
		/// フェデレーション識別子
		/// </summary>
		[DataMember]
		public string FederationId { get; set; }

		/// <summary>
		/// ダウングレード時に利用可能にするキャラクター識別子一覧
		/// </summary>
		[DataMember]
		public string AvailableCharacterIds { get; set; }

		/// <summary>
		/// ダウングレード時に利用可能にするキャラクター識別子一覧の更新日時
		/// </summary>
		[DataMember]
		public DateTime? AvailableCharacterIdsUpdate { get; set; }

		/// <summary>
		/// フェデレーション参照時の最高権限
		/// </summary>
		[DataMember]
		public int HighestType { get; set; }

		/// <summary>
		/// ブロック
		/// </summary>
		[DataMember]
		public virtual ObservableCollection<Block> Block { get; set; }

		/// <summary>
		/// 顔アイコン
		/// </summary>
		[DataMember]
		public virtual ObservableCollection<CharacterItem> CharacterItem { get; set; }

		/// <summary>
		/// お気に入り
		/// </summary>
		[DataMember]
		public virtual ObservableCollection<Favorite> Favorite { get; set; }

		/// <summary>
		/// PC
		/// </summary>
		[DataMember]
		public virtual ObservableCollection<PlayerCharacter> PlayerCharacter { get; set; }

		/// <summary>
		/// アンケート
		/// </summary>
		[DataMember]
		public virtual ObservableCollection<Review> Review { get; set; }

		/// <summary>
		/// メール
		/// </summary>
		[DataMember]
		public virtual ObservableCollection<Mail> Mail { get; set; }

		/// <summary>
		/// スタンプ
		/// </summary>
		[DataMember]
		public virtual ObservableCollection<UserStamp> UserStamp { get; set; }

		/// <summary>
		/// キャラクター
		/// </summary>
		[XmlIgnore]
		[DataMember]
		public ObservableCollection<Character> Characters { get; set; }

		/// <summary>
		/// ユーザー種別
		/// </summary>
		[DataMember]
		[XmlIgnore]
		public UserType UserType
		{
			// Backed by Type, so setting either one changes the other.
			get { return Type.ToEnum<UserType>(); }
			set { Type = (int)value; }
		}

		/// <summary>
		/// フェデレーション参照時の最高権限
		/// </summary>
		[DataMember]
		[XmlIgnore]
		public UserType HighestUserType
		{
			get { return HighestType.ToEnum<UserType>(); }
			set { HighestType = (int)value; }
		}

		/// <summary>
		/// 指定したブロック情報をユーザーから削除する
		/// </summary>
		/// <param name="blockData"></param>
		public void RemoveBlock(Block blockData)
		{
			BlockMessage message=new BlockMessage();
			if(blockData.IsCharacter)
			{
				message.BlockType=BlockType.Character;
			}
			else
			{
				message.BlockType=BlockType.Word;
			}
			message.BlockMessageType=BlockMessageType.Delete;
			message.Target=blockData.Id;
			// The server is told before the local list changes, and no reply is awaited before
			// removal.
			UserDataManager.QuestNotesClient.SendMessage(message);
			Block.Remove(blockData);
			UserDataManager.MainView.LogView.AddMessage("ブロックを削除しました。");
		}

		/// <summary>
		/// ターゲットをブロックを追加する。
		/// </summary>
		/// <param name="type">BlockType</param>
		/// <param name="target">キャラクターIDもしくは単語</param>
		public void AddBlock(BlockType type,string target)
		{
			// At 50 or more entries the request is refused locally and never sent. The count comes
			// from UserDataManager.User, not from this instance.
			if(UserDataManager.User.Block.Count>=50)
			{
				UserDataManager.MainView.LogView.AddMessage("ブロック登録数が限界です。");
				return;
			}
			BlockMessage message=new BlockMessage();
			message.BlockType=type;
			message.BlockMessageType=BlockMessageType.Add;
			message.Target=target;
			UserDataManager.QuestNotesClient.SendReplyMessage<Block>(message,block =>
			{
				Block.Add(block);
				UserDataManager.MainView.LogView.AddMessage($"{block}をブロックに追加しました。");	
			});
		}

		/// <summary>
		/// ダウングレードしているときに利用可能にするキャラクター識別子のリストを更新する
		/// </summary>
		/// <param name="client">サーバーと通信するクライアント</param>
		/// <param name="value">ダウングレードしているのに利用可能にする識別子</param>
		public void ChangeAvailableCharacterIdMessage(IServiceClient client,string value)
		{
			UserDataManager.User.AvailableCharacterIds=value;
			UserMessage message=new UserMessage();
			message.Type=UserMessageType.AvailableCharacterIds;
			message.Value=value;
			client.SendMessage(message);
			UserDataManager.User.AvailableCharacterIds=value;
		}

		/// <summary>
		/// メールマガジンの受信の可否について変更する
		/// </summary>
		/// <param name="value">受信の可否</param>
		public void ChangeCanSendNewsLetter(bool value)
		{
			UserDataManager.User.CanSendNewsLetter=value;
			UserMessage message=new UserMessage();
			message.Type=UserMessageType.NewsLetter;
			message.Value=value.ToString();
			UserDataManager.QuestNotesClient.SendMessage(message);
			UserDataManager.MainView.LogView.AddMessage("メールマガジンの受信設定を変更しました。");
		}

		/// <summary>
		/// メールアドレスの変更を試行する
		/// </summary>
		/// <param name="emailAddress">変更後のメールアドレス</param>
		/// <returns>変更成功した場合はtrue</returns>
		public Task<bool> AttemptToChangeEmailAddress(string emailAddress)
		{
			if(!Regex.IsMatch(emailAddress,@"^[a-zA-Z0-9._%+-]+@[a-zA-Z0-9.-]+\.[a-zA-Z]{2,4}$",RegexOptions.IgnoreCase))
			{
				#region メールアドレス形式エラー
				const string str="メールアドレスの形式が正しくありません。";
				DependencyUtility.Current.ShowModalNotifyTaskAsync(str,NotifyWindowButton.OK,NotifyWindowType.Error);
				// Returns false at once, without waiting for the error dialog to close.
				return TaskUtility.False;
				#endregion
			}
			// The local address is set before sending. The returned task completes only from the
			// server reply, and only with true. The log line below is written without waiting for
			// that reply.
			UserDataManager.User.EmailAddress=emailAddress;
			UserMessage message=new UserMessage();
			message.Type=UserMessageType.MailAddress;
			message.Value=emailAddress;
			TaskCompletionSource<bool> taskSource=new TaskCompletionSource<bool>();
			UserDataManager.QuestNotesClient.SendReplyMessage(message,()=>
			{
				taskSource.SetResult(true);
			});
			if(UserDataManager.MainView!=null)
			{
				UserDataManager.MainView.LogView.AddMessage("メールアドレスを変更しました。");
			}
			return taskSource.Task;
		}

		/// <summary>
		/// パスワード変更を試行する
		/// </summary>
		/// <param name="password">変更後のパスワード</param>
		/// <returns>成功した場合はtrueを返す</returns>
		public bool AttemptToChangePassword(string password)
		{
			// Passwords must be at least 4 characters. A null password throws when Length is read.
			if(password.Length<4)
			{
				#region パスワード文字数エラー
				const string str="パスワードは4文字以上で入力してください。";
				DependencyUtility.Current.ShowModalNotifyTaskAsync(str,NotifyWindowButton.OK,NotifyWindowType.Error);
				return false;
				#endregion
			}
			UserDataManager.Password=password;
			UserMessage message=new UserMessage();
			message.Type=UserMessageType.Password;
			message.Value=password;
			message.Password=UserDataManager.Password; 
			UserDataManager.QuestNotesClient.SendMessage(message);
			if(UserDataManager.MainView!=null)
			{
				UserDataManager.MainView.LogView.AddMessage("パスワードを変更しました。");
			}
			// Once a password is set the user is no longer simple, so Withdrawal will ask for it
			// from then on.
			UserDataManager.User.IsSimple=false;
			return true;
		}

		/// <summary>
		/// 退会する
		/// </summary>
		/// <returns>退会成功した場合はtrue</returns>
		public Task<bool> Withdrawal()
		{
			TaskCompletionSource<bool> taskSource=new TaskCompletionSource<bool>();

			// A simple user is never prompted, and the stored password is compared with itself.
			var passwordTask=UserDataManager.Password.AsTask();
			if(!UserDataManager.User.IsSimple)//簡単ログインでない場合はパスワードを入力してもらう
			{
				passwordTask=DependencyUtility.Current.ShowPasswordInputViewTaskAsync();
			}
			passwordTask.ContinueWithOnDispatcher(p=>
			{
				if(passwordTask.Result!=UserDataManager.Password)
				{
					#region パスワードエラー
					const string str="パスワードが正しくありません。";
					DependencyUtility.Current.ShowModalNotifyTaskAsync(str,NotifyWindowButton.OK,NotifyWindowType.Error);
					taskSource.SetResult(false);
					#endregion
					return;
				}
				const string str2="ユーザーを完全に削除してしまってよろしいですか？";
				DependencyUtility.Current.ShowModalNotifyTaskAsync(str2,NotifyWindowButton.OKCancel,NotifyWindowType.Caution).ContinueWithOnDispatcher(taskConfirmResult=>
				{
					// Any result other than true, including cancel, completes the task with false.
					if(taskConfirmResult.Result==true)
					{
						UserMessage message=new UserMessage();
						message.Type=UserMessageType.Delete;
						message.Password=UserDataManager.Password;
						// Deletion is sent without waiting for a reply. The task becomes true only
						// after the thank-you dialog closes.
						UserDataManager.QuestNotesClient.SendMessage(message);
						#region ありがとうメッセージ
						const string str3="QuestNotesをプレイしていただきありがとうございました。"
							+"また遊びたくなりましたらいつでもお待ちしています。";
						DependencyUtility.Current.ShowModalNotifyTaskAsync(str3,NotifyWindowButton.OK,NotifyWindowType.Info)
							.ContinueWithHandled(taskThanks=>
						{
							taskSource.SetResult(true);
						});
						#endregion
					}
					else
					{
						taskSource.SetResult(false);
					}
				});
			});
			return taskSource.Task;
		}

		/// <summary>
		/// 権限の変更状態を調べる
		/// </summary>
		/// <returns>変更状態。上に行ったらtrue。同じならnull。下ならfalse</returns>
		public bool? TypeChangedState()
		{
			// Administrators always report no change. Otherwise the raw ints are compared, so this
			// relies on higher UserType values meaning higher rank. For example, Type 3 with
			// HighestType 1 gives true.
			if(Type==HighestType || UserType==UserType.Administrator)
			{
				return null;
			}
			else if(Type>HighestType)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// 利用可能なキャラクター識別子を取得し、0の場合は有料ユーザーとして実在できるIDのリストを取得する
		/// </summary>
		/// <returns></returns>
		public IEnumerable<string> GetActualAvailableCharacterIds()
		{
			var ids=GetAvailableCharacterIds();
			if(ids.Any())//1つでもあればこれで返す
			{
				return ids;
			}
			else//何も無いときは有料ユーザーときに使えるIDを算出
			{
				List<string> idList=new List<string>();
				// Builds one id per character slot of the current tier. For example, Id "u1" with
				// 3 slots gives "u1@0", "u1@1", "u1@2".
				for(int i=0;i<UserType.GetCharacterCount();i++)
				{
					idList.Add(Id+"@"+i);
				}
				return idList;
			}
		}

		/// <summary>
		/// 利用可能なキャラクター識別子を取得する
		/// </summary>
		/// <returns></returns>
		public IEnumerable<string> GetAvailableCharacterIds()
		{
			if(string.IsNullOrEmpty(AvailableCharacterIds))
			{
				return new string[0];
			}
			// Entries are not trimmed, so "a, b" yields "a" and " b", and "a,,b" yields an empty
			// entry.
			return AvailableCharacterIds.Split(',');
		}

		/// <summary>
		/// ゲーム開始時に利用可能なキャラクター変更が必要かの確認
		/// </summary>
		/// <returns></returns>
		public bool IsRequiredSelectAvailableCharacter()
		{
			if(AvailableCharacterIdsUpdate.HasValue)
			{
				// Never updated (null) skips this check. Once more than 7 days have passed since
				// the last update, no further selection is asked for.
				if(AvailableCharacterIdsUpdate.Value.AddDays(7)<DateTime.Now)
				{
					//前回の更新が1週間より昔であればそれ以上変更を行わない
					return false;
				}
			}
			int highestCount=HighestUserType.GetCharacterCount();
			// Selection is needed only when the current tier allows fewer characters than the
			// highest tier reached.
			if(UserType.GetCharacterCount()<highestCount)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// 初期パスワードの判別
		/// </summary>
		public string ResetKey { get; set; }

		/// <summary>
		/// アカウント紐付を行う
		/// </summary>
		/// <param name="id">紐付先のユーザー識別子</param>
		/// <param name="type">紐付先のユーザー種別</param>
		public void BindFederation(string id,UserType type)
		{
			// Binding requires a registered email address; otherwise InvalidOperationException is
			// thrown and nothing changes.
			if(string.IsNullOrEmpty(EmailAddress))
			{
				throw new InvalidOperationException("email address required.");
			}
			FederationId=id;
			// Clearing the downgrade selection and its timestamp lets
			// IsRequiredSelectAvailableCharacter ask again under the new tier.
			AvailableCharacterIdsUpdate=null;
			AvailableCharacterIds=null;
			UserType=type;
			// Taken after UserType is set, so a higher bound tier raises the recorded highest. It
			// never lowers it.
			HighestType=Math.Max(HighestType,Type);
		}

		/// <summary>
		/// アカウント紐付を解除する
		/// </summary>
		public void UnbindFederation()
		{
			FederationId=null;
			AvailableCharacterIdsUpdate=null;
			// Must run before dropping to Free so the tier being left is recorded; reversed, Free
			// would be compared. AvailableCharacterIds is kept here, unlike in BindFederation.
			HighestType=Math.Max(HighestType,Type);
			UserType=UserType.Free;
		}

		/// <summary>
		/// 表情アイコンをつけられる数の計算
		/// </summary>
		/// <returns></returns>
		public int GetFaceIconCountLimit()
		{
			// Fixed at 6 for every tier.
			return 6;
		}

		/// <summary>
		/// スタンプの所持数
		/// </summary>
		/// <returns></returns>
		public int GetStampCountLimit()
		{
			var extend=StampExtendedCount;
			// Free and Patron1 share the base of 15. Any other type gets 0 and ignores
			// StampExtendedCount.
			if(UserType==UserType.Free || UserType==UserType.Patron1)
			{
				return 15+extend;
			}
			else if(UserType==UserType.Patron2)
			{
				return 20+extend;
			}
			else if(UserType==UserType.Patron3)
			{
				return 30+extend;
			}
			else if(UserType==UserType.Patron4)
			{
				return 50+extend;
			}
			return 0;
		}

		/// <summary>
		/// フェデレーション紐付の解除を試行する
		/// </summary>
		/// <returns></returns>
		public Task<bool> AttemptToUnbindFederation()
		{
			const string confirm="Entyとのアカウント情報の紐付を解除しますか？";
			return (DependencyUtility.Current.ShowModalNotifyTaskAsync(confirm,NotifyWindowButton.OKCancel,NotifyWindowType.Info)
				.ContinueWithIfOnDispatcher(p=>
			{
				UserMessage message=new UserMessage();
				message.Type=UserMessageType.UnbindFederation;
				// The logout to the title runs only inside the server reply callback.
				UserDataManager.QuestNotesClient.SendReplyMessage(message,()=>
				{
					const string end="紐付を解除しました。タイトルに戻ります。";
					DependencyUtility.Current.ShowModalNotifyTaskAsync(end,NotifyWindowButton.OK,NotifyWindowType.Info);
					UserDataManager.QuestNotesClient.LogoutAsync(UserDataManager.UserToken, null);
				},true);
			}));
		}

		/// <summary>
		/// メールアドレスの入力がされていなければ入力を促す
		/// </summary>
		/// <returns></returns>
		public Task<bool> RequireMailAddress()
		{
			// Already registered completes true immediately, with no dialog.
			if(!string.IsNullOrEmpty(EmailAddress))
			{
				return QuestNotesCommon.Utility.TaskUtility.True;
			}
			TaskCompletionSource<bool> taskSource=new TaskCompletionSource<bool>();
			DependencyUtility.Current.ShowModalNotifyTaskAsync("マスターとしてログインするにはメールアドレスを登録する必要があります。",
				NotifyWindowButton.OK,NotifyWindowType.Info).ContinueWithOnDispatcher(p=>
			{
				DependencyUtility.Current.ShowInputViewTaskAsync(MailInputText).ContinueWithOnDispatcher(inputTask=>
				{
					var mail=inputTask.Result;
					// Empty or cancelled input completes false. Otherwise the result of
					// AttemptToChangeEmailAddress is forwarded, including false for a bad format.
					if(string.IsNullOrEmpty(mail))
					{
						taskSource.SetResult(false);
						return;
					}
					AttemptToChangeEmailAddress(mail).PassThrough(taskSource);
				});
			});
			return taskSource.Task;
		}
	}
}
