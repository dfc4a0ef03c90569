/*
 * Stand-in for the watchdog device and its Windows driver: a plain model that lets the
 * Advantech.Win32.Driver library run here, not the hardware. It exports the three kernel32
 * calls the library makes (CreateFile, DeviceIoControl, CloseHandle), is loaded with LD_PRELOAD
 * by stubs/run.sh, and answers the control codes of MultiLevelWatchdog (0xF10 to 0xF1A) and
 * Watchdog (0x800 to 0x80A) from the state that earlier calls set. The state lives as long as
 * the process, across handles, as a board's watchdog does.
 * Settings: WDT_TYPE, the chip type reported (a WatchdogType name, SYSTEM_LEVEL when unset,
 * "none" for a board with no device); WDT_ALARM_MS, how long an enabled watchdog may go
 * without a strobe before the alarm is raised (5000 when unset).
 */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define ERROR_INVALID_FUNCTION     1
#define ERROR_FILE_NOT_FOUND       2
#define ERROR_TOO_MANY_OPEN_FILES  4
#define ERROR_INVALID_HANDLE       6
#define ERROR_NOT_READY           21
#define ERROR_NOT_SUPPORTED       50
#define ERROR_INVALID_PARAMETER   87
#define ERROR_INSUFFICIENT_BUFFER 122

#define CODE(function) ((0x9C40u << 16) | ((function) << 2))
#define FIRST_HANDLE 0x1000
#define MAX_HANDLES  4096
#define ICH_FIRST    5

/* MLWatchdogStatus, laid out as the library marshals it. */
typedef struct {
    uint8_t  enabled, reboot;
    uint16_t alarm;
    void    *event;
    uint8_t  do_enabled;
} status_t;

static const char *types[] = { "SYSTEM_LEVEL", "NONPCI_TYPE", "PCI_TYPE", "Super_IO_1_TYPE",
    "Super_IO_2_TYPE", "INTEL_ICH_TYPE1", "INTEL_ICH_TYPE2", "INTEL_ICH_TYPE3",
    "INTEL_ICH_TYPE4", "INTEL_ICH_TYPE5", "INTEL_ICH_TYPE6", "INTEL_ICH_TYPE7" };

static struct {
    status_t st;
    uint32_t type, mode, span, free_value;
    long long alarm_ms, last_strobe;
    char open[MAX_HANDLES];
} dev = { .span = 1, .free_value = 30 };

static const uint32_t free_min = 1, free_max = 255;

static long long now_ms(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec * 1000LL + ts.tv_nsec / 1000000;
}

static int fail(int error)
{
    errno = error;
    return 0;
}

static uint32_t span_count(void)
{
    return dev.type == 0 ? 2 : dev.type == 2 ? 14 : 6;
}

void *CreateFile(const char *name, uint32_t access, uint32_t share, void *security,
                 uint32_t disposition, uint32_t flags, void *template_file)
{
    const char *type = getenv("WDT_TYPE"), *alarm = getenv("WDT_ALARM_MS");
    uint32_t t = 0;
    int h;

    if (type)
        while (t < sizeof types / sizeof *types && strcmp(types[t], type) != 0)
            t++;
    if (strcmp(name, "\\\\.\\AdvWatchdog") != 0 || t == sizeof types / sizeof *types) {
        errno = ERROR_FILE_NOT_FOUND;
        return (void *)-1;
    }
    for (h = 0; h < MAX_HANDLES && dev.open[h]; h++)
        ;
    if (h == MAX_HANDLES) {
        errno = ERROR_TOO_MANY_OPEN_FILES;
        return (void *)-1;
    }
    dev.open[h] = 1;
    dev.type = t;
    dev.alarm_ms = alarm ? atoll(alarm) : 5000;
    return (void *)(intptr_t)(FIRST_HANDLE + h);
}

static char *slot(void *handle)
{
    intptr_t h = (intptr_t)handle - FIRST_HANDLE;
    return h >= 0 && h < MAX_HANDLES && dev.open[h] ? &dev.open[h] : NULL;
}

int CloseHandle(void *handle)
{
    char *open = slot(handle);

    if (!open)
        return fail(ERROR_INVALID_HANDLE);
    *open = 0;
    return 1;
}

#define NEED_IN(size)  if (!in || in_size < (size)) return fail(ERROR_INSUFFICIENT_BUFFER)
#define NEED_OUT(size) if (!out || out_size < (size)) return fail(ERROR_INSUFFICIENT_BUFFER); *returned = (size)
#define ICH_ONLY()     if (dev.type < ICH_FIRST) return fail(ERROR_NOT_SUPPORTED)

int DeviceIoControl(void *handle, uint32_t code, void *in, uint32_t in_size, void *out,
                    uint32_t out_size, uint32_t *returned, void *overlapped)
{
    const status_t *sent = in;
    uint32_t *word_in = in, *word_out = out;

    if (!slot(handle))
        return fail(ERROR_INVALID_HANDLE);
    *returned = 0;
    if (dev.st.enabled && now_ms() - dev.last_strobe > dev.alarm_ms)
        dev.st.alarm = 1;

    switch (code) {
    case CODE(0xF10): case CODE(0x800):             /* enable */
        dev.st.enabled = 1;
        dev.last_strobe = now_ms();
        break;
    case CODE(0xF11): case CODE(0x801):             /* disable, which also cancels a reboot */
        dev.st.enabled = 0;
        dev.st.reboot = 0;
        break;
    case CODE(0xF12):                               /* configuration */
        NEED_IN(sizeof(status_t));
        dev.st.event = sent->event;
        dev.st.do_enabled = sent->do_enabled != 0;
        break;
    case CODE(0xF14): case CODE(0x802):             /* strobe */
        dev.last_strobe = now_ms();
        break;
    case CODE(0xF15): case CODE(0x803):             /* reboot once the span runs out */
        if (!dev.st.enabled)
            return fail(ERROR_NOT_READY);
        dev.st.reboot = 1;
        break;
    case CODE(0xF13): case CODE(0xF16): case CODE(0xF18):   /* status, reboot info, alarm */
        break;
    case CODE(0xF17):                               /* digital output */
        NEED_IN(sizeof(status_t));
        dev.st.do_enabled = sent->do_enabled != 0;
        break;
    case CODE(0xF19):                               /* clear alarm */
        dev.st.alarm = 0;
        dev.last_strobe = now_ms();
        break;
    case CODE(0xF1A):                               /* interrupt event */
        NEED_IN(sizeof(status_t));
        dev.st.event = sent->event;
        break;
    case CODE(0x804):
        NEED_OUT(4);
        *word_out = dev.st.enabled;
        return 1;
    case CODE(0x805):
        NEED_IN(4);
        if (*word_in > 1)
            return fail(ERROR_INVALID_PARAMETER);
        dev.mode = *word_in;
        return 1;
    case CODE(0x806):
        NEED_OUT(4);
        *word_out = dev.mode;
        return 1;
    case CODE(0x807):
        NEED_OUT(4);
        *word_out = dev.type;
        return 1;
    case CODE(0x808):
        NEED_IN(4);
        if (*word_in < 1 || *word_in > span_count())
            return fail(ERROR_INVALID_PARAMETER);
        dev.span = *word_in;
        return 1;
    case CODE(0x809):                               /* free timeout: 0 max, 1 min, 2 value */
        ICH_ONLY();
        NEED_IN(4);
        NEED_OUT(4);
        if (*word_in > 2)
            return fail(ERROR_INVALID_PARAMETER);
        *word_out = *word_in == 0 ? free_max : *word_in == 1 ? free_min : dev.free_value;
        return 1;
    case CODE(0x80A):
        ICH_ONLY();
        NEED_IN(8);
        if (word_in[0] != 2 || word_in[1] < free_min || word_in[1] > free_max)
            return fail(ERROR_INVALID_PARAMETER);
        dev.free_value = word_in[1];
        return 1;
    default:
        return fail(ERROR_INVALID_FUNCTION);
    }
    /* Multi-level codes hand back the status block wherever the caller gave room for one. */
    if (out && out_size >= sizeof(status_t)) {
        memcpy(out, &dev.st, sizeof(status_t));
        *returned = sizeof(status_t);
    }
    return 1;
}
