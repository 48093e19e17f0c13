// Stand-in for the Android host's Android.OS.Process.
using System;

namespace Android.OS
{
    public static class Process
    {
        public static int MyPid() => Environment.ProcessId;

        public static void KillProcess(int pid)
        {
            // Android's KillProcess prints nothing; this stub logs the kill first.
            Console.WriteLine("[android] kill process " + pid);
            System.Diagnostics.Process.GetProcessById(pid).Kill();
        }
    }
}
