/*
 * Tracking states in declared order; None is the enum's default value.
 */
namespace Ixvalin.ComponentModel
{
    public enum VuforiaState
    {
        None,
        Initialized,
        Started,
        Idle,
        Tracking,
        Tracked,
        Lost,
        Error
    }
}
