// Stand-in for MediaFile of the NuGet package Xam.Plugin.Media (Plugin.Media.Abstractions), which
// is not served here: a picked or taken photo, read through GetStream.
namespace Plugin.Media.Abstractions
{
    public class MediaFile : IDisposable
    {
        readonly Func<Stream> streamGetter;

        public MediaFile(string path, Func<Stream> streamGetter)
        {
            Path = path;
            this.streamGetter = streamGetter;
        }

        public string Path { get; }

        /// <summary>A new stream over the photo at each call.</summary>
        public Stream GetStream() => streamGetter();

        public void Dispose() { }
    }
}
