/*
 * Stand-in for InputMonitor.dll, the pen adapter / touch frame driver library (a device), for
 * running the input service off Windows. It exports the 27 functions the service's wrapper
 * (WhiteBoardModelServiceInput's InputMonitorWrapper.cs) imports, with the event layouts declared there. No device is
 * attached: events come only from InputMonitorStub_PushEvent, which a test (or any other feeder)
 * calls with an event of the wrapper's layout. Each source (raw input, multi-touch, manipulation,
 * gesture) keeps its events in a queue while it is monitoring; *_GetEvent waits up to the given
 * timeout for events and hands them out in order. Screen info and multi-touch flags are stored
 * and read back. No HID device is present, so the HID queries answer "absent" (S_FALSE).
 */
#include <pthread.h>
#include <stdint.h>
#include <string.h>
#include <errno.h>
#include <time.h>

#define S_OK 0
#define S_FALSE 1
#define E_FAIL ((int32_t)0x80004005)
#define E_POINTER ((int32_t)0x80004003)
#define INFINITE_WAIT 0xFFFFFFFFu

typedef struct { void *hDevice; uint32_t dwVendorID, dwProductID, dwVersion; } DeviceInfo;
typedef struct { int32_t left, top, right, bottom; } RECT;

typedef struct {
	int32_t nEventType, nDeviceID, lLocationX, lLocationY;
	uint32_t dwSwitch;
	float fPressureFactor;
	int32_t nPenType, nBatteryWeak, nRemotePen, nBackIR, nPenGeneration, nPanelSize, nMultiDisplay, nMouseWheelDelta;
	uint32_t dwTimestamp;
	DeviceInfo SourceDevice;
} RawInputEvent;

typedef struct {
	int32_t nEventType, nContactID, lLocationX, lLocationY, lContactWidth, lContactHeight;
	uint32_t dwTimestamp;
	DeviceInfo SourceDevice;
	uint32_t dwTickCount;
} MultiTouchEvent;

typedef struct {
	int32_t nEventType;
	void *hWnd;
	float fX, fY, fTranslationDeltaX, fTranslationDeltaY, fScaleDelta, fExpansionDelta, fRotationDelta;
	float fCumulativeTranslationX, fCumulativeTranslationY, fCumulativeScale, fCumulativeExpansion, fCumulativeRotation;
	uint32_t dwTimestamp;
} ManipulationEvent;

/* The wrapper lays the parameter union out at offset 12 (explicit layout). */
#pragma pack(push, 4)
typedef struct {
	int32_t nEventType;
	uint32_t dwState, dwTimestamp;
	union {
		struct { int32_t lCenterX, lCenterY; double dZoomFactor; } Zoom;
		struct { int32_t lLocationX, lLocationY, lDistance, lInertiaVectorX, lInertiaVectorY; } Pan;
		struct { int32_t lCenterX, lCenterY; double dAngle; } Rotate;
		struct { int32_t lCenterX, lCenterY, lDistance; } TwoFingerTap;
		struct { int32_t lLocationX, lLocationY, lDistance, lDiff; } PressAndTap;
	} u;
} GestureEvent;
#pragma pack(pop)

/* Event sources, as passed to InputMonitorStub_PushEvent. */
enum { SRC_RAWINPUT, SRC_MULTITOUCH, SRC_MANIPULATION, SRC_GESTURE, SRC_COUNT };

#define QUEUE_CAPACITY 256

typedef struct {
	pthread_mutex_t lock;
	pthread_cond_t ready;
	size_t size;
	int initialized, monitoring;
	int head, count;
	unsigned char events[QUEUE_CAPACITY][sizeof(RawInputEvent)];
} EventQueue;

static EventQueue queues[SRC_COUNT] = {
	{ PTHREAD_MUTEX_INITIALIZER, PTHREAD_COND_INITIALIZER, sizeof(RawInputEvent) },
	{ PTHREAD_MUTEX_INITIALIZER, PTHREAD_COND_INITIALIZER, sizeof(MultiTouchEvent) },
	{ PTHREAD_MUTEX_INITIALIZER, PTHREAD_COND_INITIALIZER, sizeof(ManipulationEvent) },
	{ PTHREAD_MUTEX_INITIALIZER, PTHREAD_COND_INITIALIZER, sizeof(GestureEvent) },
};

static pthread_mutex_t state_lock = PTHREAD_MUTEX_INITIALIZER;
static RECT screen_bounds;
static int32_t screen_orientation;
static int32_t multitouch_flags;
static int32_t cursor_x, cursor_y;

/* Cursor position after the last mouse event fed in; read by GetCursorPos (win32.c). */
void InputMonitorStub_GetCursor(int32_t *x, int32_t *y)
{
	pthread_mutex_lock(&state_lock);
	*x = cursor_x;
	*y = cursor_y;
	pthread_mutex_unlock(&state_lock);
}

static int32_t queue_initialize(int src)
{
	EventQueue *q = &queues[src];
	pthread_mutex_lock(&q->lock);
	q->initialized = 1;
	pthread_mutex_unlock(&q->lock);
	return S_OK;
}

static int32_t queue_uninitialize(int src)
{
	EventQueue *q = &queues[src];
	int32_t hr;
	pthread_mutex_lock(&q->lock);
	hr = q->initialized ? S_OK : E_FAIL;
	q->initialized = q->monitoring = 0;
	q->head = q->count = 0;
	pthread_cond_broadcast(&q->ready);
	pthread_mutex_unlock(&q->lock);
	return hr;
}

static int32_t queue_start(int src)
{
	EventQueue *q = &queues[src];
	int32_t hr = E_FAIL;
	pthread_mutex_lock(&q->lock);
	if (q->initialized)
	{
		q->monitoring = 1;
		hr = S_OK;
	}
	pthread_mutex_unlock(&q->lock);
	return hr;
}

/* S_OK when monitoring was running and is now stopped, S_FALSE when it was not running. */
static int32_t queue_stop(int src)
{
	EventQueue *q = &queues[src];
	int32_t hr;
	pthread_mutex_lock(&q->lock);
	hr = q->monitoring ? S_OK : S_FALSE;
	q->monitoring = 0;
	q->head = q->count = 0;
	pthread_cond_broadcast(&q->ready);
	pthread_mutex_unlock(&q->lock);
	return hr;
}

static int32_t queue_get(int src, void *buffer, int32_t bufSize, int32_t *count, uint32_t timeOut)
{
	EventQueue *q = &queues[src];
	struct timespec deadline;
	int32_t n = 0;

	if (count == NULL || (buffer == NULL && bufSize > 0))
		return E_POINTER;

	clock_gettime(CLOCK_REALTIME, &deadline);
	deadline.tv_sec += timeOut / 1000;
	deadline.tv_nsec += (long)(timeOut % 1000) * 1000000L;
	if (deadline.tv_nsec >= 1000000000L)
	{
		deadline.tv_sec++;
		deadline.tv_nsec -= 1000000000L;
	}

	pthread_mutex_lock(&q->lock);
	if (!q->initialized)
	{
		pthread_mutex_unlock(&q->lock);
		*count = 0;
		return E_FAIL;
	}
	while (q->count == 0 && timeOut != 0)
	{
		int rc = (timeOut == INFINITE_WAIT)
			? pthread_cond_wait(&q->ready, &q->lock)
			: pthread_cond_timedwait(&q->ready, &q->lock, &deadline);
		if (rc == ETIMEDOUT || !q->initialized)
			break;
	}
	while (n < bufSize && q->count > 0)
	{
		memcpy((unsigned char *)buffer + (size_t)n * q->size, q->events[q->head], q->size);
		q->head = (q->head + 1) % QUEUE_CAPACITY;
		q->count--;
		n++;
	}
	pthread_mutex_unlock(&q->lock);
	*count = n;
	return S_OK;
}

/*
 * Feeds one event of the given source (0 raw input, 1 multi-touch, 2 manipulation, 3 gesture),
 * laid out as the wrapper declares it. Returns S_OK when it was queued, S_FALSE when the source is
 * not monitoring or its queue is full, E_FAIL for an unknown source.
 */
int32_t InputMonitorStub_PushEvent(int32_t source, const void *ev)
{
	EventQueue *q;
	int32_t hr = S_FALSE;

	if (source < 0 || source >= SRC_COUNT || ev == NULL)
		return E_FAIL;

	if (source == SRC_RAWINPUT && (((const RawInputEvent *)ev)->nEventType & 0xff00) == 0x100)
	{
		pthread_mutex_lock(&state_lock);
		cursor_x = ((const RawInputEvent *)ev)->lLocationX;
		cursor_y = ((const RawInputEvent *)ev)->lLocationY;
		pthread_mutex_unlock(&state_lock);
	}

	q = &queues[source];
	pthread_mutex_lock(&q->lock);
	if (q->monitoring && q->count < QUEUE_CAPACITY)
	{
		memcpy(q->events[(q->head + q->count) % QUEUE_CAPACITY], ev, q->size);
		q->count++;
		pthread_cond_broadcast(&q->ready);
		hr = S_OK;
	}
	pthread_mutex_unlock(&q->lock);
	return hr;
}

/* HID devices: none is attached. */

int32_t InputMonitor_GetHIDDeviceInfo(uint32_t dwVendorId, uint32_t dwProductId, int32_t nUsagePage, int32_t nUsage, void **pDevHandle, void *pDevInfo)
{
	if (pDevHandle != NULL)
		*pDevHandle = NULL;
	return S_FALSE;
}

int32_t InputMonitor_IsExistHIDDevice(uint32_t dwVendorId, uint32_t dwProductId, int32_t nUsagePage, int32_t nUsage)
{
	return S_FALSE;
}

/* Raw input (mouse and pen). */

int32_t RawInput_Initialize(void) { return queue_initialize(SRC_RAWINPUT); }
int32_t RawInput_Uninitialize(void) { return queue_uninitialize(SRC_RAWINPUT); }
int32_t RawInput_StartMonitoring(void) { return queue_start(SRC_RAWINPUT); }
int32_t RawInput_StopMonitoring(void) { return queue_stop(SRC_RAWINPUT); }

int32_t RawInput_GetEvent(RawInputEvent *pBuffer, int32_t uBufSize, int32_t *puCount, uint32_t dwTimeOut)
{
	return queue_get(SRC_RAWINPUT, pBuffer, uBufSize, puCount, dwTimeOut);
}

int32_t RawInput_GetScreenInfo(RECT *pBounds, int32_t *nOrientation)
{
	if (pBounds == NULL || nOrientation == NULL)
		return E_POINTER;
	pthread_mutex_lock(&state_lock);
	*pBounds = screen_bounds;
	*nOrientation = screen_orientation;
	pthread_mutex_unlock(&state_lock);
	return S_OK;
}

int32_t RawInput_SetScreenInfo(const RECT *pBounds, int32_t nOrientation)
{
	if (pBounds == NULL)
		return E_POINTER;
	pthread_mutex_lock(&state_lock);
	screen_bounds = *pBounds;
	screen_orientation = nOrientation;
	pthread_mutex_unlock(&state_lock);
	return S_OK;
}

int32_t RawInput_NotifyDeviceChange(void *hWnd, uint32_t nEventType, void *dwData)
{
	return S_OK;
}

/* Multi-touch and manipulation. */

int32_t MultiTouch_Initialize(void)
{
	queue_initialize(SRC_MANIPULATION);
	return queue_initialize(SRC_MULTITOUCH);
}

int32_t MultiTouch_Uninitialize(void)
{
	queue_uninitialize(SRC_MANIPULATION);
	return queue_uninitialize(SRC_MULTITOUCH);
}

int32_t MultiTouch_RegisterWindow(void *hwnd, int32_t bManipulation)
{
	return hwnd != NULL ? S_OK : E_POINTER;
}

int32_t MultiTouch_UnregisterWindow(void *hwnd)
{
	return hwnd != NULL ? S_OK : E_POINTER;
}

int32_t MultiTouch_GetFlags(int32_t *pdwFlags)
{
	if (pdwFlags == NULL)
		return E_POINTER;
	pthread_mutex_lock(&state_lock);
	*pdwFlags = multitouch_flags;
	pthread_mutex_unlock(&state_lock);
	return S_OK;
}

int32_t MultiTouch_SetFlags(int32_t dwFlags)
{
	pthread_mutex_lock(&state_lock);
	multitouch_flags = dwFlags;
	pthread_mutex_unlock(&state_lock);
	return S_OK;
}

int32_t MultiTouch_StartMonitoring(void)
{
	queue_start(SRC_MANIPULATION);
	return queue_start(SRC_MULTITOUCH);
}

int32_t MultiTouch_StopMonitoring(void)
{
	queue_stop(SRC_MANIPULATION);
	return queue_stop(SRC_MULTITOUCH);
}

int32_t MultiTouch_GetEvent(MultiTouchEvent *pBuffer, int32_t uBufSize, int32_t *puCount, uint32_t dwTimeOut)
{
	return queue_get(SRC_MULTITOUCH, pBuffer, uBufSize, puCount, dwTimeOut);
}

int32_t MultiTouch_GetManipulationEvent(ManipulationEvent *pBuffer, int32_t uBufSize, int32_t *puCount, uint32_t dwTimeOut)
{
	return queue_get(SRC_MANIPULATION, pBuffer, uBufSize, puCount, dwTimeOut);
}

/* Gestures. */

int32_t Gesture_Initialize(void) { return queue_initialize(SRC_GESTURE); }
int32_t Gesture_Uninitialize(void) { return queue_uninitialize(SRC_GESTURE); }
int32_t Gesture_StartMonitoring(void) { return queue_start(SRC_GESTURE); }
int32_t Gesture_StopMonitoring(void) { return queue_stop(SRC_GESTURE); }

int32_t Gesture_RegisterWindow(void *hwnd, uint32_t dwGestureTypes)
{
	return hwnd != NULL ? S_OK : E_POINTER;
}

int32_t Gesture_UnregisterWindow(void *hwnd)
{
	return hwnd != NULL ? S_OK : E_POINTER;
}

int32_t Gesture_GetEvent(GestureEvent *pBuffer, int32_t uBufSize, int32_t *puCount, uint32_t dwTimeOut)
{
	return queue_get(SRC_GESTURE, pBuffer, uBufSize, puCount, dwTimeOut);
}

_Static_assert(sizeof(RawInputEvent) == 88 || sizeof(void *) != 8, "RawInputEvent layout");
_Static_assert(sizeof(MultiTouchEvent) == 64 || sizeof(void *) != 8, "MultiTouchEvent layout");
_Static_assert(sizeof(ManipulationEvent) == 72 || sizeof(void *) != 8, "ManipulationEvent layout");
_Static_assert(sizeof(GestureEvent) == 32, "GestureEvent layout");
_Static_assert(sizeof(MultiTouchEvent) <= sizeof(RawInputEvent) && sizeof(ManipulationEvent) <= sizeof(RawInputEvent), "queue slot size");
