/*
 * Stand-in for the native iOS ad library of the VelneDor SDK, which the iOS app links into its
 * binary and src/VelneDor/Platforms/iOS/Externs.cs binds as "__Internal". It holds only the
 * functions that the game's ad path calls: core set-up, segment, native ad layout and the mix
 * view (feed) ad, plus two exports of its own for the start: TXADStandInStart and
 * TXADStandInPump.
 *
 * An ad keeps its client pointer and callbacks. Loading queues "loaded", or "failed" with a code
 * and a message when fill is off or TXADInit has not run. The queue is delivered only by
 * TXADStandInPump, which the start calls once a frame, so a failure handler that loads again is
 * answered a frame later instead of recursing. An ad is ready from its delivered "loaded" until it
 * is shown. Show and hide call the presented and dismissed callbacks at once. Every call prints
 * one line, through the start's line printer once TXADStandInStart has set one (else to standard
 * output).
 *
 * Marshalling as the managed side declares it: a C# bool is a 4-byte int; strings arrive as UTF-8
 * that the caller frees after the call, so whatever is kept is copied. No function here returns a
 * string.
 */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_NOT_INITIALIZED 1
#define ERROR_NO_FILL 2

/* The delegates of MixViewClient, called with the client pointer given at creation. */
typedef void (*TXADAdCallback)(void *client);
typedef void (*TXADAdErrorCallback)(void *client, int errorCode, const char *errorMessage);
/* The start's line printer. */
typedef void (*TXADStandInLogCallback)(const char *line);

enum ObjectKind
{
    SEGMENT,
    NATIVE_AD_LAYOUT,
    MIX_VIEW_AD
};

/* The start of every object handed to C#; TXADRelease drops one reference. */
typedef struct Object
{
    enum ObjectKind kind;
    int references;
    int id;
} Object;

typedef struct Segment
{
    Object object;
    char *channel;
} Segment;

typedef struct NativeAdLayout
{
    Object object;
    char *layout;
} NativeAdLayout;

typedef struct MixViewAd
{
    Object object;
    void *client;
    char *adUnitId;
    TXADAdCallback didReceiveAd;
    TXADAdErrorCallback didFailToReceiveAd;
    TXADAdCallback willPresentScreen;
    TXADAdCallback didDismissScreen;
    TXADAdCallback willLeaveApplication;
    NativeAdLayout *layout;
    int ready;
    int shown;
    int destroyed;
} MixViewAd;

/* A queued load answer; an error code of 0 means "loaded". The event holds a reference. */
typedef struct Event
{
    struct Event *next;
    MixViewAd *ad;
    int errorCode;
    const char *errorMessage;
} Event;

static int initialized;
static int fill = 1;
static int lastId;
static Segment *currentSegment;
static Event *queueHead;
static Event *queueTail;
static TXADStandInLogCallback logLine;

static void say(const char *format, ...)
{
    char line[512] = "[ios-ad] ";
    va_list args;
    va_start(args, format);
    vsnprintf(line + strlen(line), sizeof line - strlen(line), format, args);
    va_end(args);
    if (logLine != NULL)
    {
        logLine(line);
    }
    else
    {
        puts(line);
        fflush(stdout);
    }
}

static const char *text(const char *s)
{
    return s != NULL ? s : "(null)";
}

static const char *yesNo(int value)
{
    return value ? "true" : "false";
}

static char *copy(const char *s)
{
    size_t size;
    char *result;
    if (s == NULL)
    {
        return NULL;
    }

    size = strlen(s) + 1;
    result = malloc(size);
    memcpy(result, s, size);
    return result;
}

static void *create(enum ObjectKind kind, size_t size)
{
    Object *object = calloc(1, size);
    object->kind = kind;
    object->references = 1;
    object->id = ++lastId;
    return object;
}

static void retain(Object *object)
{
    if (object != NULL)
    {
        object->references++;
    }
}

static void release(Object *object)
{
    if (object == NULL || --object->references > 0)
    {
        return;
    }

    switch (object->kind)
    {
        case SEGMENT:
            free(((Segment *)object)->channel);
            break;
        case NATIVE_AD_LAYOUT:
            free(((NativeAdLayout *)object)->layout);
            break;
        case MIX_VIEW_AD:
            free(((MixViewAd *)object)->adUnitId);
            release((Object *)((MixViewAd *)object)->layout);
            break;
    }

    free(object);
}

static const char *kindName(const Object *object)
{
    switch (object->kind)
    {
        case SEGMENT:
            return "segment";
        case NATIVE_AD_LAYOUT:
            return "layout";
        default:
            return "ad";
    }
}

/* ---- stand-in exports for the start ---- */

/* A new run of the app: nothing queued, TXADInit not yet called; sets fill and the line printer. */
void TXADStandInStart(int value, TXADStandInLogCallback log)
{
    while (queueHead != NULL)
    {
        Event *next = queueHead->next;
        release(&queueHead->ad->object);
        free(queueHead);
        queueHead = next;
    }

    queueTail = NULL;
    initialized = 0;
    release((Object *)currentSegment);
    currentSegment = NULL;
    fill = value;
    logLine = log;
    say("TXADStandInStart fill=%s", yesNo(value));
}

void TXADStandInPump(void)
{
    /* Only what was queued before this pump; loads made by the callbacks wait for the next. */
    Event *event = queueHead;
    queueHead = NULL;
    queueTail = NULL;

    while (event != NULL)
    {
        Event *next = event->next;
        MixViewAd *ad = event->ad;

        if (ad->destroyed)
        {
            say("pump ad#%d placement=%s: destroyed, answer dropped", ad->object.id, text(ad->adUnitId));
        }
        else if (event->errorCode == 0)
        {
            ad->ready = 1;
            say("pump ad#%d placement=%s: loaded", ad->object.id, text(ad->adUnitId));
            if (ad->didReceiveAd != NULL)
            {
                ad->didReceiveAd(ad->client);
            }
        }
        else
        {
            ad->ready = 0;
            say("pump ad#%d placement=%s: failed code=%d message=%s", ad->object.id, text(ad->adUnitId),
                event->errorCode, event->errorMessage);
            if (ad->didFailToReceiveAd != NULL)
            {
                ad->didFailToReceiveAd(ad->client, event->errorCode, event->errorMessage);
            }
        }

        release(&ad->object);
        free(event);
        event = next;
    }
}

/* ---- core ---- */

void TXADRelease(void *pointer)
{
    Object *object = pointer;
    if (object == NULL)
    {
        say("TXADRelease null");
        return;
    }

    say("TXADRelease %s#%d", kindName(object), object->id);
    release(object);
}

void TXADInit(const char *appId)
{
    initialized = 1;
    say("TXADInit appId=%s", text(appId));
}

void TXADSetGdprConsent(int consent)
{
    say("TXADSetGdprConsent consent=%s", yesNo(consent));
}

void TXADSetLogEnable(int enable)
{
    say("TXADSetLogEnable enable=%s", yesNo(enable));
}

/* ---- segment ---- */

void *TXADCreateSegment(void)
{
    Segment *segment = create(SEGMENT, sizeof(Segment));
    say("TXADCreateSegment -> segment#%d", segment->object.id);
    return segment;
}

void TXADSetSegmentChannel(void *pointer, const char *channel)
{
    Segment *segment = pointer;
    if (segment == NULL)
    {
        say("TXADSetSegmentChannel null segment");
        return;
    }

    free(segment->channel);
    segment->channel = copy(channel);
    say("TXADSetSegmentChannel segment#%d channel=%s", segment->object.id, text(channel));
}

void TXADSetSegment(void *pointer)
{
    Segment *segment = pointer;
    retain((Object *)segment);
    release((Object *)currentSegment);
    currentSegment = segment;
    if (segment == NULL)
    {
        say("TXADSetSegment null");
        return;
    }

    say("TXADSetSegment segment#%d channel=%s", segment->object.id, text(segment->channel));
}

/* ---- native ad layout ---- */

void *TXADCreateNativeAdLayout(const char *layoutName)
{
    NativeAdLayout *layout = create(NATIVE_AD_LAYOUT, sizeof(NativeAdLayout));
    layout->layout = copy(layoutName);
    say("TXADCreateNativeAdLayout layout=%s -> layout#%d", text(layoutName), layout->object.id);
    return layout;
}

/* ---- mix view ad ---- */

void *TXADCreateMixViewAd(void *client, const char *adUnitId)
{
    MixViewAd *ad = create(MIX_VIEW_AD, sizeof(MixViewAd));
    ad->client = client;
    ad->adUnitId = copy(adUnitId);
    say("TXADCreateMixViewAd placement=%s -> ad#%d", text(adUnitId), ad->object.id);
    return ad;
}

void TXADSetMixViewAdCallbacks(void *pointer, TXADAdCallback didReceiveAd, TXADAdErrorCallback didFailToReceiveAd,
    TXADAdCallback willPresentScreen, TXADAdCallback didDismissScreen, TXADAdCallback willLeaveApplication)
{
    MixViewAd *ad = pointer;
    if (ad == NULL)
    {
        say("TXADSetMixViewAdCallbacks null ad");
        return;
    }

    ad->didReceiveAd = didReceiveAd;
    ad->didFailToReceiveAd = didFailToReceiveAd;
    ad->willPresentScreen = willPresentScreen;
    ad->didDismissScreen = didDismissScreen;
    ad->willLeaveApplication = willLeaveApplication;
    say("TXADSetMixViewAdCallbacks ad#%d", ad->object.id);
}

void TXADSetMixViewAdLayout(void *pointer, void *layoutPointer)
{
    MixViewAd *ad = pointer;
    NativeAdLayout *layout = layoutPointer;
    if (ad == NULL)
    {
        say("TXADSetMixViewAdLayout null ad");
        return;
    }

    retain((Object *)layout);
    release((Object *)ad->layout);
    ad->layout = layout;
    say("TXADSetMixViewAdLayout ad#%d layout=%s", ad->object.id, layout != NULL ? text(layout->layout) : "(null)");
}

void TXADSetMixViewAdExpressAdSize(void *pointer, float width, float height)
{
    MixViewAd *ad = pointer;
    if (ad == NULL)
    {
        say("TXADSetMixViewAdExpressAdSize null ad");
        return;
    }

    say("TXADSetMixViewAdExpressAdSize ad#%d width=%.2f height=%.2f", ad->object.id, width, height);
}

void TXADSetMixViewAdPositionRelative(void *pointer, int position, int x, int y)
{
    MixViewAd *ad = pointer;
    if (ad == NULL)
    {
        say("TXADSetMixViewAdPositionRelative null ad");
        return;
    }

    say("TXADSetMixViewAdPositionRelative ad#%d position=%d x=%d y=%d", ad->object.id, position, x, y);
}

void TXADLoadMixViewAd(void *pointer)
{
    MixViewAd *ad = pointer;
    Event *event;
    if (ad == NULL)
    {
        say("TXADLoadMixViewAd null ad");
        return;
    }

    event = calloc(1, sizeof(Event));
    event->ad = ad;
    retain(&ad->object);
    if (!initialized)
    {
        event->errorCode = ERROR_NOT_INITIALIZED;
        event->errorMessage = "SDK not initialized";
    }
    else if (!fill)
    {
        event->errorCode = ERROR_NO_FILL;
        event->errorMessage = "No fill";
    }

    if (queueTail != NULL)
    {
        queueTail->next = event;
    }
    else
    {
        queueHead = event;
    }
    queueTail = event;

    say("TXADLoadMixViewAd ad#%d placement=%s: queued %s", ad->object.id, text(ad->adUnitId),
        event->errorCode == 0 ? "loaded" : "failed");
}

int TXADIsMixViewAdReady(void *pointer)
{
    MixViewAd *ad = pointer;
    if (ad == NULL)
    {
        say("TXADIsMixViewAdReady null ad -> false");
        return 0;
    }

    say("TXADIsMixViewAdReady ad#%d -> %s", ad->object.id, yesNo(ad->ready));
    return ad->ready;
}

void TXADShowMixView(void *pointer)
{
    MixViewAd *ad = pointer;
    if (ad == NULL)
    {
        say("TXADShowMixView null ad");
        return;
    }

    if (!ad->ready)
    {
        say("TXADShowMixView ad#%d placement=%s: not ready, nothing shown", ad->object.id, text(ad->adUnitId));
        return;
    }

    ad->ready = 0;
    ad->shown = 1;
    say("TXADShowMixView ad#%d placement=%s: presented", ad->object.id, text(ad->adUnitId));
    if (ad->willPresentScreen != NULL)
    {
        ad->willPresentScreen(ad->client);
    }
}

void TXADHideMixViewAd(void *pointer)
{
    MixViewAd *ad = pointer;
    if (ad == NULL)
    {
        say("TXADHideMixViewAd null ad");
        return;
    }

    if (!ad->shown)
    {
        say("TXADHideMixViewAd ad#%d placement=%s: not shown", ad->object.id, text(ad->adUnitId));
        return;
    }

    ad->shown = 0;
    say("TXADHideMixViewAd ad#%d placement=%s: dismissed", ad->object.id, text(ad->adUnitId));
    if (ad->didDismissScreen != NULL)
    {
        ad->didDismissScreen(ad->client);
    }
}

void TXADDestroyMixViewAd(void *pointer)
{
    MixViewAd *ad = pointer;
    if (ad == NULL)
    {
        say("TXADDestroyMixViewAd null ad");
        return;
    }

    /* Answers still queued for it are dropped by the pump; TXADRelease frees it. */
    ad->destroyed = 1;
    ad->ready = 0;
    ad->shown = 0;
    say("TXADDestroyMixViewAd ad#%d placement=%s", ad->object.id, text(ad->adUnitId));
}
