// Stand-in for FFImageLoading (Xamarin.FFImageLoading.Forms): CachedImage is a plain Image and there
// is no image cache here, so invalidating it has nothing to do.
using System.Threading.Tasks;
using FFImageLoading.Cache;

namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        All,
        Memory,
        Disk
    }
}

namespace FFImageLoading
{
    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        public Task InvalidateCacheAsync(CacheType cacheType) => Task.CompletedTask;
    }
}

namespace FFImageLoading.Forms
{
    public class CachedImage : Xamarin.Forms.Image
    {
        public static Task InvalidateCache(string key, CacheType cacheType, bool removeSimilar = false) => Task.CompletedTask;
    }
}

namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}
