// Stand-in for Android's Android.Content.Res.AssetManager (the device is not rebuilt here):
// the app's bundled files, opened by name. It only hands the name on; no file is read.
namespace Android.Content.Res
{
    public class AssetManager
    {
        public AssetFileDescriptor OpenFd(string fileName)
        {
            return new AssetFileDescriptor { FileName = fileName };
        }
    }

    public class AssetFileDescriptor
    {
        public string FileName { get; set; }
    }
}
