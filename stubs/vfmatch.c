/*
 * Stand-in code shared by VFExtractor.dll and VFMatcher.dll: NParameters's protocol over a table
 * of parameters, and minutia matching. Own code, written from the managed callers.
 */
#include <math.h>
#include <stdlib.h>
#include <string.h>
#include "nstub.h"

const uint32_t vf_modes[VF_MODE_COUNT] = { 0, 100, 200, 201, 300, 400, 401, 500, 600, 700, 800, 810, 811, 900,
	1000, 1100, 1200, 1300, 1400, 1500, 1600, 1700, 1800, 1900, 2000, 2100 };

int vf_parameter(const VfParam *table, int count, void *settings, uint32_t parameterId, void *value, int set)
{
	const VfParam *p = table;
	while (p < table + count && p->id != (parameterId & 0xFFFF)) p++;
	if (p == table + count || (parameterId >> 16 & 0xFF) != 0) return N_E_PARAMETER;
	if (!value) return N_E_ARGUMENT_NULL;
	if (parameterId >> 24 == 1 && !set)
	{
		*(int32_t *)value = p->type;
		return N_OK;
	}
	if (parameterId >> 24 != 0) return N_E_PARAMETER;
	if (!settings) return N_E_ARGUMENT_NULL;
	uint8_t *field = (uint8_t *)settings + p->offset;
	size_t size = p->type == NPT_BYTE ? 1 : 4;
	if (!set)
	{
		memcpy(value, field, size);
		return N_OK;
	}
	int64_t v = p->type == NPT_BYTE ? *(uint8_t *)value : p->type == NPT_UINT ? *(uint32_t *)value : *(int32_t *)value;
	if (p->type == NPT_BOOL) v = v != 0;
	if (p->values)
	{
		int i = 0;
		while (i < p->valueCount && p->values[i] != v) i++;
		if (i == p->valueCount) return N_E_ARGUMENT;
	}
	else if (v < p->min || v > p->max) return N_E_ARGUMENT;
	uint32_t u = (uint32_t)v;
	if (size == 1) *field = (uint8_t)u;
	else memcpy(field, &u, 4);
	return N_OK;
}

#define PI 3.14159265f
#define NB 10 /* neighbours in a minutia's local structure */
#define NB_RADIUS 100.0f
#define ANCHORS 24
#define DIST_TOL 8.0f
#define ANGLE_TOL 0.35f

typedef struct { float d, a, b; } Nb; /* distance, direction to and angle of a neighbour, relative to the minutia's angle */
typedef struct { float x, y, a; int type, count; Nb nb[NB]; } Pt;
struct VfSet { int count; Pt *p; float box[4]; };
typedef struct { int i, j; float cost; } Pair;

static float wrap(float a) { return remainderf(a, 2 * PI); }

VfSet *vf_set_new(const NFRec *r)
{
	VfSet *s = calloc(1, sizeof(VfSet));
	if (!s || !(s->p = calloc(r->minutiaCount + 1, sizeof(Pt))))
	{
		free(s);
		return NULL;
	}
	s->count = r->minutiaCount;
	s->box[0] = s->box[1] = 1e9f;
	s->box[2] = s->box[3] = -1e9f;
	for (int i = 0; i < s->count; i++)
	{
		Pt *p = &s->p[i];
		p->x = r->minutiae[i].x;
		p->y = r->minutiae[i].y;
		p->a = r->minutiae[i].angle * PI / 128;
		p->type = r->minutiae[i].type;
		s->box[0] = fminf(s->box[0], p->x);
		s->box[1] = fminf(s->box[1], p->y);
		s->box[2] = fmaxf(s->box[2], p->x);
		s->box[3] = fmaxf(s->box[3], p->y);
	}
	for (int i = 0; i < s->count; i++)
	{
		Pt *p = &s->p[i];
		for (int j = 0; j < s->count; j++)
		{
			float dx = s->p[j].x - p->x, dy = s->p[j].y - p->y, d = hypotf(dx, dy);
			if (j == i || d > NB_RADIUS || (p->count == NB && d >= p->nb[NB - 1].d)) continue;
			int k = p->count < NB ? p->count++ : NB - 1;
			for (; k > 0 && p->nb[k - 1].d > d; k--) p->nb[k] = p->nb[k - 1];
			p->nb[k] = (Nb){ d, wrap(atan2f(dy, dx) - p->a), wrap(s->p[j].a - p->a) };
		}
	}
	return s;
}

void vf_set_free(VfSet *s)
{
	if (!s) return;
	free(s->p);
	free(s);
}

/* Neighbours of p and q that agree in distance and relative directions, each used once. */
static int similarity(const Pt *p, const Pt *q)
{
	int used = 0, n = 0;
	for (int i = 0; i < p->count; i++)
	{
		int best = -1;
		float bestCost = 3;
		for (int j = 0; j < q->count; j++)
		{
			float cost = fabsf(p->nb[i].d - q->nb[j].d) / 8 + fabsf(wrap(p->nb[i].a - q->nb[j].a)) / 0.3f
				+ fabsf(wrap(p->nb[i].b - q->nb[j].b)) / 0.5f;
			if (!(used >> j & 1) && cost < bestCost) bestCost = cost, best = j;
		}
		if (best >= 0) used |= 1 << best, n++;
	}
	return n;
}

static int by_cost(const void *x, const void *y)
{
	float a = ((const Pair *)x)->cost, b = ((const Pair *)y)->cost;
	return (a > b) - (a < b);
}

/* Pairs a's minutiae, moved by rotation rot about the origin and then by (tx, ty), with b's. */
static int pair(const VfSet *a, const VfSet *b, float rot, float tx, float ty, Pair *pairs, int *mates)
{
	float c = cosf(rot), s = sinf(rot);
	int n = 0, m = 0;
	for (int i = 0; i < a->count; i++)
	{
		const Pt *p = &a->p[i];
		float x = c * p->x - s * p->y + tx, y = s * p->x + c * p->y + ty;
		for (int j = 0; j < b->count; j++)
		{
			float d = hypotf(b->p[j].x - x, b->p[j].y - y), da = fabsf(wrap(b->p[j].a - p->a - rot));
			if (d < DIST_TOL && da < ANGLE_TOL) pairs[n++] = (Pair){ i, j, d / DIST_TOL + da / ANGLE_TOL };
		}
	}
	qsort(pairs, n, sizeof(Pair), by_cost);
	uint8_t usedB[256] = { 0 };
	for (int i = 0; i < a->count; i++) mates[i] = -1;
	for (int k = 0; k < n; k++)
		if (mates[pairs[k].i] < 0 && !usedB[pairs[k].j])
		{
			mates[pairs[k].i] = pairs[k].j;
			usedB[pairs[k].j] = 1;
			pairs[m++] = pairs[k];
		}
	return m;
}

/* Minutiae of a that fall inside b's minutia box once moved. */
static int inside(const VfSet *a, const VfSet *b, float rot, float tx, float ty)
{
	float c = cosf(rot), s = sinf(rot);
	int n = 0;
	for (int i = 0; i < a->count; i++)
	{
		float x = c * a->p[i].x - s * a->p[i].y + tx, y = s * a->p[i].x + c * a->p[i].y + ty;
		n += x > b->box[0] - DIST_TOL && y > b->box[1] - DIST_TOL && x < b->box[2] + DIST_TOL && y < b->box[3] + DIST_TOL;
	}
	return n;
}

/* -12 log10 of the chance that unrelated prints pair this many minutiae (a Poisson count whose
 * mean grows with the minutiae on both sides), less a margin. */
static int score(float mates, float na, float nb, float margin)
{
	float lambda = fmaxf(0.002f * na * nb, 1e-3f), s = 12 / logf(10) * (mates * logf(1 / lambda) + lgammaf(mates + 1) + lambda) - margin;
	return mates > lambda && s > 0 ? (int)lrintf(s) : 0;
}

int vf_match(const VfSet *a, const VfSet *b, int maxRotation, int *mates)
{
	if (a->count < 2 || b->count < 2) return 0;
	float maxRot = (maxRotation > 128 ? 128 : maxRotation) * PI / 128;
	/* two decades, and more for rotations beyond 45 degrees: more alignments, more chance pairings */
	float margin = 24 + 12 * log10f(fmaxf(1, (maxRot + ANGLE_TOL) / (PI / 4 + ANGLE_TOL)));
	Pair *anchors = malloc(sizeof(Pair) * a->count * b->count), *pairs = malloc(sizeof(Pair) * a->count * b->count);
	int current[256], n = 0, best = 0;
	if (mates) for (int i = 0; i < a->count; i++) mates[i] = -1;
	if (!anchors || !pairs)
	{
		free(anchors);
		free(pairs);
		return N_E_MEMORY;
	}
	for (int i = 0; i < a->count; i++)
		for (int j = 0; j < b->count; j++)
			if (fabsf(wrap(b->p[j].a - a->p[i].a)) <= maxRot + ANGLE_TOL)
			{
				int s = similarity(&a->p[i], &b->p[j]);
				if (s >= 2) anchors[n++] = (Pair){ i, j, -s };
			}
	qsort(anchors, n, sizeof(Pair), by_cost);
	for (int k = 0; k < n && k < ANCHORS; k++)
	{
		const Pt *p = &a->p[anchors[k].i], *q = &b->p[anchors[k].j];
		float rot = wrap(q->a - p->a), tx = q->x - (cosf(rot) * p->x - sinf(rot) * p->y), ty = q->y - (sinf(rot) * p->x + cosf(rot) * p->y);
		int m = pair(a, b, rot, tx, ty, pairs, current);
		if (m >= 2)
		{
			float ax = 0, ay = 0, bx = 0, by = 0, dot = 0, cross = 0;
			for (int t = 0; t < m; t++)
			{
				ax += a->p[pairs[t].i].x, ay += a->p[pairs[t].i].y;
				bx += b->p[pairs[t].j].x, by += b->p[pairs[t].j].y;
			}
			ax /= m, ay /= m, bx /= m, by /= m;
			for (int t = 0; t < m; t++)
			{
				float ux = a->p[pairs[t].i].x - ax, uy = a->p[pairs[t].i].y - ay;
				float vx = b->p[pairs[t].j].x - bx, vy = b->p[pairs[t].j].y - by;
				dot += ux * vx + uy * vy;
				cross += ux * vy - uy * vx;
			}
			rot = atan2f(cross, dot);
			tx = bx - (cosf(rot) * ax - sinf(rot) * ay);
			ty = by - (sinf(rot) * ax + cosf(rot) * ay);
			m = pair(a, b, rot, tx, ty, pairs, current);
		}
		if (fabsf(rot) > maxRot) continue;
		float c = cosf(-rot), s = sinf(-rot), mated = 0;
		for (int t = 0; t < m; t++) mated += a->p[pairs[t].i].type == b->p[pairs[t].j].type ? 1 : 0.25f;
		int sc = score(mated, fmaxf(inside(a, b, rot, tx, ty), a->count / 2.0f), fmaxf(inside(b, a, -rot, -(c * tx - s * ty), -(s * tx + c * ty)), b->count / 2.0f), margin);
		if (sc > best)
		{
			best = sc;
			if (mates) memcpy(mates, current, sizeof(int) * a->count);
		}
	}
	free(anchors);
	free(pairs);
	return best;
}
