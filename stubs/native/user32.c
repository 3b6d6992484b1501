/*
 * Stand-in for user32.dll (not Windows code): the desktop window and its DC on the X display
 * named by DISPLAY (Xvfb), and the display modes of that X screen. Only the calls that the
 * project makes are written: GetDesktopWindow, GetWindowDC, ReleaseDC, EnumDisplaySettings.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <X11/Xlib.h>
#include <X11/extensions/Xrandr.h>
#include "dc.h"

#define DM_BITSPERPEL 0x40000
#define DM_PELSWIDTH 0x80000
#define DM_PELSHEIGHT 0x100000
#define DM_DISPLAYFREQUENCY 0x400000

/* DEVMODE as the project's DeviceMode marshals it under Mono (one byte a character). */
typedef struct {
	char deviceName[32];
	short specVersion, driverVersion, size, driverExtra;
	int fields, positionX, positionY, displayOrientation, fixedOutput;
	short color, duplex, yResolution, ttOption, collate;
	char formName[32];
	short logPixels;
	int bitsPerPel, pelsWidth, pelsHeight, displayFlags, displayFrequency;
	int icmMethod, icmIntent, mediaType, ditherType, reserved1, reserved2, panningWidth, panningHeight;
} devmode_t;

static Display *display;

static Display *open_display(void)
{
	if (display == NULL) {
		XInitThreads();
		display = XOpenDisplay(NULL);
	}
	return display;
}

/* The desktop window is the root window of the default screen; 0 when there is no display. */
void *GetDesktopWindow(void)
{
	Display *d = open_display();
	return d == NULL ? NULL : (void *)(uintptr_t)DefaultRootWindow(d);
}

void *GetWindowDC(void *hwnd)
{
	if (hwnd == NULL || open_display() == NULL)
		return NULL;
	dc_t *dc = calloc(1, sizeof(dc_t));
	dc->magic = DC_MAGIC;
	dc->display = display;
	dc->window = (Window)(uintptr_t)hwnd;
	return dc;
}

int ReleaseDC(void *hwnd, void *hdc)
{
	dc_t *dc = hdc;
	if (dc == NULL || dc->magic != DC_MAGIC)
		return 0;
	dc->magic = 0;
	free(dc);
	return 1;
}

/* The X screen has one mode: index 0, which is also the current one (-1, ENUM_CURRENT_SETTINGS). */
int EnumDisplaySettings(const char *deviceName, int modeIndex, devmode_t *mode)
{
	Display *d = open_display();
	if (d == NULL || (modeIndex != 0 && modeIndex != -1))
		return 0;
	int screen = DefaultScreen(d);
	short size = mode->size;
	memset(mode, 0, sizeof(devmode_t));
	strncpy(mode->deviceName, DisplayString(d), sizeof(mode->deviceName) - 1);
	mode->size = size;
	mode->fields = DM_BITSPERPEL | DM_PELSWIDTH | DM_PELSHEIGHT | DM_DISPLAYFREQUENCY;
	mode->bitsPerPel = DefaultDepth(d, screen);
	mode->pelsWidth = DisplayWidth(d, screen);
	mode->pelsHeight = DisplayHeight(d, screen);
	XRRScreenConfiguration *config = XRRGetScreenInfo(d, RootWindow(d, screen));
	if (config != NULL) {
		mode->displayFrequency = XRRConfigCurrentRate(config);
		XRRFreeScreenConfigInfo(config);
	}
	return 1;
}
