/*
 * Stand-in for the fingerprint engine's native libraries (NImages.dll, NFRecord.dll,
 * VFExtractor.dll, VFMatcher.dll and NCore's native side), which cannot be had here.
 * Own code, written from the managed callers in this repository. One shared library is built
 * from these files and copied under each DLL name; images and records are heap structures of
 * the layouts below, so their handles pass between the copies.
 */
#ifndef NSTUB_H
#define NSTUB_H

#include <stddef.h>
#include <stdint.h>

#define NAPI __attribute__((visibility("default")))

/* Result codes: negative is a failure, which NResult.Check turns into NeurotecException. */
#define N_OK 0
#define N_E_FAILED (-1)
#define N_E_ARGUMENT_NULL (-2)
#define N_E_ARGUMENT (-3)
#define N_E_INDEX (-4)
#define N_E_FORMAT (-5)
#define N_E_IO (-6)
#define N_E_MEMORY (-7)
#define N_E_NOT_SUPPORTED (-8)
#define N_E_PARAMETER (-9)

/* Packed pixel formats, as NPixelFormat.cs defines them. */
#define NPF_MONOCHROME 0x00001001u
#define NPF_GRAYSCALE 0x00301001u
#define NPF_GRAYSCALE_W 0x00401001u
#define NPF_RGB 0x00303003u
#define NPF_RGB_A 0x00303103u
#define NPF_RGB_PA 0x00303203u
#define NPF_INDEXED1 0x01303003u
#define NPF_INDEXED4 0x03303003u
#define NPF_INDEXED8 0x04303003u

typedef struct { uint8_t red, green, blue; } NRgb;
typedef struct { uint8_t red, green, blue, alpha; } NRgbA;

/* An image in native memory; rows are stride bytes apart, top row first. */
typedef struct
{
	uint32_t pixelFormat;
	uint32_t width, height;
	size_t stride;
	float horzResolution, vertResolution;
	uint8_t *pixels;
	void *palette; /* NRgbA entries when paletteHasAlpha, else NRgb; 2^bits entries */
	uint32_t paletteLength;
	int paletteHasAlpha;
} NImage;

/* Image helpers shared by the image and format entry points (nimages.c). A zero stride means
 * rows packed without padding; indexed images get a zeroed palette of at least 2^bits entries. */
int nimage_new(uint32_t pixelFormat, uint32_t width, uint32_t height, size_t stride, float horzResolution,
	float vertResolution, uint32_t paletteLength, int paletteHasAlpha, NImage **image);
void nimage_free(NImage *image);

/* Bitmap data entry points (nimages.c), also used for BMP files. Recording 1 is bottom-up: the
 * buffer starts with the bottom row. The save modes (BmpSaveMode) used here: */
#define BMP_MODE_INDEXED8 3
#define BMP_MODE_RGB24 11
#define BMP_MODE_ARGB32 14
NAPI int BmpLoadImageFromData(int bitsPerPixel, int paletteHasAlpha, uint32_t paletteLength, uint32_t alphaMask,
	uint32_t redMask, uint32_t greenMask, uint32_t blueMask, int alphaIsPremultiplied, int recording,
	uint32_t width, uint32_t height, size_t stride, const uint8_t *pixels, float horzResolution,
	float vertResolution, NImage **image);
NAPI int BmpGetDefaultDataSaveMode(const NImage *image, int *mode);
NAPI int BmpSaveImageToData(const NImage *image, int mode, uint8_t *pixels, size_t stride, int recording,
	void **palette, uint32_t *paletteLength, int *paletteHasAlpha);

/* Record parts; each matches the sequential layout of its C# struct (NFRecordTypes.cs). */
typedef struct
{
	uint16_t x, y;
	int32_t type; /* NFMinutiaType: 0 unknown, 1 end, 2 bifurcation */
	uint8_t angle; /* pi/128 units */
	uint8_t quality, curvature, g;
} NFMinutia;

typedef struct
{
	int32_t index; /* -1 for an empty slot */
	uint8_t ridgeCount;
} NFMinutiaNeighbour;

/* A fingerprint record in native memory. */
typedef struct
{
	uint16_t width, height, horzResolution, vertResolution;
	int32_t position, impressionType;
	uint8_t quality, g;
	int32_t minutiaCount, minutiaCapacity;
	NFMinutia *minutiae;
	int32_t neighbourCount; /* neighbour slots for every minutia */
	NFMinutiaNeighbour *neighbours; /* minutiaCount * neighbourCount, minutia by minutia */
} NFRec;

/* Record helpers shared by the record, extractor and matcher entry points (nfrecord.c). */
NFRec *nfrec_new(uint16_t width, uint16_t height, uint16_t horzResolution, uint16_t vertResolution);
void nfrec_free(NFRec *record);
int nfrec_add_minutia(NFRec *record, const NFMinutia *minutia);
/* Gives every minutia count neighbour slots, all empty; call after the minutiae are added. */
int nfrec_set_neighbour_count(NFRec *record, int count);
NFMinutiaNeighbour *nfrec_neighbours(const NFRec *record, int minutiaIndex);
size_t nfrec_packed_size(const NFRec *record);
void nfrec_pack(const NFRec *record, uint8_t *buffer);
/* Reads a packed record; a negative code when the buffer is not one. */
int nfrec_unpack(const uint8_t *buffer, size_t size, NFRec **record);

/* Shared by the extractor and the matcher (vfmatch.c). */

/* A parameter of NParameters's protocol: its id, type id, the offset of its value in a settings
 * structure, and the values it takes (the list when there is one, else min to max). */
#define NPT_BYTE 1
#define NPT_UINT 5
#define NPT_INT 6
#define NPT_BOOL 10
typedef struct
{
	uint16_t id, type, offset, valueCount;
	int64_t min, max;
	const uint32_t *values;
} VfParam;

#define VF_MODE_COUNT 26
extern const uint32_t vf_modes[VF_MODE_COUNT];
/* Get or set (set nonzero) the parameter that parameterId names; settings is the handle. */
int vf_parameter(const VfParam *table, int count, void *settings, uint32_t parameterId, void *value, int set);

/* Minutiae prepared for matching. */
typedef struct VfSet VfSet;
VfSet *vf_set_new(const NFRec *record);
void vf_set_free(VfSet *set);
/* Score of b against a with a rotation of at most maxRotation (pi/128 units); when mates is not
 * NULL, mates[i] is the minutia of b that a's minutia i was paired with, or -1. */
int vf_match(const VfSet *a, const VfSet *b, int maxRotation, int *mates);

#endif
