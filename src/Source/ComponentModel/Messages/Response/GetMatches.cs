namespace Ixvalin.ComponentModel.Messages.Response
{
    // The albums of a recognised image (RequestMatchesComplete).
    public sealed class GetMatches
    {
        public RecoAlbum[] Albums { get; set; }
    }
}
