/*
 * Stand-in shared by user32.c and gdi32.c (not Windows code): the device context that the
 * user32 stand-in hands out as HDC, which reads from an X window. Any other HDC is a libgdiplus
 * graphics.
 */
#ifndef STANDIN_DC_H
#define STANDIN_DC_H

#include <X11/Xlib.h>

#define DC_MAGIC 0x44435354

typedef struct dc {
	int magic;
	Display *display;
	Window window;
} dc_t;

#endif
