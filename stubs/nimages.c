/*
 * Stand-in for NImages.dll, first part: images in native memory, conversion between pixel
 * formats, System.Drawing bitmap data in and out, and the grayscale colour wrapper. Own code,
 * written from NImage.cs, NImagesCS.cs, Bmp.cs and their callers.
 */
#include <stdlib.h>
#include <string.h>
#include "nstub.h"

/* Bits per pixel of the formats held here; 0 for the others. */
static uint32_t format_bits(uint32_t pixelFormat)
{
	switch (pixelFormat)
	{
	case NPF_INDEXED1: return 1;
	case NPF_INDEXED4: return 4;
	case NPF_GRAYSCALE: case NPF_INDEXED8: return 8;
	case NPF_RGB: return 24;
	case NPF_RGB_A: return 32;
	default: return 0;
	}
}

static int is_indexed(uint32_t pixelFormat) { return (pixelFormat >> 24 & 0xf) != 0; }
static size_t row_size(uint32_t bits, uint32_t width) { return ((size_t)bits * width + 7) / 8; }
static size_t entry_size(int hasAlpha) { return hasAlpha ? sizeof(NRgbA) : sizeof(NRgb); }

int nimage_new(uint32_t pixelFormat, uint32_t width, uint32_t height, size_t stride, float horzResolution,
	float vertResolution, uint32_t paletteLength, int paletteHasAlpha, NImage **image)
{
	uint32_t bits = format_bits(pixelFormat);
	if (!image) return N_E_ARGUMENT_NULL;
	if (!bits) return N_E_NOT_SUPPORTED;
	if (!width || !height || (stride && stride < row_size(bits, width))) return N_E_ARGUMENT;
	NImage *im = calloc(1, sizeof(NImage));
	if (!im) return N_E_MEMORY;
	im->pixelFormat = pixelFormat;
	im->width = width;
	im->height = height;
	im->stride = stride ? stride : row_size(bits, width);
	im->horzResolution = horzResolution;
	im->vertResolution = vertResolution;
	im->pixels = calloc(height, im->stride);
	if (is_indexed(pixelFormat))
	{
		im->paletteLength = paletteLength > 1u << bits ? paletteLength : 1u << bits;
		im->paletteHasAlpha = paletteHasAlpha;
		im->palette = calloc(im->paletteLength, entry_size(paletteHasAlpha));
	}
	if (!im->pixels || (is_indexed(pixelFormat) && !im->palette))
	{
		nimage_free(im);
		return N_E_MEMORY;
	}
	*image = im;
	return N_OK;
}

void nimage_free(NImage *im)
{
	if (!im) return;
	free(im->pixels);
	free(im->palette);
	free(im);
}

/* The palette index of an indexed pixel, or the value of a grayscale one. */
static uint32_t get_index(const NImage *im, uint32_t x, uint32_t y)
{
	uint32_t bits = format_bits(im->pixelFormat), bit = x * bits;
	uint8_t byte = im->pixels[y * im->stride + bit / 8];
	return byte >> (8 - bits - bit % 8) & ((1u << bits) - 1);
}

static NRgbA get_pixel(const NImage *im, uint32_t x, uint32_t y)
{
	const uint8_t *p = im->pixels + y * im->stride;
	switch (im->pixelFormat)
	{
	case NPF_GRAYSCALE: return (NRgbA){ p[x], p[x], p[x], 255 };
	case NPF_RGB: p += x * 3; return (NRgbA){ p[0], p[1], p[2], 255 };
	case NPF_RGB_A: return ((const NRgbA *)p)[x];
	}
	uint32_t i = get_index(im, x, y);
	if (im->paletteHasAlpha) return ((const NRgbA *)im->palette)[i];
	NRgb c = ((const NRgb *)im->palette)[i];
	return (NRgbA){ c.red, c.green, c.blue, 255 };
}

/* Writes a pixel of a grayscale, Rgb or RgbA image. */
static void set_pixel(NImage *im, uint32_t x, uint32_t y, NRgbA c)
{
	uint8_t *p = im->pixels + y * im->stride;
	switch (im->pixelFormat)
	{
	case NPF_GRAYSCALE: p[x] = (uint8_t)((77 * c.red + 150 * c.green + 29 * c.blue + 128) >> 8); break;
	case NPF_RGB: memcpy(p + x * 3, &c, 3); break;
	default: ((NRgbA *)p)[x] = c;
	}
}

NAPI int NImageCreateFromImageEx(uint32_t pixelFormat, size_t stride, float horzResolution, float vertResolution,
	const NImage *src, NImage **image)
{
	NImage *im;
	if (!src || !image) return N_E_ARGUMENT_NULL;
	if (!format_bits(src->pixelFormat) || (pixelFormat != NPF_GRAYSCALE && pixelFormat != NPF_RGB
		&& pixelFormat != NPF_RGB_A)) return N_E_NOT_SUPPORTED;
	int result = nimage_new(pixelFormat, src->width, src->height, stride, horzResolution, vertResolution, 0, 0, &im);
	if (result < 0) return result;
	for (uint32_t y = 0; y < im->height; y++)
		for (uint32_t x = 0; x < im->width; x++) set_pixel(im, x, y, get_pixel(src, x, y));
	*image = im;
	return N_OK;
}

NAPI int NImageClone(const NImage *src, NImage **image)
{
	NImage *im;
	if (!src || !image) return N_E_ARGUMENT_NULL;
	int result = nimage_new(src->pixelFormat, src->width, src->height, src->stride, src->horzResolution,
		src->vertResolution, src->paletteLength, src->paletteHasAlpha, &im);
	if (result < 0) return result;
	memcpy(im->pixels, src->pixels, src->height * src->stride);
	if (im->palette) memcpy(im->palette, src->palette, src->paletteLength * entry_size(src->paletteHasAlpha));
	*image = im;
	return N_OK;
}

NAPI void NImageFree(NImage *im) { nimage_free(im); }

#define GETTER(name, type, field) \
	NAPI int name(const NImage *im, type *value) \
	{ \
		if (!im || !value) return N_E_ARGUMENT_NULL; \
		*value = im->field; \
		return N_OK; \
	}

GETTER(NImageGetPixelFormat, uint32_t, pixelFormat)
GETTER(NImageGetWidth, uint32_t, width)
GETTER(NImageGetHeight, uint32_t, height)
GETTER(NImageGetHorzResolution, float, horzResolution)
GETTER(NImageGetVertResolution, float, vertResolution)
GETTER(NImageGetPaletteEntriesRaw, void *, palette)

/* A channel of a packed pixel, scaled to 0..255. */
static uint8_t channel(uint32_t value, uint32_t mask)
{
	if (!mask) return 0;
	uint32_t shift = __builtin_ctz(mask), max = mask >> shift;
	return (uint8_t)((((uint64_t)(value & mask) >> shift) * 255 + max / 2) / max);
}

static uint8_t unpremultiply(uint8_t c, uint8_t alpha) { return c >= alpha ? 255 : c * 255 / alpha; }

NAPI int BmpLoadImageFromData(int bitsPerPixel, int paletteHasAlpha, uint32_t paletteLength, uint32_t alphaMask,
	uint32_t redMask, uint32_t greenMask, uint32_t blueMask, int alphaIsPremultiplied, int recording,
	uint32_t width, uint32_t height, size_t stride, const uint8_t *pixels, float horzResolution,
	float vertResolution, NImage **image)
{
	static const uint32_t indexed[9] = { [1] = NPF_INDEXED1, [4] = NPF_INDEXED4, [8] = NPF_INDEXED8 };
	int bytes = bitsPerPixel / 8;
	NImage *im;
	if (!pixels || !image) return N_E_ARGUMENT_NULL;
	if (bitsPerPixel != 1 && bitsPerPixel != 4 && bitsPerPixel != 8 && bitsPerPixel != 16 && bitsPerPixel != 24
		&& bitsPerPixel != 32) return N_E_NOT_SUPPORTED;
	if (stride < row_size(bitsPerPixel, width)) return N_E_ARGUMENT;
	if (!redMask && !greenMask && !blueMask)
	{
		redMask = bytes == 2 ? 0x7c00 : 0xff0000;
		greenMask = bytes == 2 ? 0x03e0 : 0x00ff00;
		blueMask = bytes == 2 ? 0x001f : 0x0000ff;
	}
	int result = nimage_new(bytes > 1 ? (alphaMask ? NPF_RGB_A : NPF_RGB) : indexed[bitsPerPixel], width, height, 0,
		horzResolution, vertResolution, paletteLength, paletteHasAlpha, &im);
	if (result < 0) return result;
	for (uint32_t y = 0; y < height; y++)
	{
		const uint8_t *row = pixels + (recording ? height - 1 - y : y) * stride;
		if (bytes <= 1)
		{
			memcpy(im->pixels + y * im->stride, row, im->stride);
			continue;
		}
		for (uint32_t x = 0; x < width; x++, row += bytes)
		{
			uint32_t v = 0;
			for (int i = 0; i < bytes; i++) v |= (uint32_t)row[i] << 8 * i;
			NRgbA c = { channel(v, redMask), channel(v, greenMask), channel(v, blueMask),
				alphaMask ? channel(v, alphaMask) : 255 };
			if (alphaIsPremultiplied && c.alpha)
			{
				c.red = unpremultiply(c.red, c.alpha);
				c.green = unpremultiply(c.green, c.alpha);
				c.blue = unpremultiply(c.blue, c.alpha);
			}
			set_pixel(im, x, y, c);
		}
	}
	*image = im;
	return N_OK;
}

NAPI int BmpGetDefaultDataSaveMode(const NImage *im, int *mode)
{
	if (!im || !mode) return N_E_ARGUMENT_NULL;
	switch (im->pixelFormat)
	{
	/* Grayscale is drawn as 24-bit: libgdiplus saves no 8-bit indexed bitmap as TIFF. */
	case NPF_GRAYSCALE:
	case NPF_RGB: *mode = BMP_MODE_RGB24; break;
	case NPF_RGB_A: *mode = BMP_MODE_ARGB32; break;
	default:
		if (!is_indexed(im->pixelFormat)) return N_E_NOT_SUPPORTED;
		*mode = BMP_MODE_INDEXED8;
	}
	return N_OK;
}

/* Pixels as GDI stores them (B, G, R(, A)); the palette, for 8-bit indexed, is allocated with malloc. */
NAPI int BmpSaveImageToData(const NImage *im, int mode, uint8_t *pixels, size_t stride, int recording,
	void **palette, uint32_t *paletteLength, int *paletteHasAlpha)
{
	int bytes = mode == BMP_MODE_INDEXED8 ? 1 : mode == BMP_MODE_RGB24 ? 3 : mode == BMP_MODE_ARGB32 ? 4 : 0;
	uint32_t length = 0;
	int hasAlpha = 0;
	uint8_t *p = NULL;
	if (!im || !pixels || !palette || !paletteLength || !paletteHasAlpha) return N_E_ARGUMENT_NULL;
	if (!bytes || !format_bits(im->pixelFormat)) return N_E_NOT_SUPPORTED;
	if (stride < (size_t)bytes * im->width) return N_E_ARGUMENT;
	if (bytes == 1)
	{
		if (!is_indexed(im->pixelFormat)) return N_E_NOT_SUPPORTED;
		length = im->paletteLength < 256 ? im->paletteLength : 256;
		hasAlpha = im->paletteHasAlpha;
		if (!(p = malloc(length * entry_size(hasAlpha)))) return N_E_MEMORY;
		memcpy(p, im->palette, length * entry_size(hasAlpha));
	}
	for (uint32_t y = 0; y < im->height; y++)
	{
		uint8_t *row = pixels + (recording ? im->height - 1 - y : y) * stride;
		for (uint32_t x = 0; x < im->width; x++, row += bytes)
		{
			if (bytes == 1)
			{
				*row = (uint8_t)get_index(im, x, y);
				continue;
			}
			NRgbA c = get_pixel(im, x, y);
			uint8_t bgra[4] = { c.blue, c.green, c.red, c.alpha };
			memcpy(row, bgra, bytes);
		}
	}
	*palette = p;
	*paletteLength = length;
	*paletteHasAlpha = hasAlpha;
	return N_OK;
}

static uint8_t mix(uint8_t from, uint8_t to, uint8_t v) { return (uint8_t)((from * (255 - v) + to * v + 127) / 255); }

NAPI int NImagesGetGrayscaleColorWrapper(const NImage *src, NRgb minColor, NRgb maxColor, NImage **image)
{
	NImage *im;
	if (!src || !image) return N_E_ARGUMENT_NULL;
	if (src->pixelFormat != NPF_GRAYSCALE) return N_E_NOT_SUPPORTED;
	int result = nimage_new(NPF_RGB, src->width, src->height, 0, src->horzResolution, src->vertResolution, 0, 0, &im);
	if (result < 0) return result;
	for (uint32_t y = 0; y < im->height; y++)
		for (uint32_t x = 0; x < im->width; x++)
		{
			uint8_t v = src->pixels[y * src->stride + x];
			set_pixel(im, x, y, (NRgbA){ mix(minColor.red, maxColor.red, v), mix(minColor.green, maxColor.green, v),
				mix(minColor.blue, maxColor.blue, v), 255 });
		}
	*image = im;
	return N_OK;
}
