/* Stand-in for winmm.dll, the Windows multimedia devices, for NAudio's WaveIn/WaveOut (function
 * callbacks) and MidiIn.cs's MidiNativeMethods:
 *  - wave in: a microphone that reads raw 16-bit PCM from the file named by WINMM_WAVEIN_FILE
 *    (none set: no device), filling the queued buffers in real time;
 *  - wave out: a speaker that plays each written buffer in real time, appending its bytes to the
 *    file named by WINMM_WAVEOUT_FILE (none set: plays to nowhere);
 *  - MIDI in: one keyboard replaying the messages of WINMM_MIDIIN_FILE (a message a line, in hex,
 *    with an optional millisecond time after it).
 * Callbacks come from the device's own thread, as winmm makes them; none comes after close. */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define MMSYSERR_NOERROR 0
#define MMSYSERR_BADDEVICEID 2
#define MMSYSERR_INVALHANDLE 5
#define WHDR_DONE 1
#define WHDR_PREPARED 2
#define WHDR_INQUEUE 0x10
#define WIM_OPEN 0x3BE
#define WIM_CLOSE 0x3BF
#define WIM_DATA 0x3C0
#define WOM_OPEN 0x3BB
#define WOM_CLOSE 0x3BC
#define WOM_DONE 0x3BD
#define MIM_OPEN 0x3C1
#define MIM_CLOSE 0x3C2
#define MIM_DATA 0x3C3

typedef struct WaveHdr {
    char *data;
    uint32_t bufferLength, bytesRecorded;
    uintptr_t user;
    uint32_t flags, loops;
    struct WaveHdr *next;
    uintptr_t reserved;
} WaveHdr;

#pragma pack(push, 1)
typedef struct { uint16_t formatTag, channels; uint32_t samplesPerSec, avgBytesPerSec; uint16_t blockAlign, bitsPerSample, size; } WaveFormatEx;
#pragma pack(pop)

typedef void (*Callback)(void *handle, uint32_t message, uintptr_t instance, uintptr_t param1, uintptr_t param2);

typedef struct {
    pthread_mutex_t lock;
    pthread_cond_t changed;
    pthread_t thread;
    int hasThread, running, closing;
    Callback callback;
    uintptr_t instance;
    WaveHdr *queue[256];
    int count;
    FILE *file;
    uint32_t bytesPerSec, deviceId;
    struct timespec started;
} Device;

static void sleep_ms(double ms)
{
    struct timespec t = {(time_t)(ms / 1000), (long)((ms - (time_t)(ms / 1000) * 1000) * 1e6)};
    nanosleep(&t, NULL);
}

static double elapsed_ms(const struct timespec *since)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    return (now.tv_sec - since->tv_sec) * 1000.0 + (now.tv_nsec - since->tv_nsec) / 1e6;
}

static Device *device_new(Callback callback, uintptr_t instance, FILE *file, const WaveFormatEx *format)
{
    Device *d = calloc(1, sizeof(Device));
    pthread_mutex_init(&d->lock, NULL);
    pthread_cond_init(&d->changed, NULL);
    d->callback = callback;
    d->instance = instance;
    d->file = file;
    d->bytesPerSec = format ? format->avgBytesPerSec : 0;
    return d;
}

/* Takes the first queued buffer off the queue (the lock held). */
static WaveHdr *dequeue(Device *d)
{
    WaveHdr *h = d->queue[0];
    memmove(d->queue, d->queue + 1, (--d->count) * sizeof(WaveHdr *));
    return h;
}

static void done(Device *d, WaveHdr *h, uint32_t message)
{
    h->flags = (h->flags & ~WHDR_INQUEUE) | WHDR_DONE;
    if (d->callback)
        d->callback(d, message, d->instance, (uintptr_t)h, 0);
}

/* Hands every queued buffer back, the lock not held. */
static void return_all(Device *d, uint32_t message)
{
    pthread_mutex_lock(&d->lock);
    while (d->count > 0) {
        WaveHdr *h = dequeue(d);
        pthread_mutex_unlock(&d->lock);
        done(d, h, message);
        pthread_mutex_lock(&d->lock);
    }
    pthread_mutex_unlock(&d->lock);
}

static void stop_thread(Device *d)
{
    pthread_mutex_lock(&d->lock);
    d->running = 0;
    pthread_cond_broadcast(&d->changed);
    pthread_mutex_unlock(&d->lock);
    if (d->hasThread && !pthread_equal(d->thread, pthread_self()))
        pthread_join(d->thread, NULL);
    d->hasThread = 0;
}

static void device_free(Device *d, uint32_t closeMessage)
{
    stop_thread(d);
    if (d->callback)
        d->callback(d, closeMessage, d->instance, 0, 0);
    if (d->file)
        fclose(d->file);
    free(d);
}

static int enqueue(Device *d, WaveHdr *h)
{
    pthread_mutex_lock(&d->lock);
    if (d->count == 256) {
        pthread_mutex_unlock(&d->lock);
        return 7;
    }
    h->flags = (h->flags & ~WHDR_DONE) | WHDR_INQUEUE;
    h->bytesRecorded = 0;
    d->queue[d->count++] = h;
    pthread_cond_broadcast(&d->changed);
    pthread_mutex_unlock(&d->lock);
    return MMSYSERR_NOERROR;
}

/* The device thread of wave in and wave out: the first queued buffer is taken after it would
 * have been recorded or played in real time, filled from the microphone's file or played into the
 * speaker's, and handed back done. A microphone whose file is used up hands back no more. */
static void *pace_queue(Device *d, int input)
{
    pthread_mutex_lock(&d->lock);
    while (d->running) {
        if (d->count == 0 || (input && (!d->file || feof(d->file)))) {
            pthread_cond_wait(&d->changed, &d->lock);
            continue;
        }
        WaveHdr *h = d->queue[0];
        pthread_mutex_unlock(&d->lock);
        sleep_ms(h->bufferLength * 1000.0 / d->bytesPerSec);
        pthread_mutex_lock(&d->lock);
        if (!d->running || d->count == 0 || d->queue[0] != h)
            continue;
        if (input) {
            h->bytesRecorded = fread(h->data, 1, h->bufferLength, d->file);
            if (h->bytesRecorded == 0)
                continue;
        } else if (d->file) {
            fwrite(h->data, 1, h->bufferLength, d->file);
            fflush(d->file);
        }
        dequeue(d);
        pthread_mutex_unlock(&d->lock);
        done(d, h, input ? WIM_DATA : WOM_DONE);
        pthread_mutex_lock(&d->lock);
    }
    pthread_mutex_unlock(&d->lock);
    return NULL;
}

/* ---- wave in ---- */

static void *wave_in_thread(void *arg) { return pace_queue(arg, 1); }

uint32_t waveInOpen(void **handle, uintptr_t deviceId, const WaveFormatEx *format, Callback callback, uintptr_t instance, uint32_t flags)
{
    const char *path = getenv("WINMM_WAVEIN_FILE");
    if (!path || (deviceId != 0 && deviceId != (uint32_t)-1))
        return MMSYSERR_BADDEVICEID;
    FILE *file = fopen(path, "rb");
    if (!file)
        return MMSYSERR_BADDEVICEID;
    Device *d = device_new(callback, instance, file, format);
    *handle = d;
    if (callback)
        callback(d, WIM_OPEN, instance, 0, 0);
    return MMSYSERR_NOERROR;
}

uint32_t waveInPrepareHeader(Device *d, WaveHdr *h, uint32_t size) { h->flags |= WHDR_PREPARED; return 0; }
uint32_t waveInUnprepareHeader(Device *d, WaveHdr *h, uint32_t size) { h->flags &= ~WHDR_PREPARED; return 0; }
uint32_t waveInAddBuffer(Device *d, WaveHdr *h, uint32_t size) { return d ? enqueue(d, h) : MMSYSERR_INVALHANDLE; }

uint32_t waveInStart(Device *d)
{
    pthread_mutex_lock(&d->lock);
    if (!d->running) {
        d->running = 1;
        d->hasThread = pthread_create(&d->thread, NULL, wave_in_thread, d) == 0;
    }
    pthread_mutex_unlock(&d->lock);
    return MMSYSERR_NOERROR;
}

uint32_t waveInStop(Device *d)
{
    stop_thread(d);
    return MMSYSERR_NOERROR;
}

uint32_t waveInReset(Device *d)
{
    stop_thread(d);
    return_all(d, WIM_DATA);
    return MMSYSERR_NOERROR;
}

uint32_t waveInClose(Device *d)
{
    device_free(d, WIM_CLOSE);
    return MMSYSERR_NOERROR;
}

/* ---- wave out ---- */

static void *wave_out_thread(void *arg) { return pace_queue(arg, 0); }

uint32_t waveOutOpen(void **handle, uintptr_t deviceId, const WaveFormatEx *format, Callback callback, uintptr_t instance, uint32_t flags)
{
    if (deviceId != 0 && deviceId != (uint32_t)-1)
        return MMSYSERR_BADDEVICEID;
    const char *path = getenv("WINMM_WAVEOUT_FILE");
    Device *d = device_new(callback, instance, path ? fopen(path, "ab") : NULL, format);
    *handle = d;
    d->running = 1;
    d->hasThread = pthread_create(&d->thread, NULL, wave_out_thread, d) == 0;
    if (callback)
        callback(d, WOM_OPEN, instance, 0, 0);
    return MMSYSERR_NOERROR;
}

uint32_t waveOutPrepareHeader(Device *d, WaveHdr *h, uint32_t size) { h->flags |= WHDR_PREPARED; return 0; }
uint32_t waveOutUnprepareHeader(Device *d, WaveHdr *h, uint32_t size) { h->flags &= ~WHDR_PREPARED; return 0; }
uint32_t waveOutWrite(Device *d, WaveHdr *h, uint32_t size) { return d ? enqueue(d, h) : MMSYSERR_INVALHANDLE; }

uint32_t waveOutReset(Device *d)
{
    return_all(d, WOM_DONE);
    return MMSYSERR_NOERROR;
}

uint32_t waveOutClose(Device *d)
{
    device_free(d, WOM_CLOSE);
    return MMSYSERR_NOERROR;
}

/* ---- MIDI in ---- */

uint32_t midiInGetNumDevs(void) { return 1; }

#pragma pack(push, 4)
typedef struct { uint16_t manufacturerId, productId; uint32_t driverVersion; char productName[32]; uint32_t support; } MidiInCaps;
#pragma pack(pop)

uint32_t midiInGetDevCaps(uintptr_t deviceId, MidiInCaps *caps, uint32_t size)
{
    if (deviceId != 0)
        return MMSYSERR_BADDEVICEID;
    memset(caps, 0, size < sizeof *caps ? size : sizeof *caps);
    caps->manufacturerId = 1;
    strncpy(caps->productName, "Stand-in MIDI keyboard", sizeof caps->productName - 1);
    return MMSYSERR_NOERROR;
}

static void *midi_in_thread(void *arg)
{
    Device *d = arg;
    char line[256];
    while (d->file && fgets(line, sizeof line, d->file)) {
        unsigned int message, at;
        int fields = sscanf(line, "%x %u", &message, &at);
        if (fields < 1)
            continue;
        if (fields == 2) {
            double wait = at - elapsed_ms(&d->started);
            if (wait > 0)
                sleep_ms(wait);
        }
        pthread_mutex_lock(&d->lock);
        int running = d->running;
        pthread_mutex_unlock(&d->lock);
        if (!running)
            break;
        d->callback(d, MIM_DATA, d->instance, message, (uintptr_t)elapsed_ms(&d->started));
    }
    return NULL;
}

uint32_t midiInOpen(void **handle, uintptr_t deviceId, Callback callback, uintptr_t instance, uint32_t flags)
{
    if (deviceId != 0)
        return MMSYSERR_BADDEVICEID;
    *handle = device_new(callback, instance, NULL, NULL);
    ((Device *)*handle)->deviceId = deviceId;
    if (callback)
        callback(*handle, MIM_OPEN, instance, 0, 0);
    return MMSYSERR_NOERROR;
}

uint32_t midiInStart(Device *d)
{
    const char *path = getenv("WINMM_MIDIIN_FILE");
    stop_thread(d);
    if (d->file)
        fclose(d->file);
    d->file = path ? fopen(path, "r") : NULL;
    clock_gettime(CLOCK_MONOTONIC, &d->started);
    d->running = 1;
    d->hasThread = pthread_create(&d->thread, NULL, midi_in_thread, d) == 0;
    return MMSYSERR_NOERROR;
}

uint32_t midiInStop(Device *d) { stop_thread(d); return MMSYSERR_NOERROR; }
uint32_t midiInReset(Device *d) { stop_thread(d); return MMSYSERR_NOERROR; }
uint32_t midiInGetID(Device *d, uint32_t *deviceId)
{
    if (d == NULL)
        return MMSYSERR_INVALHANDLE;
    *deviceId = d->deviceId;
    return MMSYSERR_NOERROR;
}

uint32_t midiInClose(Device *d) { device_free(d, MIM_CLOSE); return MMSYSERR_NOERROR; }
