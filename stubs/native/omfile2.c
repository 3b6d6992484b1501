/* Stand-in for OMFile2.dll, the MP4 writer library behind Mp4Native (not to be had here).
 * It offers the functions as the declarations give them (C# bool as a 4-byte int) and muxes through
 * libavformat: an H.264 track from its SPS, PPS and length-prefixed samples, audio tracks of type
 * 0x40 (AAC, with its ES configuration) and 0x6B (MP3). The header is written once every track has
 * a sample (or at close); samples that come before it are held in order. */
#include <stdlib.h>
#include <string.h>
#include <libavformat/avformat.h>

#define MAX_TRACKS 4

typedef struct Held { AVPacket *packet; struct Held *next; } Held;

typedef struct {
    AVStream *stream;
    unsigned int timeScale;
    int64_t dts;
    int hasSample;
    unsigned char sps[256], pps[256];
    int spsLength, ppsLength;
} Track;

typedef struct {
    AVFormatContext *oc;
    Track tracks[MAX_TRACKS];
    int trackCount;
    int headerWritten;
    Held *held, *last;
} File;

void *MP4CreateEx(const char *fileName, unsigned int flags, int addFtyp, int addIods, const char *majorBrand,
                  unsigned int minorVersion, char **compatibleBrands, unsigned int compatibleBrandCount)
{
    av_log_set_level(AV_LOG_ERROR);
    File *f = calloc(1, sizeof(File));
    if (avformat_alloc_output_context2(&f->oc, NULL, "mp4", fileName) < 0 || avio_open(&f->oc->pb, fileName, AVIO_FLAG_WRITE) < 0) {
        avformat_free_context(f->oc);
        free(f);
        return NULL;
    }
    return f;
}

int MP4SetTimeScale(void *file, unsigned int timeScale)
{
    return 1;
}

static Track *add_track(File *f, enum AVMediaType type, enum AVCodecID codec, unsigned int timeScale)
{
    if (f->headerWritten || f->trackCount == MAX_TRACKS)
        return NULL;
    Track *t = &f->tracks[f->trackCount++];
    t->stream = avformat_new_stream(f->oc, NULL);
    t->stream->codecpar->codec_type = type;
    t->stream->codecpar->codec_id = codec;
    t->stream->time_base = (AVRational){1, timeScale};
    t->timeScale = timeScale;
    return t;
}

static Track *track_of(void *file, unsigned int trackId)
{
    File *f = file;
    return trackId >= 1 && (int)trackId <= f->trackCount ? &f->tracks[trackId - 1] : NULL;
}

unsigned int MP4AddH264VideoTrack(void *file, unsigned int timeScale, unsigned long long sampleDuration, unsigned short width,
                                  unsigned short height, unsigned char profile, unsigned char compatibility, unsigned char level,
                                  unsigned char lengthSizeMinusOne)
{
    File *f = file;
    Track *t = add_track(f, AVMEDIA_TYPE_VIDEO, AV_CODEC_ID_H264, timeScale);
    if (!t)
        return 0;
    t->stream->codecpar->width = width;
    t->stream->codecpar->height = height;
    t->stream->codecpar->profile = profile;
    t->stream->codecpar->level = level;
    return f->trackCount;
}

void MP4SetVideoProfileLevel(void *file, unsigned char level) {}
void MP4SetAudioProfileLevel(void *file, unsigned char level) {}

/* The avcC record from the track's SPS and PPS. */
static void set_avcc(Track *t)
{
    if (!t->spsLength || !t->ppsLength)
        return;
    int size = 11 + t->spsLength + t->ppsLength;
    AVCodecParameters *par = t->stream->codecpar;
    av_freep(&par->extradata);
    par->extradata = av_mallocz(size + AV_INPUT_BUFFER_PADDING_SIZE);
    par->extradata_size = size;
    unsigned char *p = par->extradata;
    *p++ = 1;
    *p++ = t->sps[1];
    *p++ = t->sps[2];
    *p++ = t->sps[3];
    *p++ = 0xFF;
    *p++ = 0xE1;
    *p++ = t->spsLength >> 8;
    *p++ = t->spsLength & 0xFF;
    memcpy(p, t->sps, t->spsLength);
    p += t->spsLength;
    *p++ = 1;
    *p++ = t->ppsLength >> 8;
    *p++ = t->ppsLength & 0xFF;
    memcpy(p, t->pps, t->ppsLength);
}

void MP4AddH264SequenceParameterSet(void *file, unsigned int trackId, const unsigned char *data, unsigned short length)
{
    Track *t = track_of(file, trackId);
    if (!t || length > sizeof t->sps)
        return;
    memcpy(t->sps, data, length);
    t->spsLength = length;
    set_avcc(t);
}

void MP4AddH264PictureParameterSet(void *file, unsigned int trackId, const unsigned char *data, unsigned short length)
{
    Track *t = track_of(file, trackId);
    if (!t || length > sizeof t->pps)
        return;
    memcpy(t->pps, data, length);
    t->ppsLength = length;
    set_avcc(t);
}

unsigned int MP4AddAudioTrack(void *file, unsigned int timeScale, unsigned long long sampleDuration, unsigned char audioType)
{
    File *f = file;
    Track *t = add_track(f, AVMEDIA_TYPE_AUDIO, audioType == 0x6B ? AV_CODEC_ID_MP3 : AV_CODEC_ID_AAC, timeScale);
    if (!t || (audioType != 0x40 && audioType != 0x6B))
        return 0;
    t->stream->codecpar->sample_rate = timeScale;
    t->stream->codecpar->frame_size = sampleDuration;
    return f->trackCount;
}

/* AAC: the AudioSpecificConfig, whose channel configuration gives the channel count. */
int MP4SetTrackESConfiguration(void *file, unsigned int trackId, const unsigned char *config, unsigned int configSize)
{
    Track *t = track_of(file, trackId);
    if (!t || configSize < 2)
        return 0;
    AVCodecParameters *par = t->stream->codecpar;
    av_freep(&par->extradata);
    par->extradata = av_mallocz(configSize + AV_INPUT_BUFFER_PADDING_SIZE);
    memcpy(par->extradata, config, configSize);
    par->extradata_size = configSize;
    av_channel_layout_default(&par->ch_layout, (config[1] >> 3) & 0x0F);
    return 1;
}

static int write_packet(File *f, AVPacket *packet, int index)
{
    av_packet_rescale_ts(packet, (AVRational){1, f->tracks[index].timeScale}, f->tracks[index].stream->time_base);
    return av_write_frame(f->oc, packet);
}

static int write_header(File *f)
{
    for (int i = 0; i < f->trackCount; i++) {
        AVCodecParameters *par = f->tracks[i].stream->codecpar;
        if (par->codec_type == AVMEDIA_TYPE_AUDIO && par->ch_layout.nb_channels == 0)
            av_channel_layout_default(&par->ch_layout, 2);
    }
    f->headerWritten = 1;
    if (avformat_write_header(f->oc, NULL) < 0)
        return -1;
    int result = 0;
    while (f->held) {
        Held *h = f->held;
        f->held = h->next;
        if (write_packet(f, h->packet, h->packet->stream_index) < 0)
            result = -1;
        av_packet_free(&h->packet);
        free(h);
    }
    return result;
}

int MP4WriteSample(void *file, unsigned int trackId, const unsigned char *data, unsigned int length,
                   unsigned long long duration, unsigned long long renderingOffset, int isSyncSample)
{
    File *f = file;
    Track *t = track_of(file, trackId);
    if (!t || length == 0)
        return 0;
    AVCodecParameters *par = t->stream->codecpar;
    if (par->codec_id == AV_CODEC_ID_MP3 && !t->hasSample && length > 3)
        av_channel_layout_default(&par->ch_layout, (data[3] >> 6) == 3 ? 1 : 2);
    AVPacket *packet = av_packet_alloc();
    av_new_packet(packet, length);
    memcpy(packet->data, data, length);
    packet->stream_index = trackId - 1;
    packet->dts = t->dts;
    packet->pts = t->dts + (int64_t)renderingOffset;
    packet->duration = duration;
    if (isSyncSample)
        packet->flags |= AV_PKT_FLAG_KEY;
    t->dts += duration;
    t->hasSample = 1;
    if (!f->headerWritten) {
        Held *h = calloc(1, sizeof(Held));
        h->packet = packet;
        if (f->last)
            f->last->next = h;
        else
            f->held = h;
        f->last = h;
        for (int i = 0; i < f->trackCount; i++)
            if (!f->tracks[i].hasSample)
                return 1;
        return write_header(f) == 0;
    }
    int result = write_packet(f, packet, packet->stream_index);
    av_packet_free(&packet);
    return result == 0;
}

void MP4Close(void *file, unsigned int flags)
{
    File *f = file;
    if (!f->headerWritten)
        write_header(f);
    av_write_trailer(f->oc);
    avio_closep(&f->oc->pb);
    avformat_free_context(f->oc);
    free(f);
}
