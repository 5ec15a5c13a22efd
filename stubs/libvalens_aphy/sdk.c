/* Stand-in for the native APhy SDK (libvalens_aphy): SDK start and stop, its version, and its own
 * log (outputs stdout and file, severity letters e w i d t, a format per output, file rollup).
 * No entry point needs privito_aphy_init first: on Linux x64 the project calls ACMP and app
 * transport functions without starting the SDK (APhySdk.Init runs on Windows and Linux-ARM only). */
#include "aphy.h"

#include <pthread.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/time.h>
#include <time.h>

#define LOG_STDOUT 0
#define LOG_FILE 1
#define DEFAULT_FORMAT "%date %-5level [aphy] %message%newline"

struct aphy_sdk_version { /* APhySdkVersion */
    uint16_t major, minor, patch;
    const char *label1, *label2, *stamp, *version_string;
};

static pthread_mutex_t log_lock = PTHREAD_MUTEX_INITIALIZER;
static char severities[2][8] = {"ew", ""};
static char *formats[2];
static char *file_name;
static uint32_t rollup_limit_kb;
static uint16_t rollup_count;
static int started;
int sdk_nonblocking;

static void set_text(char **field, const char *value)
{
    free(*field);
    *field = value ? strdup(value) : NULL;
}

static void set_severities(int output, const char *letters)
{
    int n = 0;
    for (const char *c = letters ? letters : ""; *c && n < 5; c++)
        if (strchr("ewidt", *c) && !memchr(severities[output], *c, n))
            severities[output][n++] = *c;
    severities[output][n] = 0;
}

API void logging_init_defaults(const char *filename)
{
    pthread_mutex_lock(&log_lock);
    strcpy(severities[LOG_STDOUT], "ew");
    strcpy(severities[LOG_FILE], "ewi");
    set_text(&formats[LOG_STDOUT], NULL);
    set_text(&formats[LOG_FILE], NULL);
    set_text(&file_name, filename);
    rollup_limit_kb = 0;
    rollup_count = 0;
    pthread_mutex_unlock(&log_lock);
}

/* The name is copied: the caller's string lives only for the call. */
API void logging_set_filename_ptr(const char *filename)
{
    pthread_mutex_lock(&log_lock);
    set_text(&file_name, filename);
    pthread_mutex_unlock(&log_lock);
}

/* outputs: LogOutputFlagEnum bits, STDOUT 1 and FILE 2 */
API void logging_set_severity(uint8_t outputs, const char *letters)
{
    pthread_mutex_lock(&log_lock);
    for (int output = LOG_STDOUT; output <= LOG_FILE; output++)
        if (outputs & (1 << output))
            set_severities(output, letters);
    pthread_mutex_unlock(&log_lock);
}

API void logging_set_rollup(uint32_t size_limit_kb, uint16_t count)
{
    pthread_mutex_lock(&log_lock);
    rollup_limit_kb = size_limit_kb;
    rollup_count = count;
    pthread_mutex_unlock(&log_lock);
}

/* output: LogOutputIdEnum, STDOUT 0 and FILE 1. The format takes %date, %level, %message and
 * %newline (or %d, %p, %m, %n), each with an optional width such as %-5level, and %%. */
API int32_t logging_set_format(uint8_t output, const char *format)
{
    if (output > LOG_FILE || !format)
        return 0;
    pthread_mutex_lock(&log_lock);
    set_text(&formats[output], format);
    pthread_mutex_unlock(&log_lock);
    return 1;
}

static void format_line(const char *format, char severity, const char *message, char *out, size_t size)
{
    static const char *levels = "ewidt", *names[] = {"ERROR", "WARN", "INFO", "DEBUG", "TRACE"};
    struct timeval tv;
    struct tm tm;
    char date[32], token[16];
    gettimeofday(&tv, NULL);
    localtime_r(&tv.tv_sec, &tm);
    size_t d = strftime(date, sizeof(date), "%Y-%m-%d %H:%M:%S", &tm);
    snprintf(date + d, sizeof(date) - d, ".%03ld", (long)(tv.tv_usec / 1000));

    size_t n = 0;
    out[0] = 0;
    for (const char *c = format; *c && n + 1 < size;) {
        if (*c != '%' || c[1] == '%') {
            out[n++] = *c;
            c += *c == '%' ? 2 : 1;
            out[n] = 0;
            continue;
        }
        const char *start = c++;
        int left = *c == '-', width = 0, length = 0;
        c += left;
        while (*c >= '0' && *c <= '9')
            width = width * 10 + (*c++ - '0');
        while (c[length] >= 'a' && c[length] <= 'z' && length < 15)
            length++;
        snprintf(token, sizeof(token), "%.*s", length, c);
        c += length;
        const char *value = !strcmp(token, "date") || !strcmp(token, "d")      ? date
                            : !strcmp(token, "level") || !strcmp(token, "p")   ? names[strchr(levels, severity) - levels]
                            : !strcmp(token, "message") || !strcmp(token, "m") ? message
                            : !strcmp(token, "newline") || !strcmp(token, "n") ? "\n"
                                                                               : NULL;
        if (value)
            n += (size_t)snprintf(out + n, size - n, left ? "%-*s" : "%*s", width, value);
        else
            n += (size_t)snprintf(out + n, size - n, "%.*s", (int)(c - start), start);
        if (n >= size)
            n = size - 1;
    }
}

static void rollup(void)
{
    struct stat st;
    char from[4096], to[4096];
    if (!rollup_limit_kb || stat(file_name, &st) != 0 || st.st_size < (off_t)rollup_limit_kb * 1024)
        return;
    for (int i = rollup_count - 1; i >= 1; i--) {
        snprintf(from, sizeof(from), "%s.%d", file_name, i);
        snprintf(to, sizeof(to), "%s.%d", file_name, i + 1);
        rename(from, to);
    }
    snprintf(to, sizeof(to), "%s.1", file_name);
    if (rollup_count)
        rename(file_name, to);
    else
        remove(file_name);
}

void sdk_log(char severity, const char *format, ...)
{
    char message[1024], line[1400];
    va_list args;
    va_start(args, format);
    vsnprintf(message, sizeof(message), format, args);
    va_end(args);
    pthread_mutex_lock(&log_lock);
    for (int output = LOG_STDOUT; output <= LOG_FILE; output++) {
        if (!strchr(severities[output], severity) || (output == LOG_FILE && !file_name))
            continue;
        format_line(formats[output] ? formats[output] : DEFAULT_FORMAT, severity, message, line, sizeof(line));
        if (output == LOG_STDOUT) {
            fputs(line, stdout);
            fflush(stdout);
            continue;
        }
        rollup();
        FILE *f = fopen(file_name, "a");
        if (f) {
            fputs(line, f);
            fclose(f);
        }
    }
    pthread_mutex_unlock(&log_lock);
}

API int32_t privito_aphy_init(int32_t non_blocking_app_transport_mode)
{
    sdk_nonblocking = non_blocking_app_transport_mode != 0;
    started = 1;
    sdk_log('i', "APhy SDK stand-in started (%s app transport).", sdk_nonblocking ? "non-blocking" : "blocking");
    return 1;
}

API int32_t privito_aphy_destroy(void)
{
    lib_lock();
    acmp_release_all();
    app_release_all();
    lib_unlock();
    int was_started = started;
    started = 0;
    sdk_log('i', "APhy SDK stand-in stopped.");
    return was_started;
}

API struct aphy_sdk_version aphy_sdk_version(void)
{
    struct aphy_sdk_version v = {1, 0, 0, "stand-in", "", __DATE__, "1.0.0 stand-in"};
    return v;
}
