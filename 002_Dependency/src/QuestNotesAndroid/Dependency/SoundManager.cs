/*
 * Supplies the shared sound base with Android media items, each given the AssetManager passed to
 * the constructor.
 */
using Android.Content.Res;
using QuestNotesCommon.Media;

namespace QuestNotesAndroid.Dependency
{
    public class SoundManager : SoundManagerBase
    {
        private AssetManager _asset;

        public SoundManager(AssetManager asset)
        {
            _asset = asset;
        }

        protected override MediaItemBase Create(bool isRelative)
        {
            return new MediaItem() {AssetManager = _asset};
        }
    }
}
