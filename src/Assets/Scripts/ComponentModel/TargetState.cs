namespace Ixvalin.ComponentModel
{
    // None is never set: TargetViewModel's setter ignores a value equal to the default one.
    public enum TargetState
    {
        /// <summary>
        /// None is 0, so an uninitialised TargetState field reads None.
        /// </summary>
        None,
        Loading,
        Loaded,
        Destroyed,
        Error
    }
}
