/*
 * Stand-in for NFRecord.dll: fingerprint records in native memory and their packed form, a
 * format of this stand-in's own. Own code, written from NFRecord.cs and its callers.
 */
#include <stdlib.h>
#include <string.h>
#include "nstub.h"

#define HEADER_SIZE 28
#define MINUTIA_SIZE 9
#define NEIGHBOUR_SIZE 3

NFRec *nfrec_new(uint16_t width, uint16_t height, uint16_t horzResolution, uint16_t vertResolution)
{
	NFRec *r = calloc(1, sizeof(NFRec));
	if (!r) return NULL;
	r->width = width;
	r->height = height;
	r->horzResolution = horzResolution;
	r->vertResolution = vertResolution;
	return r;
}

void nfrec_free(NFRec *r)
{
	if (!r) return;
	free(r->minutiae);
	free(r->neighbours);
	free(r);
}

int nfrec_add_minutia(NFRec *r, const NFMinutia *m)
{
	if (r->minutiaCount == 255) return N_E_ARGUMENT;
	if (r->minutiaCount == r->minutiaCapacity)
	{
		int capacity = r->minutiaCapacity ? r->minutiaCapacity * 2 : 32;
		NFMinutia *p = realloc(r->minutiae, capacity * sizeof(NFMinutia));
		if (!p) return N_E_MEMORY;
		r->minutiae = p;
		r->minutiaCapacity = capacity;
	}
	r->minutiae[r->minutiaCount++] = *m;
	return N_OK;
}

int nfrec_set_neighbour_count(NFRec *r, int count)
{
	NFMinutiaNeighbour *p = NULL;
	int n = r->minutiaCount * count;
	if (count < 0 || count > 255) return N_E_ARGUMENT;
	if (n > 0)
	{
		if (!(p = malloc(n * sizeof(NFMinutiaNeighbour)))) return N_E_MEMORY;
		for (int i = 0; i < n; i++)
		{
			p[i].index = -1;
			p[i].ridgeCount = 0;
		}
	}
	free(r->neighbours);
	r->neighbours = p;
	r->neighbourCount = count;
	return N_OK;
}

NFMinutiaNeighbour *nfrec_neighbours(const NFRec *r, int minutiaIndex)
{
	return r->neighbours + (size_t)minutiaIndex * r->neighbourCount;
}

size_t nfrec_packed_size(const NFRec *r)
{
	return HEADER_SIZE + (size_t)r->minutiaCount * (MINUTIA_SIZE + (size_t)r->neighbourCount * NEIGHBOUR_SIZE);
}

static void put16(uint8_t *p, uint32_t v) { p[0] = (uint8_t)v; p[1] = (uint8_t)(v >> 8); }
static void put32(uint8_t *p, uint32_t v) { put16(p, v); put16(p + 2, v >> 16); }
static uint32_t get16(const uint8_t *p) { return p[0] | (uint32_t)p[1] << 8; }
static uint32_t get32(const uint8_t *p) { return get16(p) | get16(p + 2) << 16; }

static uint32_t checksum(const uint8_t *p, size_t n)
{
	uint32_t h = 2166136261u;
	for (size_t i = 0; i < n; i++) h = (h ^ p[i]) * 16777619u;
	return h;
}

void nfrec_pack(const NFRec *r, uint8_t *b)
{
	size_t size = nfrec_packed_size(r);
	uint8_t *p = b + HEADER_SIZE;
	memcpy(b, "NFRS", 4);
	put32(b + 4, (uint32_t)size);
	put16(b + 12, r->width);
	put16(b + 14, r->height);
	put16(b + 16, r->horzResolution);
	put16(b + 18, r->vertResolution);
	b[20] = (uint8_t)r->position;
	b[21] = (uint8_t)r->impressionType;
	b[22] = r->quality;
	b[23] = r->g;
	put16(b + 24, (uint32_t)r->minutiaCount);
	b[26] = (uint8_t)r->neighbourCount;
	b[27] = 0;
	for (int i = 0; i < r->minutiaCount; i++, p += MINUTIA_SIZE)
	{
		const NFMinutia *m = &r->minutiae[i];
		put16(p, m->x);
		put16(p + 2, m->y);
		p[4] = (uint8_t)m->type;
		p[5] = m->angle;
		p[6] = m->quality;
		p[7] = m->curvature;
		p[8] = m->g;
	}
	for (int i = 0; i < r->minutiaCount * r->neighbourCount; i++, p += NEIGHBOUR_SIZE)
	{
		put16(p, r->neighbours[i].index < 0 ? 0xFFFF : (uint32_t)r->neighbours[i].index);
		p[2] = r->neighbours[i].ridgeCount;
	}
	put32(b + 8, checksum(b + 12, size - 12));
}

/* Checks magic, size and checksum of a packed record. */
static int check_packed(const uint8_t *b, size_t size)
{
	if (!b) return N_E_ARGUMENT_NULL;
	if (size < HEADER_SIZE || memcmp(b, "NFRS", 4) != 0 || get32(b + 4) != size) return N_E_FORMAT;
	if (get32(b + 8) != checksum(b + 12, size - 12)) return N_E_FORMAT;
	if (size != HEADER_SIZE + get16(b + 24) * (MINUTIA_SIZE + (size_t)b[26] * NEIGHBOUR_SIZE)) return N_E_FORMAT;
	return N_OK;
}

int nfrec_unpack(const uint8_t *b, size_t size, NFRec **out)
{
	int result = check_packed(b, size);
	if (result < 0) return result;
	NFRec *r = nfrec_new(get16(b + 12), get16(b + 14), get16(b + 16), get16(b + 18));
	if (!r) return N_E_MEMORY;
	r->position = b[20];
	r->impressionType = b[21];
	r->quality = b[22];
	r->g = b[23];
	int count = get16(b + 24);
	const uint8_t *p = b + HEADER_SIZE;
	for (int i = 0; i < count; i++, p += MINUTIA_SIZE)
	{
		NFMinutia m = { get16(p), get16(p + 2), p[4], p[5], p[6], p[7], p[8] };
		if ((result = nfrec_add_minutia(r, &m)) < 0) { nfrec_free(r); return result; }
	}
	if ((result = nfrec_set_neighbour_count(r, b[26])) < 0) { nfrec_free(r); return result; }
	for (int i = 0; i < count * r->neighbourCount; i++, p += NEIGHBOUR_SIZE)
	{
		uint32_t index = get16(p);
		r->neighbours[i].index = index == 0xFFFF ? -1 : (int32_t)index;
		r->neighbours[i].ridgeCount = p[2];
	}
	*out = r;
	return N_OK;
}

/* NFRecordInfo.InfoData */
typedef struct { uint8_t majorVersion, minorVersion; uint16_t size; uint8_t headerSize; } NFRecordInfoData;

NAPI int NFRecordCreateFromMemory(const uint8_t *buffer, size_t size, uint32_t flags, NFRecordInfoData *info, NFRec **hRecord)
{
	(void)flags;
	if (!hRecord) return N_E_ARGUMENT_NULL;
	*hRecord = NULL;
	int result = nfrec_unpack(buffer, size, hRecord);
	if (result < 0) return result;
	if (info)
	{
		info->majorVersion = 1;
		info->minorVersion = 0;
		info->size = (uint16_t)size;
		info->headerSize = HEADER_SIZE;
	}
	return N_OK;
}

NAPI void NFRecordFree(NFRec *r) { nfrec_free(r); }

NAPI int NFRecordGetSize(NFRec *r, uint32_t flags, size_t *size)
{
	(void)flags;
	if (!r || !size) return N_E_ARGUMENT_NULL;
	*size = nfrec_packed_size(r);
	return N_OK;
}

NAPI int NFRecordSaveToMemory(NFRec *r, uint8_t *buffer, size_t bufferSize, uint32_t flags, size_t *size)
{
	(void)flags;
	if (!r || !buffer || !size) return N_E_ARGUMENT_NULL;
	size_t need = nfrec_packed_size(r);
	if (bufferSize < need) return N_E_ARGUMENT;
	nfrec_pack(r, buffer);
	*size = need;
	return N_OK;
}

#define GETTER(name, type, field) \
	NAPI int name(NFRec *r, type *value) \
	{ \
		if (!r || !value) return N_E_ARGUMENT_NULL; \
		*value = r->field; \
		return N_OK; \
	}

GETTER(NFRecordGetWidth, uint16_t, width)
GETTER(NFRecordGetHeight, uint16_t, height)
GETTER(NFRecordGetHorzResolution, uint16_t, horzResolution)
GETTER(NFRecordGetVertResolution, uint16_t, vertResolution)
GETTER(NFRecordGetQuality, uint8_t, quality)
GETTER(NFRecordGetG, uint8_t, g)
GETTER(NFRecordGetMinutiaCount, int32_t, minutiaCount)

NAPI int NFRecordGetMinutia(NFRec *r, int index, NFMinutia *value)
{
	if (!r || !value) return N_E_ARGUMENT_NULL;
	if (index < 0 || index >= r->minutiaCount) return N_E_INDEX;
	*value = r->minutiae[index];
	return N_OK;
}

NAPI int NFRecordGetMinutiaNeighbourCount(NFRec *r, int minutiaIndex, int32_t *value)
{
	if (!r || !value) return N_E_ARGUMENT_NULL;
	if (minutiaIndex < 0 || minutiaIndex >= r->minutiaCount) return N_E_INDEX;
	*value = r->neighbourCount;
	return N_OK;
}

NAPI int NFRecordGetMinutiaNeighbours(NFRec *r, int minutiaIndex, NFMinutiaNeighbour *values)
{
	if (!r || !values) return N_E_ARGUMENT_NULL;
	if (minutiaIndex < 0 || minutiaIndex >= r->minutiaCount) return N_E_INDEX;
	memcpy(values, nfrec_neighbours(r, minutiaIndex), r->neighbourCount * sizeof(NFMinutiaNeighbour));
	return N_OK;
}

NAPI int NFRecordGetGMem(const uint8_t *buffer, size_t size, uint8_t *value)
{
	if (!value) return N_E_ARGUMENT_NULL;
	int result = check_packed(buffer, size);
	if (result < 0) return result;
	*value = buffer[23];
	return N_OK;
}

/* NCore's native side: frees what these libraries hand out. */
NAPI void NFree(void *p) { free(p); }
