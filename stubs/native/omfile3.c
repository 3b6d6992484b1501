/* Stand-in for OMFile3.dll, the AAC encoder library behind AacEncoderNative (not to be had here).
 * It offers the five functions as the declarations give them, the configuration passed by value,
 * and encodes 16-bit PCM through libavcodec's AAC encoder: one frame of 1024 samples a channel a
 * call, given back with an ADTS header. */
#include <stdlib.h>
#include <string.h>
#include <libavcodec/avcodec.h>
#include <libavutil/log.h>

typedef struct {
    unsigned int mpegVersion, aacObjectType, bitRate, bandWidth, outputFormat, inputFormat;
} faacEncConfiguration;

typedef struct {
    faacEncConfiguration config;
    unsigned int sampleRate, channels;
    AVCodecContext *ctx;
    AVFrame *frame;
    AVPacket *packet;
    int flushing;
} Encoder;

void *faacEncOpen(unsigned int sampleRate, unsigned int channels, unsigned int *inputSamples, unsigned int *maxOutputBytes)
{
    av_log_set_level(AV_LOG_ERROR);
    const AVCodec *codec = avcodec_find_encoder(AV_CODEC_ID_AAC);
    if (!codec || channels < 1 || channels > 2)
        return NULL;
    Encoder *e = calloc(1, sizeof(Encoder));
    e->sampleRate = sampleRate;
    e->channels = channels;
    e->config.aacObjectType = 2;
    e->config.bitRate = 64000;
    e->config.inputFormat = 1;
    *inputSamples = 1024 * channels;
    *maxOutputBytes = 6144 / 8 * channels + 7;
    return e;
}

faacEncConfiguration faacEncGetCurrentConfiguration(void *handle)
{
    return ((Encoder *)handle)->config;
}

int faacEncSetConfiguration(void *handle, faacEncConfiguration config)
{
    Encoder *e = handle;
    if (config.inputFormat != 1 || config.aacObjectType != 2 || config.outputFormat != 1 || e->ctx)
        return 0;
    e->config = config;
    return 1;
}

static int open_codec(Encoder *e)
{
    e->ctx = avcodec_alloc_context3(avcodec_find_encoder(AV_CODEC_ID_AAC));
    e->ctx->sample_rate = e->sampleRate;
    av_channel_layout_default(&e->ctx->ch_layout, e->channels);
    e->ctx->sample_fmt = AV_SAMPLE_FMT_FLTP;
    e->ctx->bit_rate = (int64_t)e->config.bitRate * e->channels;
    e->ctx->cutoff = e->config.bandWidth;
    e->ctx->profile = FF_PROFILE_AAC_LOW;
    if (avcodec_open2(e->ctx, NULL, NULL) < 0)
        return -1;
    e->frame = av_frame_alloc();
    e->packet = av_packet_alloc();
    return 0;
}

/* sampleCount counts the samples of all channels; 0 asks for what the encoder still holds. */
int faacEncEncode(void *handle, const unsigned char *input, unsigned int sampleCount, unsigned char *output, unsigned int outputSize)
{
    Encoder *e = handle;
    if (!e->ctx && open_codec(e) < 0)
        return -1;
    if (sampleCount > 0) {
        int n = sampleCount / e->channels;
        e->frame->nb_samples = n;
        e->frame->format = AV_SAMPLE_FMT_FLTP;
        av_channel_layout_copy(&e->frame->ch_layout, &e->ctx->ch_layout);
        e->frame->sample_rate = e->sampleRate;
        if (av_frame_get_buffer(e->frame, 0) < 0)
            return -1;
        const short *pcm = (const short *)input;
        for (int c = 0; c < (int)e->channels; c++) {
            float *plane = (float *)e->frame->extended_data[c];
            for (int i = 0; i < n; i++)
                plane[i] = pcm[i * e->channels + c] / 32768.0f;
        }
        int sent = avcodec_send_frame(e->ctx, e->frame);
        av_frame_unref(e->frame);
        if (sent < 0)
            return -1;
    } else if (!e->flushing) {
        e->flushing = 1;
        avcodec_send_frame(e->ctx, NULL);
    }
    int got = avcodec_receive_packet(e->ctx, e->packet);
    if (got == AVERROR(EAGAIN) || got == AVERROR_EOF)
        return 0;
    if (got < 0)
        return -1;
    int length = e->packet->size + 7;
    if ((unsigned int)length > outputSize) {
        av_packet_unref(e->packet);
        return -1;
    }
    static const int rates[] = {96000, 88200, 64000, 48000, 44100, 32000, 24000, 22050, 16000, 12000, 11025, 8000, 7350};
    int index = 0;
    while (index < 12 && rates[index] != (int)e->sampleRate)
        index++;
    output[0] = 0xFF;
    output[1] = 0xF1;
    output[2] = ((e->config.aacObjectType - 1) << 6) | (index << 2) | (e->channels >> 2);
    output[3] = ((e->channels & 3) << 6) | (length >> 11);
    output[4] = (length >> 3) & 0xFF;
    output[5] = ((length & 7) << 5) | 0x1F;
    output[6] = 0xFC;
    memcpy(output + 7, e->packet->data, e->packet->size);
    av_packet_unref(e->packet);
    return length;
}

int faacEncClose(void *handle)
{
    Encoder *e = handle;
    avcodec_free_context(&e->ctx);
    av_frame_free(&e->frame);
    av_packet_free(&e->packet);
    free(e);
    return 0;
}
