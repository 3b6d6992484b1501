/*
 * Stand-in shared by user32.c and gdi32.c (not Windows code): the device contexts and bitmaps
 * that the two stand-ins hand out as HDC and HBITMAP. A window DC reads from an X window; a
 * memory DC draws into the bitmap selected into it. Any other HDC is a libgdiplus graphics.
 */
#ifndef STANDIN_DC_H
#define STANDIN_DC_H

#include <stdint.h>
#include <X11/Xlib.h>

#define DC_MAGIC 0x44435354
#define BITMAP_MAGIC 0x424d5354

enum { DC_WINDOW = 1, DC_MEMORY = 2 };

typedef struct bitmap {
	int magic;
	int width, height;
	uint32_t *pixels; /* 0xAARRGGBB, row by row */
} bitmap_t;

typedef struct dc {
	int magic;
	int kind;
	Display *display; /* window DC */
	Window window;
	bitmap_t *bitmap; /* memory DC */
} dc_t;

#endif
