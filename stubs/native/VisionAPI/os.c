/* Stand-in for the VisionAPI OS helpers: real process start, a shell launch that hands the URL to the host
   (recorded and printed), dialogs that answer the host's pick (PickNextDialog) or "cancelled", no
   crash dumps. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <uchar.h>
#include <spawn.h>
#include <signal.h>
#include <time.h>
#include <unistd.h>
#include <sys/wait.h>

#define API __attribute__((visibility("default")))

extern char **environ;

typedef struct
{
    char *path, *args;
    pid_t pid;
    int done, status;
} OsProc;

typedef struct
{
    char16_t *path;
} OsDialog;

API void *CreateProcessInstance(void) { return calloc(1, sizeof(OsProc)); }

API void DestroyProcessInstance(void *id)
{
    OsProc *p = id;
    if (!p)
    {
        return;
    }
    if (p->pid > 0 && !p->done) waitpid(p->pid, &p->status, WNOHANG);
    free(p->path);
    free(p->args);
    free(p);
}

/* The C# side passes its strings as UTF-16 (CharSet.Unicode); this makes a new UTF-8 copy. */
static char *os_utf8(const char16_t *s)
{
    if (!s) return NULL;
    size_t n = 0;
    while (s[n]) n++;
    char *out = malloc(n * 3 + 1), *w = out;
    if (!out) return NULL;
    for (size_t i = 0; i < n; i++)
    {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
        {
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        }
        if (c < 0x80)
        {
            *w++ = (char)c;
        }
        else if (c < 0x800)
        {
            *w++ = (char)(0xC0 | c >> 6);
            *w++ = (char)(0x80 | (c & 0x3F));
        }
        else if (c < 0x10000)
        {
            *w++ = (char)(0xE0 | c >> 12);
            *w++ = (char)(0x80 | (c >> 6 & 0x3F));
            *w++ = (char)(0x80 | (c & 0x3F));
        }
        else
        {
            *w++ = (char)(0xF0 | c >> 18);
            *w++ = (char)(0x80 | (c >> 12 & 0x3F));
            *w++ = (char)(0x80 | (c >> 6 & 0x3F));
            *w++ = (char)(0x80 | (c & 0x3F));
        }
    }
    *w = 0;
    return out;
}

API void SetPath(void *id, const char16_t *path)
{
    OsProc *p = id;
    if (!p) return;
    free(p->path);
    p->path = os_utf8(path);
}

API void SetArguments(void *id, const char16_t *args)
{
    OsProc *p = id;
    if (!p) return;
    free(p->args);
    p->args = os_utf8(args);
}

API void SetCreateFlag(void *id, uint64_t flag) { (void)id; (void)flag; }
API void SetStartInfoFlag(void *id, uint64_t flag) { (void)id; (void)flag; }
API void SetStartShowWindow(void *id, uint64_t flag) { (void)id; (void)flag; }
API void SetInheritHandles(void *id, int32_t inherit) { (void)id; (void)inherit; }

/* Splits a Windows-style command line on blanks, honouring double quotes. */
static char **os_argv(const char *path, const char *args)
{
    size_t n = args ? strlen(args) : 0;
    char **argv = calloc(n / 2 + 3, sizeof(char *));
    char *buf = malloc(n + 1), *w = buf;
    int c = 0;
    argv[c++] = (char *)path;
    for (size_t i = 0; i < n;)
    {
        while (i < n && (args[i] == ' ' || args[i] == '\t')) i++;
        if (i >= n) break;
        argv[c++] = w;
        int quoted = 0;
        for (; i < n && (quoted || (args[i] != ' ' && args[i] != '\t')); i++)
        {
            if (args[i] == '"') quoted = !quoted;
            else *w++ = args[i];
        }
        *w++ = 0;
    }
    argv[c] = NULL;
    if (c == 1) free(buf);
    return argv;
}

static int os_spawn(pid_t *pid, const char *path, const char *args)
{
    char **argv = os_argv(path, args);
    int r = posix_spawnp(pid, path, NULL, NULL, argv, environ);
    if (argv[1]) free(argv[1]);
    free(argv);
    return r;
}

API int32_t Start(void *id)
{
    OsProc *p = id;
    if (!p || !p->path)
    {
        return 0;
    }
    p->done = 0;
    return os_spawn(&p->pid, p->path, p->args) == 0;
}

static char **s_Launched;
static int32_t s_LaunchedCount;

/* Opens a file or URL through the desktop, which is the host's: the URL is recorded, for the host to
   read with LaunchedUrl, and printed. */
API int32_t Launch(const char16_t *path)
{
    char *url = os_utf8(path);
    char **grown = url ? realloc(s_Launched, (s_LaunchedCount + 1) * sizeof(char *)) : NULL;
    if (!grown)
    {
        free(url);
        return 0;
    }
    s_Launched = grown;
    s_Launched[s_LaunchedCount++] = url;
    printf("System browser: %s\n", url);
    fflush(stdout);
    return 1;
}

/* The host's side: the i-th URL given to Launch, or NULL. */
API const char *LaunchedUrl(int32_t i)
{
    return i >= 0 && i < s_LaunchedCount ? s_Launched[i] : NULL;
}

/* Returns 0 once the process has exited, 258 (WAIT_TIMEOUT) when the time runs out. */
API int32_t WaitForExit(void *id, uint64_t ms)
{
    OsProc *p = id;
    if (!p || p->pid <= 0)
    {
        return -1;
    }
    struct timespec t = { 0, 10 * 1000000 };
    for (uint64_t waited = 0; !p->done; waited += 10)
    {
        pid_t r = waitpid(p->pid, &p->status, WNOHANG);
        if (r == p->pid || r < 0)
        {
            p->done = 1;
            break;
        }
        if (waited >= ms) return 258;
        nanosleep(&t, NULL);
    }
    return 0;
}

API int32_t GetExitCode(void *id)
{
    OsProc *p = id;
    if (!p || !p->done) return 259;
    return WIFEXITED(p->status) ? WEXITSTATUS(p->status) : -1;
}

API void Terminate(void *id)
{
    OsProc *p = id;
    if (p && p->pid > 0 && !p->done) kill(p->pid, SIGTERM);
}

API int32_t GetCurrentProgressID(void) { return (int32_t)getpid(); }

/* ---- dialogs: no desktop to show them on; the next one answers the host's pick, else it is cancelled ---- */

static char16_t *s_Pick;

/* The host's side: the user's pick in the next dialog (NULL: none, that dialog is cancelled). */
API void PickNextDialog(const char16_t *path)
{
    free(s_Pick);
    s_Pick = NULL;
    if (!path) return;
    size_t n = 0;
    while (path[n]) n++;
    s_Pick = malloc((n + 1) * sizeof(char16_t));
    if (s_Pick) memcpy(s_Pick, path, (n + 1) * sizeof(char16_t));
}

API void *CreateFolderDialog(void) { return calloc(1, sizeof(OsDialog)); }
API void *CreateFolderDialogEx(void) { return calloc(1, sizeof(OsDialog)); }
API void *CreateFileDialog(const char16_t *filter) { (void)filter; return calloc(1, sizeof(OsDialog)); }

API void *CreateSaveDialog(const char16_t *path, const char16_t *file, const char16_t *filter, const char16_t *ext)
{
    (void)path; (void)file; (void)filter; (void)ext;
    return calloc(1, sizeof(OsDialog));
}

/* Returns 1 with the pick as the selected path, 0 (cancelled) without one; a pick answers one dialog. */
API int32_t DoModal(void *dlg, void *parent, const char16_t *title)
{
    OsDialog *d = dlg;
    (void)parent; (void)title;
    if (!d || !s_Pick) return 0;
    free(d->path);
    d->path = s_Pick;
    s_Pick = NULL;
    return 1;
}

API void *GetSelectedPath(void *dlg) { return dlg ? ((OsDialog *)dlg)->path : NULL; }
API void DestroyDialog(void *dlg) { if (dlg) free(((OsDialog *)dlg)->path); free(dlg); }
API void DumpFile(void *info, const char16_t *path) { (void)info; (void)path; }
