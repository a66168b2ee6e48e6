namespace Ixvalin.ComponentModel.Messages.Response
{
    // The recognised image of a cloud target id (Request.GetRecoImage); the first four states are the Toast's.
    public sealed class GetRecoImage : Reply<GetRecoImage.States>
    {
        /// <summary>
        /// NotFound is 0, the default value, so an unset state reads as NotFound, not Success.
        /// </summary>
        public enum States
        {
            NotFound,
            Pending,
            Locked,
            Overdraft,
            Success,
            NoResponse,
            InvalidResponse
        }

        public RecoImage Image { get; set; }
    }
}
