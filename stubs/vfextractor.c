/*
 * Stand-in for VFExtractor.dll: minutia extraction from grayscale images, and generalization of
 * several templates of one finger. Own code, written from VFExtractor.cs and its callers.
 */
#include <math.h>
#include <stdlib.h>
#include <string.h>
#include "nstub.h"

typedef struct
{
	int32_t templateSize, returnedImage;
	uint32_t mode;
	int32_t useQuality;
	uint8_t qualityThreshold;
	int32_t generalizationThreshold;
	uint8_t generalizationMaximalRotation;
} Extractor;

static const Extractor defaults = { 256, 1, 0, 1, 40, 48, 32 };
static const uint32_t templateSizes[] = { 0, 256 };
static const VfParam params[] = {
	{ 100, NPT_INT, offsetof(Extractor, templateSize), 2, 0, 0, templateSizes },
	{ 190, NPT_INT, offsetof(Extractor, returnedImage), 0, 0, 2, NULL },
	{ 1000, NPT_UINT, offsetof(Extractor, mode), VF_MODE_COUNT, 0, 0, vf_modes },
	{ 900, NPT_BOOL, offsetof(Extractor, useQuality), 0, 0, 1, NULL },
	{ 910, NPT_BYTE, offsetof(Extractor, qualityThreshold), 0, 0, 100, NULL },
	{ 300, NPT_INT, offsetof(Extractor, generalizationThreshold), 0, 0, INT32_MAX, NULL },
	{ 301, NPT_BYTE, offsetof(Extractor, generalizationMaximalRotation), 0, 0, 255, NULL },
};

NAPI int VfeGetParameter(Extractor *e, uint32_t id, void *value) { return vf_parameter(params, 7, e, id, value, 0); }
NAPI int VfeSetParameter(Extractor *e, uint32_t id, void *value) { return vf_parameter(params, 7, e, id, value, 1); }
NAPI int VfeIsRegistered(void) { return 0; }

NAPI int VfeCreate(Extractor **e)
{
	if (!e) return N_E_ARGUMENT_NULL;
	if (!(*e = malloc(sizeof(Extractor)))) return N_E_MEMORY;
	**e = defaults;
	return N_OK;
}

NAPI int VfeFree(Extractor *e)
{
	free(e);
	return N_OK;
}

NAPI int VfeReset(Extractor *e)
{
	if (!e) return N_E_ARGUMENT_NULL;
	*e = defaults;
	return N_OK;
}

#define PI 3.14159265f
#define ORIENTATIONS 16
#define NEIGHBOURS 8
#define MIN_MINUTIAE 5

static const int dx8[8] = { 0, 1, 1, 1, 0, -1, -1, -1 }, dy8[8] = { -1, -1, 0, 1, 1, 1, 0, -1 };

/* Working images of one extraction, w * h each. */
typedef struct
{
	int w, h;
	float *gray, *mean, *dev, *theta, *coh, *norm, *t1, *t2, *t3;
	double *sum;
	int *dist;
	uint8_t *ridge, *skel;
	float period;
} Work;

/* Mean of src over the (2r+1)^2 window about each pixel, clipped to the image. */
static void box(Work *k, const float *src, float *dst, int r)
{
	int w = k->w, h = k->h;
	double *s = k->sum;
	for (int y = 0; y < h; y++)
	{
		double row = 0;
		for (int x = 0; x < w; x++)
		{
			row += src[y * w + x];
			s[(y + 1) * (w + 1) + x + 1] = s[y * (w + 1) + x + 1] + row;
		}
	}
	for (int y = 0; y < h; y++)
		for (int x = 0; x < w; x++)
		{
			int x0 = x > r ? x - r : 0, y0 = y > r ? y - r : 0, x1 = x + r + 1 < w ? x + r + 1 : w, y1 = y + r + 1 < h ? y + r + 1 : h;
			dst[y * w + x] = (float)((s[y1 * (w + 1) + x1] - s[y0 * (w + 1) + x1] - s[y1 * (w + 1) + x0] + s[y0 * (w + 1) + x0]) / ((x1 - x0) * (y1 - y0)));
		}
}

/* Local mean and deviation, ridge orientation and its coherence, the foreground and each
 * pixel's distance from the background (chamfer, in thirds of a pixel). */
static void orient(Work *k)
{
	int w = k->w, h = k->h, n = w * h;
	for (int i = 0; i < n; i++) k->t1[i] = k->gray[i] * k->gray[i];
	box(k, k->gray, k->mean, 8);
	box(k, k->t1, k->dev, 8);
	for (int i = 0; i < n; i++) k->dev[i] = sqrtf(fmaxf(k->dev[i] - k->mean[i] * k->mean[i], 0));
	memset(k->t1, 0, n * sizeof(float));
	memset(k->t2, 0, n * sizeof(float));
	memset(k->t3, 0, n * sizeof(float));
	for (int y = 1; y < h - 1; y++)
		for (int x = 1; x < w - 1; x++)
		{
			const float *g = k->gray + y * w + x;
			float gx = g[1 - w] + 2 * g[1] + g[1 + w] - g[-1 - w] - 2 * g[-1] - g[w - 1];
			float gy = g[w - 1] + 2 * g[w] + g[w + 1] - g[-w - 1] - 2 * g[-w] - g[1 - w];
			k->t1[y * w + x] = gx * gx - gy * gy;
			k->t2[y * w + x] = 2 * gx * gy;
			k->t3[y * w + x] = gx * gx + gy * gy;
		}
	box(k, k->t1, k->theta, 8);
	box(k, k->t2, k->coh, 8);
	box(k, k->t3, k->t1, 8);
	for (int i = 0; i < n; i++)
	{
		float c = k->theta[i], s = k->coh[i];
		k->theta[i] = 0.5f * atan2f(s, c) + PI / 2;
		k->coh[i] = sqrtf(c * c + s * s) / (k->t1[i] + 1e-3f);
		k->t2[i] = k->dev[i] > 12 && k->coh[i] > 0.25f;
	}
	box(k, k->t2, k->t3, 8);
	for (int i = 0; i < n; i++) k->dist[i] = k->t3[i] > 0.5f ? 1 << 20 : 0;
	for (int pass = 0; pass < 2; pass++)
		for (int t = 0; t < n; t++)
		{
			int i = pass ? n - 1 - t : t, x = i % w, y = i / w, s = pass ? -1 : 1;
			for (int d = 6; d < 10 && k->dist[i]; d++)
			{
				int nx = x + s * dx8[d % 8], ny = y + s * dy8[d % 8], v = nx >= 0 && ny >= 0 && nx < w && ny < h ? k->dist[ny * w + nx] : 0;
				if (v + 3 + d % 2 < k->dist[i]) k->dist[i] = v + 3 + d % 2;
			}
		}
	for (int i = 0; i < n; i++) k->norm[i] = k->dist[i] ? (k->gray[i] - k->mean[i]) / (k->dev[i] + 1) : 0;
}

static int by_value(const void *a, const void *b)
{
	float x = *(const float *)a, y = *(const float *)b;
	return (x > y) - (x < y);
}

/* Mean ridge period: the spacing of the dark minima across the ridges in clear blocks. */
static float ridge_period(Work *k)
{
	int w = k->w, h = k->h, n = 0;
	float *v = k->t1;
	for (int cy = 16; cy < h - 16; cy += 12)
		for (int cx = 16; cx < w - 16; cx += 12)
		{
			int i = cy * w + cx, count = 0;
			if (k->dist[i] < 60 || k->coh[i] < 0.5f) continue;
			float c = cosf(k->theta[i]), s = sinf(k->theta[i]), p[33], q[33], first = 0, last = 0;
			for (int t = -16; t <= 16; t++)
			{
				p[t + 16] = 0;
				for (int u = -4; u <= 4; u++)
					p[t + 16] += k->norm[(int)lrintf(cy + t * c + u * s) * w + (int)lrintf(cx - t * s + u * c)];
			}
			for (int t = 1; t < 32; t++) q[t] = p[t - 1] + 2 * p[t] + p[t + 1];
			for (int t = 2; t < 31; t++)
				if (q[t] < q[t - 1] && q[t] <= q[t + 1] && q[t] < 0)
				{
					float d = q[t - 1] - 2 * q[t] + q[t + 1], pos = t + (d > 0 ? 0.5f * (q[t - 1] - q[t + 1]) / d : 0);
					if (!count++) first = pos;
					last = pos;
				}
			if (count >= 3 && (last - first) / (count - 1) >= 3 && (last - first) / (count - 1) <= 25) v[n++] = (last - first) / (count - 1);
		}
	if (!n) return 9;
	qsort(v, n, sizeof(float), by_value);
	float sum = 0;
	for (int i = n / 4; i < n - n / 4; i++) sum += v[i];
	return sum / (n - n / 4 * 2);
}

/* Binarises with Gabor filters tuned to the ridge period, one per quantised orientation. */
static int binarise(Work *k)
{
	int w = k->w, h = k->h, r = (int)ceilf(k->period), size = 2 * r + 1, pw = w + 2 * r;
	float sa = 0.5f * k->period, sc = 0.4f * k->period;
	float *kernels = malloc(sizeof(float) * ORIENTATIONS * size * size), *pad = calloc((size_t)pw * (h + 2 * r), sizeof(float));
	if (!kernels || !pad)
	{
		free(kernels);
		free(pad);
		return N_E_MEMORY;
	}
	for (int o = 0; o < ORIENTATIONS; o++)
	{
		float c = cosf(o * PI / ORIENTATIONS), s = sinf(o * PI / ORIENTATIONS), *kn = kernels + o * size * size, ks = 0, gs = 0;
		for (int v = -r; v <= r; v++)
			for (int u = -r; u <= r; u++)
			{
				float along = u * c + v * s, across = v * c - u * s, g = expf(-along * along / (2 * sa * sa) - across * across / (2 * sc * sc));
				kn[(v + r) * size + u + r] = g * cosf(2 * PI * across / k->period);
				ks += kn[(v + r) * size + u + r];
				gs += g;
			}
		for (int v = -r; v <= r; v++)
			for (int u = -r; u <= r; u++)
			{
				float along = u * c + v * s, across = v * c - u * s;
				kn[(v + r) * size + u + r] -= ks / gs * expf(-along * along / (2 * sa * sa) - across * across / (2 * sc * sc));
			}
	}
	for (int y = 0; y < h; y++) memcpy(pad + (size_t)(y + r) * pw + r, k->norm + y * w, w * sizeof(float));
	for (int y = 0; y < h; y++)
		for (int x = 0; x < w; x++)
		{
			int i = y * w + x;
			k->ridge[i] = 0;
			if (!k->dist[i] || x == 0 || y == 0 || x == w - 1 || y == h - 1) continue;
			const float *kn = kernels + ((int)lrintf(k->theta[i] / PI * ORIENTATIONS) % ORIENTATIONS) * size * size;
			float sum = 0;
			for (int v = 0; v < size; v++)
			{
				const float *row = pad + (size_t)(y + v) * pw + x, *kr = kn + v * size;
				for (int u = 0; u < size; u++) sum += row[u] * kr[u];
			}
			k->ridge[i] = sum < 0;
		}
	free(kernels);
	free(pad);
	return N_OK;
}

/* Number of 0 to 1 steps around the 8 neighbours (the crossing number), and their count. */
static int crossings(const uint8_t *b, int w, int x, int y, int *count)
{
	int n = 0, c = 0;
	for (int d = 0; d < 8; d++)
	{
		int v = b[(y + dy8[d]) * w + x + dx8[d]];
		n += !v && b[(y + dy8[(d + 1) % 8]) * w + x + dx8[(d + 1) % 8]];
		c += v;
	}
	if (count) *count = c;
	return n;
}

/* Zhang-Suen thinning of the ridges (the border is left empty). */
static void thin(Work *k)
{
	int w = k->w, h = k->h, changed = 1;
	uint8_t *b = k->skel, *del = (uint8_t *)k->t1;
	memcpy(b, k->ridge, w * h);
	while (changed)
	{
		changed = 0;
		for (int pass = 0; pass < 2; pass++)
		{
			memset(del, 0, w * h);
			for (int y = 1; y < h - 1; y++)
				for (int x = 1; x < w - 1; x++)
				{
					int i = y * w + x, count;
					if (!b[i] || crossings(b, w, x, y, &count) != 1 || count < 2 || count > 6) continue;
					int n = b[i - w], e = b[i + 1], s = b[i + w], west = b[i - 1];
					if (pass ? !(n && e && west) && !(n && s && west) : !(n && e && s) && !(e && s && west)) del[i] = 1;
				}
			for (int i = 0; i < w * h; i++)
				if (del[i]) b[i] = 0, changed = 1;
		}
	}
}

#define TRACE 24
typedef struct { int n, end, x[TRACE], y[TRACE]; } Path; /* end: 0 length reached, 1 ridge end, 3 junction */

/* Follows the skeleton from (x, y) into the neighbours in mask (one branch) for up to len pixels;
 * at each step it takes the neighbour farthest from the pixel before. */
static void trace(const uint8_t *b, int w, int x, int y, int mask, int len, Path *p)
{
	int vx[9 + 7 * TRACE], vy[9 + 7 * TRACE], nv = 0, px = x, py = y;
	vx[nv] = x, vy[nv++] = y;
	for (int d = 0; d < 8; d++)
		if (b[(y + dy8[d]) * w + x + dx8[d]] && !(mask >> d & 1)) vx[nv] = x + dx8[d], vy[nv++] = y + dy8[d];
	p->n = p->end = 0;
	while (p->n < len)
	{
		int bx = -1, by = 0, bd = -1;
		for (int d = 0; d < 8; d++)
		{
			int nx = x + dx8[d], ny = y + dy8[d], seen = 0, dd = (nx - px) * (nx - px) + (ny - py) * (ny - py);
			if (!b[ny * w + nx]) continue;
			for (int v = 0; v < nv && !seen; v++) seen = vx[v] == nx && vy[v] == ny;
			if (seen) continue;
			if (dd > bd) bd = dd, bx = nx, by = ny;
			vx[nv] = nx, vy[nv++] = ny;
		}
		if (bx < 0)
		{
			p->end = 1;
			return;
		}
		px = x, py = y, x = bx, y = by;
		p->x[p->n] = x, p->y[p->n++] = y;
		int c = crossings(b, w, x, y, NULL);
		if (c != 2)
		{
			p->end = c >= 3 ? 3 : 1;
			return;
		}
	}
}

/* The runs of skeleton neighbours about (x, y), as direction masks; returns their number. */
static int branches(const uint8_t *b, int w, int x, int y, int *masks)
{
	int start = 0, n = 0;
	while (start < 8 && b[(y + dy8[start]) * w + x + dx8[start]]) start++;
	if (start == 8) return 0;
	for (int k = 1; k <= 8; k++)
	{
		int d = (start + k) % 8;
		if (!b[(y + dy8[d]) * w + x + dx8[d]]) continue;
		if (!b[(y + dy8[(d + 7) % 8]) * w + x + dx8[(d + 7) % 8]]) masks[n++] = 0;
		masks[n - 1] |= 1 << d;
	}
	return n;
}

typedef struct { int x, y, type, dead; float angle; } Cand;

static float clarity(const Work *k, int i) { return k->coh[i] * fminf(1, k->dev[i] / 48); }

/* The candidate within 2 pixels of (x, y), or -1. */
static int near(const Cand *c, int n, int x, int y)
{
	for (int i = 0; i < n; i++)
		if (abs(c[i].x - x) <= 2 && abs(c[i].y - y) <= 2) return i;
	return -1;
}

/* Crossing-number minutiae of the skeleton, each one's angle from its traced branches, without
 * spurs, bridges, short pieces, tight pairs and those near the background. */
static int minutiae(Work *k, Cand **out)
{
	int w = k->w, h = k->h, n = 0, cap = 256, len = (int)(1.5f * k->period);
	Cand *c = malloc(cap * sizeof(Cand));
	if (!c) return N_E_MEMORY;
	if (len > TRACE) len = TRACE;
	for (int y = 1; y < h - 1; y++)
		for (int x = 1; x < w - 1; x++)
		{
			int cn;
			if (!k->skel[y * w + x] || ((cn = crossings(k->skel, w, x, y, NULL)) != 1 && cn != 3)) continue;
			if (cn == 3)
			{
				int j = n - 1;
				while (j >= 0 && c[j].y >= y - 2 && !(c[j].type == 2 && abs(c[j].x - x) <= 2)) j--;
				if (j >= 0 && c[j].y >= y - 2) continue;
			}
			if (n == cap)
			{
				Cand *p = realloc(c, (cap *= 2) * sizeof(Cand));
				if (!p)
				{
					free(c);
					return N_E_MEMORY;
				}
				c = p;
			}
			c[n++] = (Cand){ x, y, cn == 1 ? 1 : 2, 0, 0 };
		}
	for (int i = 0; i < n; i++)
	{
		int masks[8], nb = branches(k->skel, w, c[i].x, c[i].y, masks);
		float vx[3] = { 0 }, vy[3] = { 0 };
		for (int b = 0; b < nb && b < 3; b++)
		{
			Path p;
			trace(k->skel, w, c[i].x, c[i].y, masks[b], len, &p);
			for (int t = 0; t < p.n; t++) vx[b] += p.x[t] - c[i].x, vy[b] += p.y[t] - c[i].y;
			float norm = hypotf(vx[b], vy[b]) + 1e-6f;
			vx[b] /= norm, vy[b] /= norm;
			int ex = p.n ? p.x[p.n - 1] : c[i].x, ey = p.n ? p.y[p.n - 1] : c[i].y, other = -1;
			if (p.end == 3 && p.n <= k->period && (abs(ex - c[i].x) > 2 || abs(ey - c[i].y) > 2)) other = near(c, n, ex, ey);
			if (p.end == 1 && c[i].type == 1) other = near(c, n, ex, ey);
			if (other >= 0 && other != i) c[i].dead = c[other].dead = 1;
		}
		if (c[i].type == 1) c[i].angle = atan2f(vy[0], vx[0]);
		else
		{
			int stem = 0;
			float least = 9;
			for (int b = 0; b < 3; b++)
			{
				float dot = vx[b] * (vx[(b + 1) % 3] + vx[(b + 2) % 3]) + vy[b] * (vy[(b + 1) % 3] + vy[(b + 2) % 3]);
				if (dot < least) least = dot, stem = b;
			}
			c[i].angle = atan2f(-vy[stem], -vx[stem]);
		}
	}
	for (int i = 0; i < n; i++)
		for (int j = i + 1; j < n && c[j].y - c[i].y < k->period; j++)
			if (!(c[i].dead & 1) && !(c[j].dead & 1) && hypotf(c[j].x - c[i].x, c[j].y - c[i].y) < 0.75f * k->period) c[i].dead |= 2, c[j].dead |= 2;
	int m = 0;
	for (int i = 0; i < n; i++)
	{
		int p = c[i].y * w + c[i].x;
		if (!c[i].dead && k->dist[p] > 3 * 1.5f * k->period) c[m++] = c[i];
	}
	*out = c;
	return m;
}

/* Ridges crossed (entered and left) on the segment between two points. */
static int ridge_count(const Work *k, int x0, int y0, int x1, int y1)
{
	int n = abs(x1 - x0) > abs(y1 - y0) ? abs(x1 - x0) : abs(y1 - y0), count = 0, entered = 0, prev = 1;
	for (int t = 1; t <= n; t++)
	{
		int v = k->ridge[(y0 + (int)lrintf((float)(y1 - y0) * t / n)) * k->w + x0 + (int)lrintf((float)(x1 - x0) * t / n)];
		if (v && !prev) entered = 1;
		if (!v && prev && entered) count++, entered = 0;
		prev = v;
	}
	return count;
}

NAPI int VfeExtractUnpackedFromImage(Extractor *e, NImage *image, int32_t position, int32_t impressionType, NFRec **hRecord)
{
	if (!e || !image || !hRecord) return N_E_ARGUMENT_NULL;
	*hRecord = NULL;
	if (image->pixelFormat != NPF_GRAYSCALE || !image->pixels || image->width > 65535 || image->height > 65535) return N_E_ARGUMENT;
	if ((uint64_t)image->width * image->height > 1 << 26) return N_E_NOT_SUPPORTED;
	int w = image->width, h = image->height, n = w * h, result = N_OK, count = 0, slots = e->templateSize ? NEIGHBOURS : NEIGHBOURS / 2;
	if (w < 32 || h < 32) return N_OK;
	Work k = { w, h };
	float *f = malloc(sizeof(float) * 9 * n), area = 0, quality = 0, res[2] = { image->horzResolution, image->vertResolution };
	k.sum = calloc((size_t)(w + 1) * (h + 1), sizeof(double));
	k.dist = malloc(sizeof(int) * n);
	k.ridge = malloc(2 * n);
	Cand *c = NULL;
	NFRec *r = NULL;
	if (!f || !k.sum || !k.dist || !k.ridge)
	{
		result = N_E_MEMORY;
		goto done;
	}
	float **arrays[] = { &k.gray, &k.mean, &k.dev, &k.theta, &k.coh, &k.norm, &k.t1, &k.t2, &k.t3 };
	for (int i = 0; i < 9; i++) *arrays[i] = f + (size_t)i * n;
	k.skel = k.ridge + n;
	for (int y = 0; y < h; y++)
		for (int x = 0; x < w; x++) k.gray[y * w + x] = image->pixels[y * image->stride + x];
	for (int i = 0; i < 2; i++)
		if (!(res[i] >= 1 && res[i] < 65536)) res[i] = 500;
	orient(&k);
	k.period = ridge_period(&k);
	if ((result = binarise(&k)) < 0) goto done;
	thin(&k);
	if ((result = count = minutiae(&k, &c)) < 0) goto done;
	result = N_OK;
	for (int i = 0; i < n; i++)
		if (k.dist[i]) quality += clarity(&k, i), area++;
	quality = area ? 255 * quality / area : 0;
	if (e->returnedImage)
		for (int y = 0; y < h; y++)
			for (int x = 0; x < w; x++) image->pixels[y * image->stride + x] = (e->returnedImage == 1 ? k.ridge : k.skel)[y * w + x] ? 0 : 255;
	if (count < MIN_MINUTIAE || (e->useQuality && quality * 100 < e->qualityThreshold * 255)) goto done;
	if (!(r = nfrec_new(w, h, (uint16_t)lrintf(res[0]), (uint16_t)lrintf(res[1]))))
	{
		result = N_E_MEMORY;
		goto done;
	}
	r->position = position;
	r->impressionType = impressionType;
	r->quality = (uint8_t)lrintf(quality);
	r->g = (uint8_t)lrintf(fminf(255, 16 * k.period * 500 / res[0]));
	for (int i = 0; i < count && i < 255; i++)
	{
		NFMinutia m = { c[i].x, c[i].y, c[i].type, (uint8_t)((int)lrintf(c[i].angle * 128 / PI) & 255), (uint8_t)lrintf(255 * clarity(&k, c[i].y * w + c[i].x)), 0, 0 };
		if ((result = nfrec_add_minutia(r, &m)) < 0 ) goto done;
	}
	if ((result = nfrec_set_neighbour_count(r, slots)) < 0) goto done;
	for (int i = 0; i < r->minutiaCount; i++)
	{
		int index[NEIGHBOURS], found = 0;
		float d[NEIGHBOURS];
		for (int j = 0; j < r->minutiaCount; j++)
		{
			float dj = hypotf(c[j].x - c[i].x, c[j].y - c[i].y);
			if (j == i || (found == slots && dj >= d[slots - 1])) continue;
			int s = found < slots ? found++ : slots - 1;
			for (; s > 0 && d[s - 1] > dj; s--) d[s] = d[s - 1], index[s] = index[s - 1];
			d[s] = dj, index[s] = j;
		}
		for (int s = 0; s < found; s++)
		{
			int rc = ridge_count(&k, c[i].x, c[i].y, c[index[s]].x, c[index[s]].y);
			nfrec_neighbours(r, i)[s] = (NFMinutiaNeighbour){ index[s], (uint8_t)(rc < 255 ? rc : 255) };
		}
	}
	*hRecord = r;
	r = NULL;
done:
	nfrec_free(r);
	free(c);
	free(f);
	free(k.sum);
	free(k.dist);
	free(k.ridge);
	return result;
}

/* The template that matches the others best is the base; its minutiae that at least half of the
 * others pair with are kept, with their neighbours among them. */
NAPI int VfeGeneralizeUnpacked(Extractor *e, int count, const uint8_t **templates, const size_t *sizes, NFRec **hRecord, int32_t *baseIndex)
{
	if (!e || !hRecord || !baseIndex || (count > 0 && (!templates || !sizes))) return N_E_ARGUMENT_NULL;
	*hRecord = NULL;
	*baseIndex = -1;
	if (count <= 0) return N_E_ARGUMENT;
	NFRec **records = calloc(count, sizeof(NFRec *)), *r = NULL;
	VfSet **sets = calloc(count, sizeof(VfSet *));
	int *scores = calloc((size_t)count * count, sizeof(int)), result = N_OK, base = 0, best = -1, mates[256], confirmed[256] = { 0 }, index[256];
	if (!records || !sets || !scores) result = N_E_MEMORY;
	for (int i = 0; i < count && result >= 0; i++)
		if ((result = nfrec_unpack(templates[i], sizes[i], &records[i])) >= 0 && !(sets[i] = vf_set_new(records[i]))) result = N_E_MEMORY;
	for (int i = 0; i < count && result >= 0; i++)
	{
		int sum = 0;
		for (int j = 0; j < count && result >= 0; j++)
			if (j != i) sum += result = scores[i * count + j] = j < i ? scores[j * count + i] : vf_match(sets[i], sets[j], e->generalizationMaximalRotation, NULL);
		if (sum > best) best = sum, base = i;
	}
	if (result < 0) goto done;
	result = N_OK;
	*baseIndex = base;
	for (int j = 0; j < count; j++)
	{
		if (j == base) continue;
		if (scores[base * count + j] < e->generalizationThreshold) goto done;
		vf_match(sets[base], sets[j], e->generalizationMaximalRotation, mates);
		for (int i = 0; i < records[base]->minutiaCount; i++) confirmed[i] += mates[i] >= 0;
	}
	const NFRec *b = records[base];
	if (!(r = nfrec_new(b->width, b->height, b->horzResolution, b->vertResolution)))
	{
		result = N_E_MEMORY;
		goto done;
	}
	r->position = b->position;
	r->impressionType = b->impressionType;
	r->quality = b->quality;
	r->g = b->g;
	for (int i = 0; i < b->minutiaCount; i++)
	{
		index[i] = confirmed[i] >= count / 2 ? r->minutiaCount : -1;
		if (index[i] >= 0 && (result = nfrec_add_minutia(r, &b->minutiae[i])) < 0) goto done;
	}
	if ((result = nfrec_set_neighbour_count(r, b->neighbourCount)) < 0) goto done;
	for (int i = 0; i < b->minutiaCount; i++)
	{
		NFMinutiaNeighbour *to = index[i] >= 0 ? nfrec_neighbours(r, index[i]) : NULL, *from = nfrec_neighbours(b, i);
		for (int s = 0; to && s < b->neighbourCount; s++)
			if (from[s].index >= 0 && from[s].index < b->minutiaCount && index[from[s].index] >= 0) *to++ = (NFMinutiaNeighbour){ index[from[s].index], from[s].ridgeCount };
	}
	*hRecord = r;
	r = NULL;
done:
	nfrec_free(r);
	for (int i = 0; i < count && records; i++)
	{
		nfrec_free(records[i]);
		if (sets) vf_set_free(sets[i]);
	}
	free(records);
	free(sets);
	free(scores);
	return result;
}
