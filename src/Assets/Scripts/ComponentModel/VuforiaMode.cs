namespace Ixvalin.ComponentModel
{
    // None is never set: VuforiaViewModel's setter ignores a value equal to the default one.
    public enum VuforiaMode
    {
        /// <summary>
        /// This is the zero value and the default of the enum.
        /// </summary>
        None,
        Local,
        Remote,
        Cloud
    }
}
