/*
 * Reads an embedded resource as text, looking it up as this type's namespace plus a dot plus the
 * given name.
 */
using System.IO;

namespace QuestNotesClientHtml.Resoruce
{
	public class ResourceLoader
	{
		public string Load(string resoruce)
		{
			var namespace_ = this.GetType().Namespace;
			using (var sr = new StreamReader(this.GetType().Assembly.GetManifestResourceStream(namespace_+"."+resoruce)))
			{
				return sr.ReadToEnd();
			}
		}

	}
}
