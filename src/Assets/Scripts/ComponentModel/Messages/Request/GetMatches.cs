namespace Ixvalin.ComponentModel.Messages.Request
{
    // The albums of a recognised image, each with its scene.
    public sealed class GetMatches : Message<Response.GetMatches>
    {
        /// <summary>
        /// The image id is sent as a decimal string in the body.
        /// </summary>
        public GetMatches(int imageId)
            : base("cloud/matches", "imageid", imageId.ToString())
        {
        }
    }
}
