// Imported by RemoteAlbumListViewModel (and RecognitionViewModel); no type of it is used.
namespace Ixvalin.ComponentModel.Exceptions
{
}
