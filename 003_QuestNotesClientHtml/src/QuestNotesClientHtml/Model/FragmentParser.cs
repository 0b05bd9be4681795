/*
 * Renders a fragment collection into an HTML string for a view and handles the two script
 * callbacks that the generated anchors call. Parse picks a builder for each fragment type: dice
 * become die-face images plus an offset, images and stamps become img tags, and detail and link
 * fragments become anchors whose onclick calls back into the view named by viewId. Any other
 * fragment contributes its text through ReplaceNewLineEncoded. OnDetailClicked and OnLinkClicked
 * are static and receive the argument strings those anchors pass.
 */
using System.Linq;
using System.Text;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Utility;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.View.Log;
using QuestNotesCommon.View;

namespace QuestNotesClientHtml.Model
{
	public class FragmentParser
	{
		#region Variable
		#endregion

		#region Method

		private string CreateDicedHtml(DiceFragment fragment)
		{
			var builder = new StringBuilder();
			foreach (var hitDice in fragment.DicesData.HitDices)
			{
				var img = string.Format("<img class=\"icon\" src=\"Image/Dice/d6-{0}.png\" />", hitDice);
				builder.Append(img);
			}
			// 表示されたダイスの値と実際の値が異なる場合、差分を加算または減算として表示する必要がある。
			var diff = fragment.DicesData.HitValue - fragment.DicesData.HitDices.Sum();
			// Example: dice 3 and 5 with HitValue 10 give diff 2 and append +2, while HitValue 6
			// gives -2, whose minus sign comes from the formatting itself.
			if (diff != 0)
			{
				if (diff > 0)
				{
					builder.Append(string.Format("<span class=\"dicesUnit\">+{0}</span>", diff));
				}
				else if(diff < 0)
				{
					builder.Append(string.Format("<span class=\"dicesUnit\">{0}</span>", diff));
				}
			}
			return builder.ToString();
		}

		private string CreateShowIconHtml(ImageFragment fragment)
		{
			if (string.IsNullOrEmpty(fragment.Url))
			{
				return "";
			}
			var imageTag = HtmlUtility.Encode(fragment.Url);
			return string.Format("<img class=\"icon\" src=\"{0}\" />", imageTag);
		}

		private string CreateShowStampHtml(StampFragment fragment)
		{
			var imageTag = HtmlUtility.Encode(fragment.Url);
			return string.Format("<img class=\"stamp\" src=\"{0}\" />", imageTag);
		}

		private static string EscapeScriptString(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return "";
			}
			var builder = new StringBuilder(value.Length);
			foreach (var c in value)
			{
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9')
				    || c == '.' || c == '-' || c == '_' || c == '/' || c == ':')
				{
					builder.Append(c);
				}
				else
				{
					builder.AppendFormat("\\u{0:x4}", (int)c);
				}
			}
			return builder.ToString();
		}

		private string CreateShowDetailHtml(DetailFragment fragment, string viewId)
		{
			var link = HtmlUtility.ReplaceNewLineEncoded(fragment.Text);
			// The argument is the type, then a colon, then the id, which is the form
			// OnDetailClicked splits on its first colon.
			link = string.Format("<a onclick=\"{0}.call('OnDetailClicked', '{2}:{1}')\">{3}</a>",
				viewId,
				EscapeScriptString(fragment.Id), EscapeScriptString(fragment.Type), link);
			return link;
		}

		private string CreateLinkHtml(LinkFragment fragment, string viewId)
		{
			var url = EscapeScriptString(fragment.Url);
			var text = HtmlUtility.ReplaceNewLineEncoded(fragment.Text);
			return string.Format("<a onclick=\"{0}.call('OnLinkClicked', '{1}')\">{2}</a>",
				viewId, url, text);
		}

		/// <summary>
		/// The type checks run in order, and a fragment that matches none of the listed types falls
		/// through to its plain text.
		/// </summary>
		public string Parse(FragmentCollection fragments, string viewId)
		{
			var builder = new StringBuilder();
			foreach (var fragment in fragments)
			{
				if (fragment is DiceFragment)
				{
					var dices = this.CreateDicedHtml(fragment as DiceFragment);
					builder.Append(dices);
				}
				else if (fragment is ImageFragment)
				{
					var image = this.CreateShowIconHtml(fragment as ImageFragment);
					builder.Append(image);
				}
				else if (fragment is DetailFragment)
				{
					var detailFragment = this.CreateShowDetailHtml(fragment as DetailFragment, viewId);
					builder.Append(detailFragment);
				}
				else if (fragment is LinkFragment)
				{
					var linkFragment = this.CreateLinkHtml(fragment as LinkFragment, viewId);
					builder.Append(linkFragment);
				}
				else if (fragment is StampFragment)
				{
					var stamp = this.CreateShowStampHtml(fragment as StampFragment);
					builder.Append(stamp);
				}
				else
				{
					var val = HtmlUtility.ReplaceNewLineEncoded(fragment.Text);
					builder.Append(val);
				}
			};
			return builder.ToString();
		}

		public static void OnDetailClicked(string value)
		{
			// Splits at the first colon, so 'skill:12:a' gives type 'skill' and id '12:a'; a value
			// with no colon makes IndexOf return -1, and Remove then throws.
			var delmIndex = value.IndexOf(":");
			var type = value.Remove(delmIndex);
			var id = value.Remove(0, delmIndex + 1);

			var detail = new DetailFragment { Id = id, Type = type };
			// Loads the detail data asynchronously and opens the detail view on the dispatcher
			// only when data was found.
			detail.Load()
				.ContinueWithOnDispatcher(p =>
				                          {
					                          if (detail.DetailData == null)
					                          {
						                          return;
					                          }
					                          DependencyUtility.Current.ShowDetailViewTaskAsync(detail.DetailData, null);
				                          });
		}

		public static void OnLinkClicked(string url)
		{
			var message = "ウェブサイトを開きますか？";
			// Asks a yes/no question first and passes the url to OpenWebPage in the continuation.
			DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.YesNo, NotifyWindowType.Question, null)
			            .ContinueWithIfOnDispatcher(p => DependencyUtility.Current.OpenWebPage(url));
		}

		#endregion
	}
}
