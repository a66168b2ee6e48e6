/*
 * Names the stages of an album's download, None being the default value.
 */
namespace Ixvalin.ComponentModel
{
    public enum AlbumState
    {
        None,
        Downloadable,
        Updatable,
        Downloading,
        UpToDate
    }
}
