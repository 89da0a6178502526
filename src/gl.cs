/*
 * Static shortcuts that forward logging to Program.AppLogger, so any code can log without holding
 * the logger.
 */
using System;

static class gl
{
    public static void Log(string LogText)
    {
        Keyfile_editor.Program.AppLogger.Log(LogText);
    }
    public static void LogLine(string LogText)
    {
        Keyfile_editor.Program.AppLogger.LogLine(LogText);
    }

    public static String LogText
    {
        get { return Keyfile_editor.Program.AppLogger.LogText; }
    }
}
