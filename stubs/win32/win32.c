/* Stand-in for the Win32 calls ConnectEMS makes (kernel32 CreateProcess, GetExitCodeProcess,
   CloseHandle; user32 FindWindow), which Mono lacks. ConnectEMS's App.config maps both DLLs here. */
#include <stdint.h>
#include <sys/types.h>
#include <sys/wait.h>
#include <unistd.h>

typedef struct {
    void *hProcess;
    void *hThread;
    uint32_t dwProcessId;
    uint32_t dwThreadId;
} PROCESS_INFORMATION;

/* Runs the command line through /bin/sh; the process handle is the child's pid. */
int CreateProcess(const char *application, const char *commandLine, void *processAttributes,
                  void *threadAttributes, int inheritHandles, uint32_t creationFlags, void *environment,
                  const char *currentDirectory, void *startupInfo, PROCESS_INFORMATION *processInformation)
{
    pid_t pid = fork();
    if (pid < 0)
        return 0;
    if (pid == 0) {
        if (currentDirectory != NULL && chdir(currentDirectory) != 0)
            _exit(127);
        execl("/bin/sh", "sh", "-c", commandLine, (char *)NULL);
        _exit(127);
    }
    processInformation->hProcess = (void *)(intptr_t)pid;
    processInformation->hThread = 0;
    processInformation->dwProcessId = (uint32_t)pid;
    processInformation->dwThreadId = 0;
    return 1;
}

/* Waits for the child and gives its exit status. */
int GetExitCodeProcess(void *process, uint32_t *exitCode)
{
    int status;
    if (waitpid((pid_t)(intptr_t)process, &status, 0) < 0 || !WIFEXITED(status))
        return 0;
    *exitCode = (uint32_t)WEXITSTATUS(status);
    return 1;
}

int CloseHandle(void *handle)
{
    return 1;
}

/* There is no Windows desktop here, so no window is ever found. */
void *FindWindow(const char *className, const char *windowName)
{
    return 0;
}
