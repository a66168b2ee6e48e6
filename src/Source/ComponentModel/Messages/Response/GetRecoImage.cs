namespace Ixvalin.ComponentModel.Messages.Response
{
    // Reply states of a recognised target image request, as the Toast names them.
    public sealed class GetRecoImage
    {
        public enum States
        {
            NotFound,
            Pending,
            Locked,
            Overdraft
        }
    }
}
