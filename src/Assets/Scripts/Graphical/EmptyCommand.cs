/*
 * Command for elements without an action: it reports None and keeps the base Attach, which does
 * nothing.
 */
namespace Ixvalin.Graphical
{
    public sealed class EmptyCommand : ElementCommand
    {
        public EmptyCommand()
            : base(null)
        {
        }

        public override CommandType Type
        {
            get { return CommandType.None; }
        }
    }
}
