namespace Ixvalin.ComponentModel.Messages.Response
{
    // The albums of a recognised image (Request.GetMatches; RequestMatchesComplete).
    public sealed class GetMatches : Reply<GetMatches.States>
    {
        /// <summary>
        /// Success is 0, the default value, so an unset state reads as Success.
        /// </summary>
        public enum States
        {
            Success,
            UnknownImage
        }

        public RecoAlbum[] Albums { get; set; }
    }
}
