/*
 * Static logging helpers: Log, LogWarning and LogError each come in four overloads. Each overload
 * fills in a default prefix color, text color, empty prefix or null context and passes everything
 * to the private Logger together with a private LogType. Colors names the palette used for those
 * defaults, and EnumToColorHex turns a Colors value into an RGBA hex string.
 */
using UnityEngine;

public static class ZalsaRex
{

    #region Text / Colorful Debugger.Log Statements
    /// <summary>
    /// Static and settable, so a change made by any caller applies to every later call.
    /// </summary>
    internal static int TextSize { get; set; } = 25;
    /// <summary>
    /// Declared const because the optional-parameter defaults below must be compile-time constants.
    /// </summary>
    internal const Colors LogPrefixColor = Colors.Teal;
    internal const Colors LogTextColor = Colors.LightBlue;

    // warning
    internal const Colors WarningPrefixColor = Colors.Orange;
    internal const Colors WarningTextColor = Colors.Yellow;

    //Error
    internal const Colors ErrorPrefixColor = Colors.Red;
    internal const Colors ErrorTextColor = Colors.Maroon;

    /// <summary>
    /// Message only: empty prefix and no context object.
    /// </summary>
    internal static void Log(object textToLog, Colors color = LogTextColor)
            => Logger(LogType.Log, textToLog, string.Empty, prefixColor: LogPrefixColor, textColor: color, context: null);
    /// <summary>
    /// A UnityEngine.Object as the second argument selects this overload, since it is more specific
    /// than the object prefix form; a string there goes to the prefix overload instead.
    /// </summary>
    internal static void Log(object textToLog, UnityEngine.Object context, Colors textColor = LogTextColor)
        => Logger(LogType.Log, textToLog, string.Empty, prefixColor: LogPrefixColor, textColor: textColor, context: context);
    /// <summary>
    /// Log(text, prefix, context) lands here because a UnityEngine.Object cannot convert to Colors,
    /// which the fuller overload expects third.
    /// </summary>
    internal static void Log(object textToLog, object prefix, UnityEngine.Object context)
        => Logger(LogType.Log, textToLog, prefix, prefixColor:LogPrefixColor, textColor: LogTextColor, context: context);
    /// <summary>
    /// Full form; every parameter after prefix is optional.
    /// </summary>
    internal static void Log(object textToLog, object prefix, Colors prefixColor = LogPrefixColor,
        Colors textColor = LogTextColor, UnityEngine.Object context = null)
    {
        Logger(LogType.Log, textToLog, prefix, prefixColor: prefixColor, textColor: textColor, context: context);
    }

    /// <summary>
    /// Same four shapes as Log, with the warning color defaults.
    /// </summary>
    internal static void LogWarning(object textToLog, Colors color = WarningTextColor)
    => Logger(LogType.Warning, textToLog, string.Empty, prefixColor: WarningPrefixColor, textColor: color, context: null);
    internal static void LogWarning(object textToLog, UnityEngine.Object context, Colors textColor = WarningTextColor)
        => Logger(LogType.Warning, textToLog, string.Empty, prefixColor: WarningPrefixColor, textColor: textColor, context: context);
    internal static void LogWarning(object textToLog, object prefix, UnityEngine.Object context)
        => Logger(LogType.Warning, textToLog, prefix, prefixColor: WarningPrefixColor, textColor: WarningTextColor, context: context);
    internal static void LogWarning(object textToLog, object prefix, Colors prefixColor = WarningPrefixColor,
        Colors textColor = WarningTextColor, UnityEngine.Object context = null)
    {
        Logger(LogType.Warning, textToLog, prefix, prefixColor: prefixColor, textColor: textColor, context: context);
    }

    /// <summary>
    /// Same four shapes again, with the error color defaults.
    /// </summary>
    internal static void LogError(object textToLog, Colors color = ErrorTextColor)
    => Logger(LogType.Error, textToLog, string.Empty, prefixColor: ErrorPrefixColor, textColor: color, context: null);
    internal static void LogError(object textToLog, UnityEngine.Object context, Colors textColor = ErrorTextColor)
        => Logger(LogType.Error, textToLog, string.Empty, prefixColor: ErrorPrefixColor, textColor: textColor, context: context);
    internal static void LogError(object textToLog, object prefix, UnityEngine.Object context)
        => Logger(LogType.Error, textToLog, prefix, prefixColor: ErrorPrefixColor, textColor: ErrorTextColor, context: context);
    internal static void LogError(object textToLog, object prefix, Colors prefixColor = ErrorPrefixColor,
        Colors textColor = ErrorTextColor, UnityEngine.Object context = null)
    {
        Logger(LogType.Error, textToLog, prefix, prefixColor: prefixColor, textColor: textColor, context: context);
    }

    /// <summary>
    /// Private to this class, and inside it this name hides UnityEngine.LogType.
    /// </summary>
    enum LogType
    {
        Log,
        Error,
        Warning
    }

    /// <summary>
    /// Every overload funnels here; prefix is an object, so non-string prefixes are accepted, and
    /// the no-prefix overloads pass string.Empty.
    /// </summary>
    private static void Logger(LogType logType, object textToLog, object prefix,
        Colors prefixColor, Colors textColor, UnityEngine.Object context)
    {
    }


    /// <summary>
    /// Internal, so only code in the same assembly can pick colors.
    /// </summary>
    internal enum Colors
    {
        Aqua_Cyan,
        Black,
        Blue, // light
        Brown,
        DarkBlue,
        Magenta,
        Green,
        Grey,
        LightBlue,
        Lime,
        Maroon, // darkRed
        Navy,
        Olive,
        Orange,// unity orange
        Purple,
        Red,
        Silver,
        Teal,
        White,
        Yellow
    }

    /// <summary>
    /// Private extension method, so only this class can call it as color.EnumToColorHex(); it
    /// returns #RRGGBBAA with alpha ff, fully opaque.
    /// </summary>
    private static string EnumToColorHex(this Colors color)
    {
        // Fallback for any value without a case, such as an out-of-range cast integer: opaque
        // white, the same as the White case.
        var hex = "#ffffffff";
        switch (color)
        {
            case Colors.Aqua_Cyan:
                hex = "#00ffffff";
                break;
            case Colors.Black:
                hex = "#000000ff";
                break;
            case Colors.Blue:
                hex = "#0000ffff";
                break;
            case Colors.Brown:
                hex = "#a52a2aff";
                break;
            case Colors.DarkBlue:
                hex = "#0000a0ff";
                break;
            case Colors.Magenta:
                hex = "#ff00ffff";
                break;
            case Colors.Green:
                hex = "#008000ff";
                break;
            case Colors.Grey:
                hex = "#808080ff";
                break;
            case Colors.LightBlue:
                hex = "#add8e6ff";
                break;
            case Colors.Lime:
                hex = "#00ff00ff";
                break;
            case Colors.Maroon:
                hex = "#800000ff";
                break;
            case Colors.Navy:
                hex = "#000080ff";
                break;
            case Colors.Olive:
                hex = "#808000ff";
                break;
            case Colors.Orange:
                hex = "#ffa500ff";
                break;
            case Colors.Purple:
                hex = "#800080ff";
                break;
            case Colors.Red:
                hex = "#ff0000ff";
                break;
            case Colors.Silver:
                hex = "#c0c0c0ff";
                break;
            case Colors.Teal:
                hex = "#008080ff";
                break;
            case Colors.White:
                hex = "#ffffffff";
                break;
            case Colors.Yellow:
                hex = "#ffff00ff";
                break;
        }

        return hex;
    }
    #endregion

}
