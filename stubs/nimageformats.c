/*
 * Stand-in for NImages.dll, second part: the native image formats and image files, BMP read and
 * written here, TIFF read through libtiff. Own code, written from NImageFormat.cs, NImage.cs and
 * their callers.
 */
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <tiffio.h>
#include "nstub.h"

typedef struct
{
	const char *name, *fileFilter, *extensions[2]; /* the first extension is the default one */
	int canWrite;
} NImageFormat;

static const NImageFormat formats[] = {
	{ "BMP", "*.bmp", { "bmp" }, 1 },
	{ "TIFF", "*.tif;*.tiff", { "tif", "tiff" }, 0 },
};
#define FORMAT_COUNT 2
#define BMP (&formats[0])
#define TIF (&formats[1])

static void put16(uint8_t *p, uint32_t v) { p[0] = (uint8_t)v; p[1] = (uint8_t)(v >> 8); }
static void put32(uint8_t *p, uint32_t v) { put16(p, v); put16(p + 2, v >> 16); }
static uint32_t get16(const uint8_t *p) { return p[0] | (uint32_t)p[1] << 8; }
static uint32_t get32(const uint8_t *p) { return get16(p) | get16(p + 2) << 16; }

#define DPI_PER_PPM 0.0254f

static int bmp_read(const uint8_t *b, size_t size, NImage **image)
{
	NImage *im;
	if (size < 54 || b[0] != 'B' || b[1] != 'M') return N_E_FORMAT;
	uint32_t offset = get32(b + 10), header = get32(b + 14), bits = get16(b + 28), compression = get32(b + 30);
	int32_t width = (int32_t)get32(b + 18), height = (int32_t)get32(b + 22);
	size_t rows = height < 0 ? -(int64_t)height : height, stride = ((size_t)bits * width + 31) / 32 * 4;
	uint32_t colours = bits > 8 ? 0 : get32(b + 46) ? get32(b + 46) : 1u << bits;
	size_t paletteAt = 14 + (size_t)header;
	if (header < 40 || width <= 0 || !rows || !bits || colours > 256 || offset > size || (size - offset) / stride < rows
		|| paletteAt + 4 * colours > size || (compression == 3 && size < 70)) return N_E_FORMAT;
	if (compression != 0 && compression != 3) return N_E_NOT_SUPPORTED;
	uint32_t alphaMask = compression == 3 && header >= 56 ? get32(b + 66) : 0;
	int result = BmpLoadImageFromData((int)bits, 0, colours, alphaMask, compression == 3 ? get32(b + 54) : 0,
		compression == 3 ? get32(b + 58) : 0, compression == 3 ? get32(b + 62) : 0, 0, height > 0, (uint32_t)width,
		(uint32_t)rows, stride, b + offset, roundf(get32(b + 38) * DPI_PER_PPM), roundf(get32(b + 42) * DPI_PER_PPM), &im);
	if (result < 0) return result;
	for (uint32_t i = 0; i < colours; i++)
	{
		const uint8_t *p = b + paletteAt + 4 * i;
		((NRgb *)im->palette)[i] = (NRgb){ p[2], p[1], p[0] };
	}
	*image = im;
	return N_OK;
}

static int bmp_write(const NImage *im, const char *fileName)
{
	int mode, result = BmpGetDefaultDataSaveMode(im, &mode);
	if (result < 0) return result;
	uint32_t bits = mode == BMP_MODE_INDEXED8 ? 8 : mode == BMP_MODE_RGB24 ? 24 : 32, colours = bits == 8 ? 256 : 0;
	size_t stride = ((size_t)bits * im->width + 31) / 32 * 4, offset = 54 + 4 * colours, size = offset + stride * im->height;
	if (size > UINT32_MAX) return N_E_NOT_SUPPORTED;
	uint8_t *b = calloc(1, size);
	void *palette;
	uint32_t length;
	int hasAlpha;
	if (!b) return N_E_MEMORY;
	if ((result = BmpSaveImageToData(im, mode, b + offset, stride, 1, &palette, &length, &hasAlpha)) < 0)
	{
		free(b);
		return result;
	}
	for (uint32_t i = 0; i < length; i++)
	{
		const uint8_t *e = (const uint8_t *)palette + i * (hasAlpha ? sizeof(NRgbA) : sizeof(NRgb));
		b[54 + 4 * i] = e[2];
		b[55 + 4 * i] = e[1];
		b[56 + 4 * i] = e[0];
	}
	free(palette);
	b[0] = 'B';
	b[1] = 'M';
	put32(b + 2, (uint32_t)size);
	put32(b + 10, (uint32_t)offset);
	put32(b + 14, 40);
	put32(b + 18, im->width);
	put32(b + 22, im->height);
	put16(b + 26, 1);
	put16(b + 28, bits);
	put32(b + 34, (uint32_t)(stride * im->height));
	put32(b + 38, (uint32_t)lroundf(im->horzResolution / DPI_PER_PPM));
	put32(b + 42, (uint32_t)lroundf(im->vertResolution / DPI_PER_PPM));
	put32(b + 46, colours);
	FILE *f = fopen(fileName, "wb");
	result = f && fwrite(b, 1, size, f) == size ? N_OK : N_E_IO;
	if (f && fclose(f)) result = N_E_IO;
	free(b);
	return result;
}

static int tiff_read(const char *fileName, NImage **image)
{
	uint32_t width = 0, height = 0;
	float horzResolution = 0, vertResolution = 0;
	uint16_t unit = RESUNIT_NONE;
	NImage *im;
	TIFF *t = TIFFOpen(fileName, "r");
	if (!t) return N_E_FORMAT;
	TIFFGetField(t, TIFFTAG_IMAGEWIDTH, &width);
	TIFFGetField(t, TIFFTAG_IMAGELENGTH, &height);
	TIFFGetField(t, TIFFTAG_XRESOLUTION, &horzResolution);
	TIFFGetField(t, TIFFTAG_YRESOLUTION, &vertResolution);
	TIFFGetFieldDefaulted(t, TIFFTAG_RESOLUTIONUNIT, &unit);
	float dpi = unit == RESUNIT_INCH ? 1 : unit == RESUNIT_CENTIMETER ? 2.54f : 0;
	int result = nimage_new(NPF_RGB_A, width, height, 0, horzResolution * dpi, vertResolution * dpi, 0, 0, &im);
	if (result == N_OK && !TIFFReadRGBAImageOriented(t, width, height, (uint32_t *)im->pixels, ORIENTATION_TOPLEFT, 0))
	{
		nimage_free(im);
		result = N_E_FORMAT;
	}
	TIFFClose(t);
	if (result == N_OK) *image = im;
	return result;
}

static int read_file(const char *fileName, uint8_t **data, size_t *size)
{
	FILE *f = fopen(fileName, "rb");
	long n = -1;
	if (!f) return N_E_IO;
	if (!fseek(f, 0, SEEK_END)) n = ftell(f);
	int result = n < 0 || fseek(f, 0, SEEK_SET) ? N_E_IO : !(*data = malloc((size_t)n + 1)) ? N_E_MEMORY : N_OK;
	if (result == N_OK && fread(*data, 1, n, f) != (size_t)n)
	{
		free(*data);
		result = N_E_IO;
	}
	fclose(f);
	*size = (size_t)n;
	return result;
}

static int known(const NImageFormat *f) { return f == BMP || f == TIF; }

NAPI int NImageCreateFromFile(const char *fileName, const NImageFormat *f, NImage **image)
{
	uint8_t *data;
	size_t size;
	if (!fileName || !image) return N_E_ARGUMENT_NULL;
	if (f && !known(f)) return N_E_ARGUMENT;
	int result = read_file(fileName, &data, &size);
	if (result < 0) return result;
	if (!f && size >= 4)
		f = !memcmp(data, "BM", 2) ? BMP : !memcmp(data, "II*\0", 4) || !memcmp(data, "MM\0*", 4) ? TIF : NULL;
	result = !f ? N_E_FORMAT : f == BMP ? bmp_read(data, size, image) : tiff_read(fileName, image);
	free(data);
	return result;
}

NAPI int NImageFormatGetBmp(const NImageFormat **value)
{
	if (!value) return N_E_ARGUMENT_NULL;
	*value = BMP;
	return N_OK;
}

NAPI int NImageFormatGetTiff(const NImageFormat **value)
{
	if (!value) return N_E_ARGUMENT_NULL;
	*value = TIF;
	return N_OK;
}

NAPI int NImageFormatGetFormatCount(int *value)
{
	if (!value) return N_E_ARGUMENT_NULL;
	*value = FORMAT_COUNT;
	return N_OK;
}

NAPI int NImageFormatGetFormat(int index, const NImageFormat **value)
{
	if (!value) return N_E_ARGUMENT_NULL;
	if (index < 0 || index >= FORMAT_COUNT) return N_E_INDEX;
	*value = &formats[index];
	return N_OK;
}

/* Text for a StringBuilder: without one, its length; the caller gives room for one more byte. */
static int text(const char *s, char *value)
{
	if (value) strcpy(value, s);
	return (int)strlen(s);
}

NAPI int NImageFormatGetName(const NImageFormat *f, char *value)
{
	return known(f) ? text(f->name, value) : N_E_ARGUMENT;
}

NAPI int NImageFormatGetDefaultFileExtension(const NImageFormat *f, char *value)
{
	return known(f) ? text(f->extensions[0], value) : N_E_ARGUMENT;
}

NAPI int NImageFormatGetFileFilter(const NImageFormat *f, char *value)
{
	return known(f) ? text(f->fileFilter, value) : N_E_ARGUMENT;
}

NAPI int NImageFormatCanRead(const NImageFormat *f, int *value)
{
	if (!value) return N_E_ARGUMENT_NULL;
	if (!known(f)) return N_E_ARGUMENT;
	*value = 1;
	return N_OK;
}

NAPI int NImageFormatCanWrite(const NImageFormat *f, int *value)
{
	if (!value) return N_E_ARGUMENT_NULL;
	if (!known(f)) return N_E_ARGUMENT;
	*value = f->canWrite;
	return N_OK;
}

/* FileAccess: 1 read, 2 write, 3 both. No format fitting the extension and access gives NULL. */
NAPI int NImageFormatSelect(const char *fileName, int access, const NImageFormat **value)
{
	if (!fileName || !value) return N_E_ARGUMENT_NULL;
	if (access < 1 || access > 3) return N_E_ARGUMENT;
	const char *dot = strrchr(fileName, '.');
	*value = NULL;
	for (int i = 0; i < FORMAT_COUNT && dot && !*value; i++)
		for (int j = 0; j < 2; j++)
			if (formats[i].extensions[j] && (formats[i].canWrite || !(access & 2))
				&& !strcasecmp(dot + 1, formats[i].extensions[j])) *value = &formats[i];
	return N_OK;
}

NAPI int NImageFormatSaveImageToFile(const NImageFormat *f, const NImage *im, const char *fileName)
{
	if (!im || !fileName) return N_E_ARGUMENT_NULL;
	if (!known(f)) return N_E_ARGUMENT;
	return f->canWrite ? bmp_write(im, fileName) : N_E_NOT_SUPPORTED;
}
