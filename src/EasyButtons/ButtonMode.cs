namespace EasyButtons
{
/// <summary>
/// Defines when you can call this function.
/// </summary>
public enum ButtonMode
{
    /// <summary>
    /// This button is always enabled.
    /// </summary>
    AlwaysEnabled,

    /// <summary>
    /// Only enables this button in play mode. Normal usage.
    /// </summary>
    EnabledInPlayMode,

    /// <summary>
    /// Only enables this button when NOT in play mode.
    /// </summary>
    DisabledInPlayMode
}
}
