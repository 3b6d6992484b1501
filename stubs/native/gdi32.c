/*
 * Stand-in for gdi32.dll (not Windows code): memory DCs and bitmaps, and BitBlt copying from a
 * window DC of the user32 stand-in (the X display) or a memory DC into a memory DC or into the
 * GDI+ graphics that libgdiplus hands out as an HDC. Only the calls that the project declares
 * are written: BitBlt, CreateCompatibleDC, CreateCompatibleBitmap, SelectObject, DeleteDC,
 * DeleteObject.
 */
#include <stdlib.h>
#include <string.h>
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

/* Copies between a pixel buffer and a bitmap; to_bitmap picks the direction. */
static void copy_bitmap(bitmap_t *bitmap, int x, int y, int width, int height, uint32_t *pixels, int to_bitmap)
{
	for (int row = 0; row < height; row++)
		for (int col = 0; col < width; col++) {
			int bx = x + col, by = y + row;
			if (bx < 0 || by < 0 || bx >= bitmap->width || by >= bitmap->height)
				continue;
			if (to_bitmap)
				bitmap->pixels[by * bitmap->width + bx] = pixels[row * width + col];
			else
				pixels[row * width + col] = bitmap->pixels[by * bitmap->width + bx];
		}
}

int BitBlt(void *hdcDest, int xDest, int yDest, int width, int height, void *hdcSource, int xSource, int ySource, int operation)
{
	dc_t *source = own_dc(hdcSource), *dest = own_dc(hdcDest);
	if (source == NULL || hdcDest == NULL || width <= 0 || height <= 0)
		return 0;
	if ((source->kind == DC_MEMORY && source->bitmap == NULL) || (dest != NULL && (dest->kind != DC_MEMORY || dest->bitmap == NULL)))
		return 0;
	uint32_t *pixels = calloc((size_t)width * height, sizeof(uint32_t));
	for (size_t i = 0; i < (size_t)width * height; i++)
		pixels[i] = 0xFF000000u;
	if (source->kind == DC_WINDOW)
		read_window(source, xSource, ySource, width, height, pixels);
	else
		copy_bitmap(source->bitmap, xSource, ySource, width, height, pixels, 0);
	int result = 1;
	if (dest != NULL) {
		copy_bitmap(dest->bitmap, xDest, yDest, width, height, pixels, 1);
	} else {
		/* libgdiplus's HDC is its graphics: release it, draw, and take it again. */
		void *image = NULL, *hdc = NULL;
		GdipReleaseDC(hdcDest, hdcDest);
		result = GdipCreateBitmapFromScan0(width, height, width * 4, PixelFormat32bppARGB, (unsigned char *)pixels, &image) == 0
			&& GdipDrawImageRectI(hdcDest, image, xDest, yDest, width, height) == 0;
		if (image != NULL)
			GdipDisposeImage(image);
		GdipGetDC(hdcDest, &hdc);
	}
	free(pixels);
	return result;
}

void *CreateCompatibleDC(void *hdc)
{
	dc_t *dc = calloc(1, sizeof(dc_t));
	dc->magic = DC_MAGIC;
	dc->kind = DC_MEMORY;
	return dc;
}

void *CreateCompatibleBitmap(void *hdc, int width, int height)
{
	if (hdc == NULL || width <= 0 || height <= 0)
		return NULL;
	bitmap_t *bitmap = calloc(1, sizeof(bitmap_t));
	bitmap->magic = BITMAP_MAGIC;
	bitmap->width = width;
	bitmap->height = height;
	bitmap->pixels = calloc((size_t)width * height, sizeof(uint32_t));
	return bitmap;
}

/* Selects a bitmap into a memory DC and gives back the one selected before. */
void *SelectObject(void *hdc, void *handle)
{
	dc_t *dc = own_dc(hdc);
	bitmap_t *bitmap = handle;
	if (dc == NULL || dc->kind != DC_MEMORY || bitmap == NULL || bitmap->magic != BITMAP_MAGIC)
		return NULL;
	bitmap_t *previous = dc->bitmap;
	dc->bitmap = bitmap;
	return previous;
}

int DeleteDC(void *hdc)
{
	dc_t *dc = own_dc(hdc);
	if (dc == NULL || dc->kind != DC_MEMORY)
		return 0;
	dc->magic = 0;
	free(dc);
	return 1;
}

int DeleteObject(void *handle)
{
	bitmap_t *bitmap = handle;
	if (bitmap == NULL || bitmap->magic != BITMAP_MAGIC)
		return 0;
	bitmap->magic = 0;
	free(bitmap->pixels);
	free(bitmap);
	return 1;
}
