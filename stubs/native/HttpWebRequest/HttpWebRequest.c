/* Stand-in for the native HttpWebRequest library: asynchronous HTTP over libcurl on worker threads, and a TCP-connect Ping. */
/*
 * Layouts shared with 013_MinoLixNetwork/src/EmWebRequest.cs (all Pack = 1, x86-64):
 *
 *   LengthString, LengthData (16 bytes): { int64 nLength; IntPtr pData; }
 *       pData holds nLength bytes (AllocHGlobal); for LengthString they are the UTF-8 text,
 *       a trailing NUL is allowed but not counted and not needed. The block itself is also
 *       AllocHGlobal'd; Release frees pData, then the block. Results made here follow the
 *       same rule: block and data both come from the MemAlloc passed to DispatchWebRequest.
 *   HttpHeader (16): { LengthString* pszKey; LengthString* pszValue; }
 *   HttpWebRequestStruct (50): { int32 nTimeout, nReadTimeout, nWriteTimeout, nHeaderCount;
 *       HttpHeader* pHeaders; LengthData* pContent; LengthString* pszUrl, pszTag;
 *       uint8 KeepAlive, IsPost; }
 *   HttpWebRequestStateStruct (72): { HttpWebRequestStruct* pRequest; cbOnResponseInfo,
 *       cbOnProgressChanged, cbOnFinished (void (*)(state*)); int64 llErrorCode, llTotalBytes,
 *       llBytesRead; LengthData* pResultBuffer; CURLTimes* pCURLTimes; }
 *   CURLTimes (56): 7 doubles in seconds: total, name lookup, connect, pre-transfer,
 *       start-transfer, redirect, app-connect (allocated with MemAlloc, freed by FreeHGlobal).
 *
 * llErrorCode is a CURLcode: 0 ok, 28 timeout, 42 aborted, 22 HTTP status >= 400, 27 no memory.
 * Timeouts are in ms and are idle limits per phase (0 = none): nTimeout until the response
 * starts (and for connecting), nWriteTimeout while the body is being sent, nReadTimeout while
 * the response body arrives (nTimeout if 0).
 */
#define _GNU_SOURCE
#include <curl/curl.h>
#include <pthread.h>
#include <stdatomic.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>
#include <errno.h>
#include <fcntl.h>
#include <netdb.h>
#include <poll.h>
#include <unistd.h>
#include <sys/socket.h>

#define API __attribute__((visibility("default")))

typedef void *(*MemAllocFn)(int32_t);
typedef void (*MemReleaseFn)(void *);
typedef void (*LogFn)(void *);
typedef void (*StateFn)(void *);

#pragma pack(push, 1)
typedef struct
{
    int64_t nLength;
    void *pData;
} LengthBlock;

typedef struct
{
    LengthBlock *pszKey;
    LengthBlock *pszValue;
} HttpHeader;

typedef struct
{
    int32_t nTimeout;
    int32_t nReadTimeout;
    int32_t nWriteTimeout;
    int32_t nHeaderCount;
    HttpHeader *pHeaders;
    LengthBlock *pContent;
    LengthBlock *pszUrl;
    LengthBlock *pszTag;
    uint8_t KeepAlive;
    uint8_t IsPost;
} HttpRequest;

typedef struct
{
    HttpRequest *pRequest;
    StateFn cbOnResponseInfo;
    StateFn cbOnProgressChanged;
    StateFn cbOnFinished;
    int64_t llErrorCode;
    int64_t llTotalBytes;
    int64_t llBytesRead;
    LengthBlock *pResultBuffer;
    double *pCURLTimes;
} HttpState;
#pragma pack(pop)

_Static_assert(sizeof(HttpRequest) == 50, "HttpWebRequestStruct");
_Static_assert(sizeof(HttpState) == 72, "HttpWebRequestStateStruct");

typedef struct Job
{
    int32_t id;
    atomic_int aborted;
    HttpState *state;
    MemAllocFn alloc;
    MemReleaseFn release;
    LogFn log;
    char *url;
    char *tag;
    struct curl_slist *headers;
    int64_t bodyLength;
    int32_t timeout, readTimeout, writeTimeout;
    CURL *easy;
    CURLM *multi;
    unsigned char *buf;
    size_t len, cap;
    int64_t lastActivity;
    curl_off_t lastDown, lastUp;
    int gotResponse, responseSent;
    char error[CURL_ERROR_SIZE];
    struct Job *next;
} Job;

static pthread_once_t s_once = PTHREAD_ONCE_INIT;
static pthread_mutex_t s_lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t s_idle = PTHREAD_COND_INITIALIZER;
static Job *s_jobs;
static int s_active;
static int32_t s_nextId;

static void GlobalInit(void)
{
    curl_global_init(CURL_GLOBAL_ALL);
}

static int64_t NowMs(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (int64_t)ts.tv_sec * 1000 + ts.tv_nsec / 1000000;
}

static char *CopyLength(const LengthBlock *block)
{
    if (!block || block->nLength < 0 || (block->nLength > 0 && !block->pData))
    {
        return NULL;
    }
    char *s = malloc((size_t)block->nLength + 1);
    if (s)
    {
        if (block->nLength > 0)
        {
            memcpy(s, block->pData, (size_t)block->nLength);
        }
        s[block->nLength] = 0;
    }
    return s;
}

static void *Alloc(Job *job, size_t n)
{
    if (n > INT32_MAX)
    {
        return NULL;
    }
    return job->alloc ? job->alloc((int32_t)n) : malloc(n);
}

static void Release(Job *job, void *p)
{
    if (job->release)
    {
        job->release(p);
    }
    else
    {
        free(p);
    }
}

static size_t OnHeader(char *data, size_t size, size_t n, void *user)
{
    Job *job = user;
    (void)data;
    job->gotResponse = 1;
    job->lastActivity = NowMs();
    return size * n;
}

static size_t OnWrite(char *data, size_t size, size_t n, void *user)
{
    Job *job = user;
    size_t count = size * n;
    if (atomic_load(&job->aborted))
    {
        return 0;
    }
    if (job->len + count > job->cap)
    {
        size_t cap = job->cap ? job->cap : 16384;
        while (cap < job->len + count)
        {
            cap *= 2;
        }
        unsigned char *grown = realloc(job->buf, cap);
        if (!grown)
        {
            return 0;
        }
        job->buf = grown;
        job->cap = cap;
    }
    memcpy(job->buf + job->len, data, count);
    job->len += count;
    job->lastActivity = NowMs();

    HttpState *state = job->state;
    if (!job->responseSent)
    {
        job->responseSent = 1;
        if (state->cbOnResponseInfo)
        {
            state->cbOnResponseInfo(state);
        }
    }
    curl_off_t contentLength = -1;
    curl_easy_getinfo(job->easy, CURLINFO_CONTENT_LENGTH_DOWNLOAD_T, &contentLength);
    state->llBytesRead = (int64_t)job->len;
    state->llTotalBytes = contentLength > (curl_off_t)job->len ? (int64_t)contentLength : (int64_t)job->len;
    if (state->cbOnProgressChanged)
    {
        state->cbOnProgressChanged(state);
    }
    return count;
}

static int OnTransfer(void *user, curl_off_t downTotal, curl_off_t downNow, curl_off_t upTotal, curl_off_t upNow)
{
    Job *job = user;
    (void)downTotal;
    (void)upTotal;
    if (downNow != job->lastDown || upNow != job->lastUp)
    {
        job->lastDown = downNow;
        job->lastUp = upNow;
        job->lastActivity = NowMs();
    }
    return atomic_load(&job->aborted) ? 1 : 0;
}

static int IdleExpired(Job *job)
{
    int32_t limit;
    if (job->gotResponse)
    {
        limit = job->readTimeout > 0 ? job->readTimeout : job->timeout;
    }
    else if (job->bodyLength > 0 && job->lastUp < job->bodyLength && job->writeTimeout > 0)
    {
        limit = job->writeTimeout;
    }
    else
    {
        limit = job->timeout;
    }
    return limit > 0 && NowMs() - job->lastActivity > limit;
}

static void FreeJob(Job *job)
{
    if (job->multi && job->easy)
    {
        curl_multi_remove_handle(job->multi, job->easy);
    }
    if (job->easy)
    {
        curl_easy_cleanup(job->easy);
    }
    if (job->multi)
    {
        curl_multi_cleanup(job->multi);
    }
    curl_slist_free_all(job->headers);
    free(job->url);
    free(job->tag);
    free(job->buf);
    free(job);
}

static void Unlink(Job *job)
{
    pthread_mutex_lock(&s_lock);
    for (Job **p = &s_jobs; *p; p = &(*p)->next)
    {
        if (*p == job)
        {
            *p = job->next;
            break;
        }
    }
    pthread_mutex_unlock(&s_lock);
}

static void FillTimes(Job *job)
{
    static const CURLINFO infos[7] =
    {
        CURLINFO_TOTAL_TIME, CURLINFO_NAMELOOKUP_TIME, CURLINFO_CONNECT_TIME, CURLINFO_PRETRANSFER_TIME,
        CURLINFO_STARTTRANSFER_TIME, CURLINFO_REDIRECT_TIME, CURLINFO_APPCONNECT_TIME
    };
    double *times = Alloc(job, 7 * sizeof(double));
    if (!times)
    {
        return;
    }
    for (int i = 0; i < 7; i++)
    {
        times[i] = 0;
        curl_easy_getinfo(job->easy, infos[i], &times[i]);
    }
    job->state->pCURLTimes = times;
}

static CURLcode StoreResult(Job *job)
{
    HttpState *state = job->state;
    state->llBytesRead = (int64_t)job->len;
    state->llTotalBytes = (int64_t)job->len;
    if (job->len == 0)
    {
        return CURLE_OK;
    }
    LengthBlock *block = Alloc(job, sizeof(LengthBlock));
    void *data = block ? Alloc(job, job->len) : NULL;
    if (!data)
    {
        if (block)
        {
            Release(job, block);
        }
        return CURLE_OUT_OF_MEMORY;
    }
    memcpy(data, job->buf, job->len);
    block->nLength = (int64_t)job->len;
    block->pData = data;
    state->pResultBuffer = block;
    return CURLE_OK;
}

static void *Worker(void *arg)
{
    Job *job = arg;
    CURLcode code = CURLE_OK;
    int running = 1;
    int done = 0;
    int timedOut = 0;

    job->lastActivity = NowMs();
    curl_multi_add_handle(job->multi, job->easy);
    while (!atomic_load(&job->aborted))
    {
        if (curl_multi_perform(job->multi, &running) != CURLM_OK)
        {
            code = CURLE_FAILED_INIT;
            break;
        }
        if (!running)
        {
            done = 1;
            break;
        }
        if (IdleExpired(job))
        {
            timedOut = 1;
            break;
        }
        curl_multi_poll(job->multi, NULL, 0, 100, NULL);
    }
    if (done)
    {
        int queued;
        CURLMsg *msg;
        while ((msg = curl_multi_info_read(job->multi, &queued)))
        {
            if (msg->msg == CURLMSG_DONE)
            {
                code = msg->data.result;
            }
        }
        if (code == CURLE_OK)
        {
            long status = 0;
            curl_easy_getinfo(job->easy, CURLINFO_RESPONSE_CODE, &status);
            code = status >= 400 ? CURLE_HTTP_RETURNED_ERROR : StoreResult(job);
        }
    }
    if (atomic_load(&job->aborted) && (!done || code != CURLE_OK))
    {
        code = CURLE_ABORTED_BY_CALLBACK;
    }
    else if (timedOut)
    {
        code = CURLE_OPERATION_TIMEDOUT;
        snprintf(job->error, sizeof(job->error), "idle for more than the timeout");
    }

    HttpState *state = job->state;
    FillTimes(job);
    state->llErrorCode = (int64_t)code;
    if (code != CURLE_OK && job->log)
    {
        char line[CURL_ERROR_SIZE + 512];
        snprintf(line, sizeof(line), "[HttpWebRequest] %s %s failed: %d %s", job->tag ? job->tag : "", job->url,
            (int)code, job->error[0] ? job->error : curl_easy_strerror(code));
        job->log(line);
    }
    Unlink(job);
    StateFn finished = state->cbOnFinished;
    FreeJob(job);
    // The state block belongs to the managed side from here on: it may free it in the callback.
    if (finished)
    {
        finished(state);
    }

    pthread_mutex_lock(&s_lock);
    s_active--;
    pthread_cond_broadcast(&s_idle);
    pthread_mutex_unlock(&s_lock);
    return NULL;
}

static int HasHeader(const char *line, const char *name)
{
    size_t n = strlen(name);
    return strncasecmp(line, name, n) == 0 && (line[n] == ':' || line[n] == ';');
}

static int BuildHeaders(Job *job, const HttpRequest *req)
{
    int hasExpect = 0;
    int hasConnection = 0;
    for (int32_t i = 0; req->pHeaders && i < req->nHeaderCount; i++)
    {
        char *key = CopyLength(req->pHeaders[i].pszKey);
        char *value = CopyLength(req->pHeaders[i].pszValue);
        char *line = NULL;
        if (key && key[0])
        {
            // "Key;" is libcurl's way to send a header with an empty value.
            if (value && value[0])
            {
                line = malloc(strlen(key) + strlen(value) + 3);
                if (line)
                {
                    sprintf(line, "%s: %s", key, value);
                }
            }
            else
            {
                line = malloc(strlen(key) + 2);
                if (line)
                {
                    sprintf(line, "%s;", key);
                }
            }
        }
        free(key);
        free(value);
        if (line)
        {
            hasExpect |= HasHeader(line, "Expect");
            hasConnection |= HasHeader(line, "Connection");
            struct curl_slist *list = curl_slist_append(job->headers, line);
            free(line);
            if (!list)
            {
                return 0;
            }
            job->headers = list;
        }
    }
    if (!hasExpect)
    {
        job->headers = curl_slist_append(job->headers, "Expect:");
    }
    if (!req->KeepAlive && !hasConnection)
    {
        job->headers = curl_slist_append(job->headers, "Connection: close");
    }
    return job->headers != NULL;
}

static Job *CreateJob(HttpState *state, MemAllocFn alloc, MemReleaseFn release, LogFn log)
{
    const HttpRequest *req = state->pRequest;
    Job *job = calloc(1, sizeof(Job));
    if (!job)
    {
        return NULL;
    }
    job->state = state;
    job->alloc = alloc;
    job->release = release;
    job->log = log;
    job->timeout = req->nTimeout;
    job->readTimeout = req->nReadTimeout;
    job->writeTimeout = req->nWriteTimeout;
    job->url = CopyLength(req->pszUrl);
    job->tag = CopyLength(req->pszTag);
    job->easy = curl_easy_init();
    job->multi = curl_multi_init();
    if (!job->url || !job->url[0] || !job->easy || !job->multi || !BuildHeaders(job, req))
    {
        FreeJob(job);
        return NULL;
    }

    CURL *e = job->easy;
    curl_easy_setopt(e, CURLOPT_URL, job->url);
    curl_easy_setopt(e, CURLOPT_HTTPHEADER, job->headers);
    curl_easy_setopt(e, CURLOPT_NOSIGNAL, 1L);
    curl_easy_setopt(e, CURLOPT_FOLLOWLOCATION, 1L);
    curl_easy_setopt(e, CURLOPT_MAXREDIRS, 10L);
    curl_easy_setopt(e, CURLOPT_ERRORBUFFER, job->error);
    curl_easy_setopt(e, CURLOPT_WRITEFUNCTION, OnWrite);
    curl_easy_setopt(e, CURLOPT_WRITEDATA, job);
    curl_easy_setopt(e, CURLOPT_HEADERFUNCTION, OnHeader);
    curl_easy_setopt(e, CURLOPT_HEADERDATA, job);
    curl_easy_setopt(e, CURLOPT_NOPROGRESS, 0L);
    curl_easy_setopt(e, CURLOPT_XFERINFOFUNCTION, OnTransfer);
    curl_easy_setopt(e, CURLOPT_XFERINFODATA, job);
    if (req->nTimeout > 0)
    {
        curl_easy_setopt(e, CURLOPT_CONNECTTIMEOUT_MS, (long)req->nTimeout);
    }
    if (req->IsPost)
    {
        // The body stays owned by the managed request until cbOnFinished, so it is not copied.
        const LengthBlock *body = req->pContent;
        int hasBody = body && body->pData && body->nLength > 0;
        job->bodyLength = hasBody ? body->nLength : 0;
        curl_easy_setopt(e, CURLOPT_POST, 1L);
        curl_easy_setopt(e, CURLOPT_POSTFIELDSIZE_LARGE, (curl_off_t)job->bodyLength);
        curl_easy_setopt(e, CURLOPT_POSTFIELDS, hasBody ? (const char *)body->pData : "");
    }
    else
    {
        curl_easy_setopt(e, CURLOPT_HTTPGET, 1L);
    }
    return job;
}

API void InitWebRequest(void)
{
    pthread_once(&s_once, GlobalInit);
}

API void UnInitWebRequest(int32_t nMSTimeout)
{
    struct timespec deadline;
    clock_gettime(CLOCK_REALTIME, &deadline);
    deadline.tv_sec += nMSTimeout / 1000;
    deadline.tv_nsec += (long)(nMSTimeout % 1000) * 1000000;
    if (deadline.tv_nsec >= 1000000000)
    {
        deadline.tv_sec++;
        deadline.tv_nsec -= 1000000000;
    }
    pthread_mutex_lock(&s_lock);
    for (Job *job = s_jobs; job; job = job->next)
    {
        atomic_store(&job->aborted, 1);
        curl_multi_wakeup(job->multi);
    }
    while (s_active > 0 && nMSTimeout > 0)
    {
        if (pthread_cond_timedwait(&s_idle, &s_lock, &deadline) == ETIMEDOUT)
        {
            break;
        }
    }
    pthread_mutex_unlock(&s_lock);
}

API int32_t DispatchWebRequest(void *RequestStatePointer, MemAllocFn callbackPointer, MemReleaseFn cbRelease, LogFn cbLog)
{
    HttpState *state = RequestStatePointer;
    if (!state || !state->pRequest)
    {
        return 0;
    }
    pthread_once(&s_once, GlobalInit);
    Job *job = CreateJob(state, callbackPointer, cbRelease, cbLog);
    if (!job)
    {
        return 0;
    }

    pthread_mutex_lock(&s_lock);
    if (s_nextId == INT32_MAX)
    {
        s_nextId = 0;
    }
    job->id = ++s_nextId;
    int32_t id = job->id;
    job->next = s_jobs;
    s_jobs = job;
    s_active++;
    pthread_t thread;
    pthread_attr_t attr;
    pthread_attr_init(&attr);
    pthread_attr_setdetachstate(&attr, PTHREAD_CREATE_DETACHED);
    int failed = pthread_create(&thread, &attr, Worker, job);
    pthread_attr_destroy(&attr);
    if (failed)
    {
        s_jobs = job->next;
        s_active--;
    }
    pthread_mutex_unlock(&s_lock);
    if (failed)
    {
        FreeJob(job);
        return 0;
    }
    return id;
}

API void AbortWebRequest(int32_t nId)
{
    pthread_mutex_lock(&s_lock);
    for (Job *job = s_jobs; job; job = job->next)
    {
        if (job->id == nId)
        {
            atomic_store(&job->aborted, 1);
            curl_multi_wakeup(job->multi);
            break;
        }
    }
    pthread_mutex_unlock(&s_lock);
}

/* Milliseconds for a TCP connect to addr, or -1 with errno set. */
static int ConnectMs(const struct addrinfo *addr, int timeoutMs)
{
    int fd = socket(addr->ai_family, addr->ai_socktype | SOCK_NONBLOCK | SOCK_CLOEXEC, addr->ai_protocol);
    if (fd < 0)
    {
        return -1;
    }
    int64_t start = NowMs();
    int result = -1;
    if (connect(fd, addr->ai_addr, addr->ai_addrlen) == 0)
    {
        result = 0;
    }
    else if (errno == EINPROGRESS)
    {
        struct pollfd p = { fd, POLLOUT, 0 };
        int ready = poll(&p, 1, timeoutMs);
        int err = 0;
        socklen_t len = sizeof(err);
        if (ready == 0)
        {
            errno = ETIMEDOUT;
        }
        else if (ready > 0 && getsockopt(fd, SOL_SOCKET, SO_ERROR, &err, &len) == 0)
        {
            if (err == 0)
            {
                result = 0;
            }
            errno = err;
        }
    }
    int saved = errno;
    close(fd);
    errno = saved;
    return result == 0 ? (int)(NowMs() - start) : -1;
}

API void *Ping(const char *server)
{
    if (!server)
    {
        return NULL;
    }
    char host[256];
    const char *port = "80";
    const char *p = strstr(server, "://");
    if (p)
    {
        if (strncasecmp(server, "https", 5) == 0)
        {
            port = "443";
        }
        p += 3;
    }
    else
    {
        p = server;
    }
    snprintf(host, sizeof(host), "%s", p);
    host[strcspn(host, "/?#")] = 0;
    char *h = host;
    char *colon = NULL;
    if (h[0] == '[')
    {
        char *close = strchr(h, ']');
        if (close)
        {
            *close = 0;
            colon = close[1] == ':' ? close + 1 : NULL;
        }
        h++;
    }
    else if (strchr(h, ':') == strrchr(h, ':'))
    {
        colon = strchr(h, ':');
    }
    if (colon)
    {
        *colon = 0;
        port = colon + 1;
    }

    char *text = NULL;
    size_t size = 0;
    FILE *out = open_memstream(&text, &size);
    if (!out)
    {
        return NULL;
    }
    struct addrinfo hints = { 0 };
    struct addrinfo *res = NULL;
    hints.ai_socktype = SOCK_STREAM;
    int rc = getaddrinfo(h, port, &hints, &res);
    if (rc != 0)
    {
        fprintf(out, "Ping %s: cannot resolve host (%s)\n", h, gai_strerror(rc));
    }
    else
    {
        char ip[NI_MAXHOST] = "?";
        getnameinfo(res->ai_addr, res->ai_addrlen, ip, sizeof(ip), NULL, 0, NI_NUMERICHOST);
        fprintf(out, "Pinging %s [%s] port %s (TCP connect):\n", h, ip, port);
        int received = 0, minMs = 0, maxMs = 0, sumMs = 0;
        for (int i = 0; i < 4; i++)
        {
            int ms = ConnectMs(res, 2000);
            if (ms < 0)
            {
                fprintf(out, "No reply: %s\n", strerror(errno));
                continue;
            }
            fprintf(out, "Reply from %s: time=%dms\n", ip, ms);
            minMs = received == 0 || ms < minMs ? ms : minMs;
            maxMs = ms > maxMs ? ms : maxMs;
            sumMs += ms;
            received++;
        }
        fprintf(out, "Sent = 4, Received = %d, Lost = %d\n", received, 4 - received);
        if (received > 0)
        {
            fprintf(out, "Minimum = %dms, Maximum = %dms, Average = %dms\n", minMs, maxMs, sumMs / received);
        }
        freeaddrinfo(res);
    }
    fclose(out);
    return text;
}

API void WebFree(void *pData)
{
    free(pData);
}
