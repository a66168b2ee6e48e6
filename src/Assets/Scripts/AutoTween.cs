// when a tween component starts by itself; None (the serialized default) waits for Tween()/Run()
public enum AutoTween
{
    /// <summary>
    /// Stays first: a serialized field never set holds 0, meaning None.
    /// </summary>
    None,
    Awake,
    OnEnable,
    Start
}
