// Stand-in for Android's Android.App.Application and Android.Content.Context (the device is not rebuilt here):
// the application's context, which hands out the app's bundled files (Assets).
using Android.Content;
using Android.Content.Res;

namespace Android.App
{
    public class Application
    {
        public static Context Context { get; } = new Context();
    }
}

namespace Android.Content
{
    public class Context
    {
        public AssetManager Assets { get; } = new AssetManager();
    }
}
