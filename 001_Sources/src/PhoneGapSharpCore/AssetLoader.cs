/*
 * Joins the embedded JavaScript and CSS manifest resources into the ScriptAsset and StyleAsset
 * strings. Load reads scripts from this loader's own assembly first and then from the given
 * assemblies in order. Styles are read only from the given assemblies. Each call rebuilds both
 * strings from scratch.
 */
using Newtonsoft.Json;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Json;
using PhoneGapSharpCore.Utility;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace PhoneGapSharpCore
{
    public class AssetLoader
    {
        public string ScriptAsset { get; set; }
        public string StyleAsset { get; set; }

        public void Load(IEnumerable<Assembly> assemblies)
        {
            var aes = assemblies.ToList();
            aes.Insert(0, this.GetType().Assembly);
            LoadAssetScript(aes);
            LoadAssetStyle(assemblies);
        }
        
        private void LoadAssetScript(IEnumerable<Assembly> assemblies)
        {
            var builder  = new StringBuilder();
            foreach (var ass in assemblies)
            {
                var resources = ass.GetManifestResourceNames().ToList();
                // OrderBy on a bool puts false first and keeps the original order otherwise. So in
                // each assembly, scripts with no same-named .cshtml resource come before those
                // that have one. With a.js and b.js plus b.cshtml, a.js is appended first.
                foreach(var res in resources.Where(p => p.EndsWith(".js")).OrderBy(p => resources.Contains(p.Replace(".js", ".cshtml"))))
                {
                    using (var reader = new StreamReader(ass.GetManifestResourceStream(res)))
                    {
                        var js = reader.ReadToEnd();
                        builder.Append(js);
                        // The newline keeps one script's last line from joining the next script's
                        // first line.
                        builder.AppendLine();
                    }
                }
            }
            ScriptAsset = builder.ToString();
        }

        private void LoadAssetStyle(IEnumerable<Assembly> assemblies)
        {
            var builder = new StringBuilder();
            foreach (var ass in assemblies)
            {
                var resources = ass.GetManifestResourceNames().Where(p => p.EndsWith(".css"));
                foreach (var res in resources)
                {
                    using (var reader = new StreamReader(ass.GetManifestResourceStream(res)))
                    {
                        var html = reader.ReadToEnd();
                        builder.Append(html);
                    }
                }
            }
            StyleAsset = builder.ToString();
        }
    }
}
