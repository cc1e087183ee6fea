using System;

namespace EasyButtons
{
/// <summary>
/// Defines the space before and after the method header message.
/// </summary>
[Flags]
public enum ButtonSpacing
{
    /// <summary>
    /// No extra space before or after the method button. This is the default.
    /// </summary>
    None = 0,

    /// <summary>
    /// A space will appear above the method button.
    /// </summary>
    Before = 1,

    /// <summary>
    /// A space will appear below the method button.
    /// </summary>
    After = 2
}
}
