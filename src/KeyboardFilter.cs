using System.Diagnostics;

namespace DALVERA.Common.Utilities;

/// <summary> Provides method to enable/disable user keyboard on the NGenuity and NGenuityRemote</summary>
public static class KeyboardFilter
{
    /// <summary>Use this method to enable the keyboard filter. Note that all ASCII keys and modifier keys (such as CTRL, ALT, WIN) will be blocked while the keyboard filter driver remains started.</summary>
    public static void Enable()
    {
        using Process keyboardFilterProcess = new Process();
        keyboardFilterProcess.StartInfo.FileName = "cmd";
        // Start returns without waiting for sc, so the service may not have started yet, and any
        // failure (such as missing rights) goes unreported.
        keyboardFilterProcess.StartInfo.Arguments = "/c sc start MsKeyboardFilter";
        keyboardFilterProcess.StartInfo.CreateNoWindow = true;
        keyboardFilterProcess.Start();
    }
    /// <summary>Use this method to disable the keyboard filter. This allows the user to work normally when testing/debugging is done and the system gets back into production mode</summary>
    public static void Disable()
    {
        using Process keyboardFilterProcess = new Process();
        keyboardFilterProcess.StartInfo.FileName = "cmd";
        keyboardFilterProcess.StartInfo.Arguments = "/c sc stop MsKeyboardFilter";
        keyboardFilterProcess.StartInfo.CreateNoWindow = true;
        // Start returns immediately; the exit code is never checked.
        keyboardFilterProcess.Start();
    }
}
