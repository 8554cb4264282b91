/*
 * Stand-in for the Windows process calls of kernel32.dll (CreateProcess, WaitForSingleObject,
 * GetExitCodeProcess, TerminateProcess, CloseHandle) on a machine that has no Windows. A process
 * handle is the child's process id. The command line is split the way Windows programs split
 * theirs (double quotes group, nothing else is special); a .NET program (an "MZ" file) is started
 * under mono, anything else is executed directly. Built into libkernel32.so, which Mono finds
 * beside the assembly that imports "kernel32.dll".
 */
#include <errno.h>
#include <fcntl.h>
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/wait.h>
#include <time.h>
#include <unistd.h>

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_HANDLE 6
#define WAIT_OBJECT_0 0x00000000u
#define WAIT_TIMEOUT 0x00000102u
#define WAIT_FAILED 0xFFFFFFFFu
#define INFINITE 0xFFFFFFFFu
#define STILL_ACTIVE 259
#define MAX_CHILDREN 256

typedef struct { intptr_t process; intptr_t thread; int process_id; int thread_id; } PROCESS_INFORMATION;

/* The children started here, with the exit code of those already reaped, until their handle is
 * closed. */
typedef struct { int pid; int exited; int code; } CHILD;
static CHILD children[MAX_CHILDREN];

static CHILD *slot(int pid, int create)
{
    if (pid <= 0) return NULL;
    for (int i = 0; i < MAX_CHILDREN; i++)
        if (children[i].pid == pid) return &children[i];
    if (!create) return NULL;
    for (int i = 0; i < MAX_CHILDREN; i++)
        if (children[i].pid == 0) { children[i].pid = pid; children[i].exited = 0; return &children[i]; }
    return NULL;
}

static char **split_command_line(const char *line, int *count)
{
    size_t length = strlen(line);
    char **argv = calloc(length + 2, sizeof(char *));
    char *word = malloc(length + 1);
    int n = 0;
    const char *p = line;
    while (*p) {
        while (*p == ' ' || *p == '\t') p++;
        if (!*p) break;
        size_t w = 0;
        int quoted = 0;
        while (*p && (quoted || (*p != ' ' && *p != '\t'))) {
            if (*p == '"') quoted = !quoted; else word[w++] = *p;
            p++;
        }
        word[w] = 0;
        argv[n++] = strdup(word);
    }
    free(word);
    argv[n] = NULL;
    *count = n;
    return argv;
}

static int is_dotnet_program(const char *path)
{
    char magic[2] = { 0, 0 };
    FILE *f = fopen(path, "rb");
    if (!f) return 0;
    size_t read = fread(magic, 1, 2, f);
    fclose(f);
    return read == 2 && magic[0] == 'M' && magic[1] == 'Z';
}

int CreateProcess(const char *application, const char *command_line, void *process_attributes,
                  void *thread_attributes, int inherit_handles, unsigned int flags, void *environment,
                  const char *current_directory, void *startup_info, PROCESS_INFORMATION *info)
{
    int count = 0;
    char **args = split_command_line(command_line ? command_line : "", &count);
    const char *program = application ? application : (count > 0 ? args[0] : NULL);
    if (!program) { errno = ERROR_FILE_NOT_FOUND; return 0; }
    if (access(program, F_OK) != 0) { errno = ERROR_FILE_NOT_FOUND; return 0; }

    char **argv = args;
    if (is_dotnet_program(program)) {
        argv = calloc(count + 2, sizeof(char *));
        argv[0] = "mono";
        for (int i = 0; i < count; i++) argv[i + 1] = args[i];
        argv[1] = (char *)program;
        program = "mono";
    }

    int report[2];
    if (pipe(report) != 0) { errno = ERROR_ACCESS_DENIED; return 0; }
    fcntl(report[1], F_SETFD, FD_CLOEXEC);
    pid_t pid = fork();
    if (pid == 0) {
        close(report[0]);
        if (current_directory && chdir(current_directory) != 0) _exit(127);
        execvp(program, argv);
        int failure = errno;
        if (write(report[1], &failure, sizeof failure) < 0) { }
        _exit(127);
    }
    close(report[1]);
    int failure = 0;
    ssize_t got = pid > 0 ? read(report[0], &failure, sizeof failure) : 0;
    close(report[0]);
    if (pid < 0 || got == sizeof failure) {
        if (pid > 0) waitpid(pid, NULL, 0);
        errno = (failure == ENOENT) ? ERROR_FILE_NOT_FOUND : ERROR_ACCESS_DENIED;
        return 0;
    }
    slot(pid, 1);
    info->process = pid;
    info->thread = pid;
    info->process_id = pid;
    info->thread_id = pid;
    return 1;
}

static int reap(int pid, int block)
{
    CHILD *s = slot(pid, 0);
    if (!s) return -1;
    if (s->exited) return 1;
    int status = 0;
    pid_t done = waitpid(pid, &status, block ? 0 : WNOHANG);
    if (done == 0) return 0;
    if (done < 0) return -1;
    s->exited = 1;
    s->code = WIFEXITED(status) ? WEXITSTATUS(status) : 128 + WTERMSIG(status);
    return 1;
}

unsigned int WaitForSingleObject(intptr_t handle, unsigned int milliseconds)
{
    int pid = (int)handle;
    if (milliseconds == INFINITE) {
        int r = reap(pid, 1);
        if (r < 0) { errno = ERROR_INVALID_HANDLE; return WAIT_FAILED; }
        return WAIT_OBJECT_0;
    }
    struct timespec pause = { 0, 10 * 1000 * 1000 };
    for (unsigned int waited = 0;; waited += 10) {
        int r = reap(pid, 0);
        if (r < 0) { errno = ERROR_INVALID_HANDLE; return WAIT_FAILED; }
        if (r > 0) return WAIT_OBJECT_0;
        if (waited >= milliseconds) return WAIT_TIMEOUT;
        nanosleep(&pause, NULL);
    }
}

int GetExitCodeProcess(intptr_t handle, int *exit_code)
{
    int r = reap((int)handle, 0);
    if (r < 0) { errno = ERROR_INVALID_HANDLE; return 0; }
    *exit_code = r > 0 ? slot((int)handle, 0)->code : STILL_ACTIVE;
    return 1;
}

int TerminateProcess(intptr_t handle, unsigned int exit_code)
{
    int pid = (int)handle;
    CHILD *s = slot(pid, 0);
    if (!s) { errno = ERROR_INVALID_HANDLE; return 0; }
    if (!s->exited) {
        kill(pid, SIGKILL);
        waitpid(pid, NULL, 0);
        s->exited = 1;
    }
    s->code = (int)exit_code;
    return 1;
}

int CloseHandle(intptr_t handle)
{
    CHILD *s = slot((int)handle, 0);
    if (s && s->exited) s->pid = 0;
    return 1;
}
