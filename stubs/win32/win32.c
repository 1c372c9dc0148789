/* Stand-in for the Win32 calls ConnectEMS makes (kernel32 CreateProcess, GetExitCodeProcess,
   CloseHandle; user32 FindWindow), which Mono lacks. ConnectEMS's App.config maps both DLLs here. */
#include <stdint.h>
#include <string.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>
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

/* The window of the X display, searched from the given one down, whose WM_CLASS class is className. */
static Window FindClass(Display *display, Window window, const char *className)
{
    XClassHint hint;
    Window root, parent, *children, found = 0;
    unsigned int count, i;
    if (XGetClassHint(display, window, &hint)) {
        found = hint.res_class != NULL && strcmp(hint.res_class, className) == 0 ? window : 0;
        XFree(hint.res_name);
        XFree(hint.res_class);
        if (found)
            return found;
    }
    if (!XQueryTree(display, window, &root, &parent, &children, &count))
        return 0;
    for (i = 0; i < count && !found; i++)
        found = FindClass(display, children[i], className);
    if (children)
        XFree(children);
    return found;
}

/* A window class here is an X window's WM_CLASS class; the handle is the X window's id. ConnectEMS
   names no window, so windowName is not compared. */
void *FindWindow(const char *className, const char *windowName)
{
    Display *display = XOpenDisplay(NULL);
    Window found = 0;
    if (display == NULL)
        return 0;
    found = FindClass(display, DefaultRootWindow(display), className);
    XCloseDisplay(display);
    return (void *)found;
}
