// Stand-in for Mono.Android: there is no Android runtime here; the app's process is this .NET process.
using System;

namespace Android.OS
{
    public class Process
    {
        public static int MyPid()
        {
            return Environment.ProcessId;
        }

        // Como no telefone: encerrar o próprio processo fecha o app. Só há um processo do app aqui.
        public static void KillProcess(int pid)
        {
            // Other pids are ignored here, unlike Android, which sends them SIGKILL.
            if (pid == Environment.ProcessId)
                Environment.Exit(0);
        }
    }
}
