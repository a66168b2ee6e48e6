namespace Ixvalin.ComponentModel.Messages.Request
{
    // The recognised image of a cloud target (its unique target id).
    public sealed class GetRecoImage : Message<Response.GetRecoImage>
    {
        /// <summary>
        /// A null target id is sent as an empty value.
        /// </summary>
        public GetRecoImage(string targetId)
            : base("cloud/image", "target", targetId)
        {
        }
    }
}
