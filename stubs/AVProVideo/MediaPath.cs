// Stand-in for AVPro Video's MediaPath (RenderHeads.Media.AVProVideo): a media file or URL and how to read it.
namespace RenderHeads.Media.AVProVideo
{
    public enum MediaPathType { AbsolutePathOrURL, RelativeToProjectFolder, RelativeToStreamingAssetsFolder, RelativeToDataFolder, RelativeToPersistentDataFolder }

    public class MediaPath
    {
        public string Path { get; }
        public MediaPathType PathType { get; }

        public MediaPath(string path, MediaPathType pathType)
        {
            Path = path;
            PathType = pathType;
        }

        public override string ToString() => Path;
    }
}
