/*
 * Stand-in for gdi32.dll (not Windows code): BitBlt copying from a window DC of the user32
 * stand-in (the X display) into the GDI+ graphics that libgdiplus hands out as an HDC. DeleteDC
 * and DeleteObject are called with no handle and do nothing.
 */
#include <stdlib.h>
#include <stdint.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include "dc.h"

/* libgdiplus, which Mono's System.Drawing has already loaded. */
int GdipGetDC(void *graphics, void **hdc);
int GdipReleaseDC(void *graphics, void *hdc);
int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, unsigned char *scan0, void **bitmap);
int GdipDrawImageRectI(void *graphics, void *image, int x, int y, int width, int height);
int GdipDisposeImage(void *image);

#define PixelFormat32bppARGB 0x26200A

static dc_t *own_dc(void *hdc)
{
	dc_t *dc = hdc;
	return dc != NULL && dc->magic == DC_MAGIC ? dc : NULL;
}

static int ignore_error(Display *d, XErrorEvent *e)
{
	return 0;
}

static int mask_shift(unsigned long mask)
{
	int shift = 0;
	while (mask != 0 && (mask & 1) == 0) {
		mask >>= 1;
		shift++;
	}
	return shift;
}

/* Reads the rectangle of the window into pixels; what lies outside the window stays black. */
static void read_window(dc_t *dc, int x, int y, int width, int height, uint32_t *pixels)
{
	XWindowAttributes attributes;
	XLockDisplay(dc->display);
	XErrorHandler previous = XSetErrorHandler(ignore_error);
	if (XGetWindowAttributes(dc->display, dc->window, &attributes)) {
		int left = x < 0 ? 0 : x, top = y < 0 ? 0 : y;
		int right = x + width > attributes.width ? attributes.width : x + width;
		int bottom = y + height > attributes.height ? attributes.height : y + height;
		XImage *image = right > left && bottom > top
			? XGetImage(dc->display, dc->window, left, top, right - left, bottom - top, AllPlanes, ZPixmap) : NULL;
		if (image != NULL) {
			int rs = mask_shift(image->red_mask), gs = mask_shift(image->green_mask), bs = mask_shift(image->blue_mask);
			for (int row = top; row < bottom; row++)
				for (int col = left; col < right; col++) {
					unsigned long p = XGetPixel(image, col - left, row - top);
					pixels[(row - y) * width + col - x] = 0xFF000000u | (((p & image->red_mask) >> rs) & 0xFF) << 16
						| (((p & image->green_mask) >> gs) & 0xFF) << 8 | (((p & image->blue_mask) >> bs) & 0xFF);
				}
			XDestroyImage(image);
		}
	}
	XSync(dc->display, False);
	XSetErrorHandler(previous);
	XUnlockDisplay(dc->display);
}

int BitBlt(void *hdcDest, int xDest, int yDest, int width, int height, void *hdcSource, int xSource, int ySource, int operation)
{
	dc_t *source = own_dc(hdcSource);
	if (source == NULL || hdcDest == NULL || width <= 0 || height <= 0)
		return 0;
	uint32_t *pixels = calloc((size_t)width * height, sizeof(uint32_t));
	for (size_t i = 0; i < (size_t)width * height; i++)
		pixels[i] = 0xFF000000u;
	read_window(source, xSource, ySource, width, height, pixels);
	/* libgdiplus's HDC is its graphics: release it, draw, and take it again. */
	void *image = NULL, *hdc = NULL;
	GdipReleaseDC(hdcDest, hdcDest);
	int result = GdipCreateBitmapFromScan0(width, height, width * 4, PixelFormat32bppARGB, (unsigned char *)pixels, &image) == 0
		&& GdipDrawImageRectI(hdcDest, image, xDest, yDest, width, height) == 0;
	if (image != NULL)
		GdipDisposeImage(image);
	GdipGetDC(hdcDest, &hdc);
	free(pixels);
	return result;
}

int DeleteDC(void *hdc)
{
	return 0;
}

int DeleteObject(void *handle)
{
	return 0;
}
