/*
 * Stand-in for VFMatcher.dll: verification and identification of packed records (the record
 * stand-in's format). Own code, written from VFMatcher.cs and its callers.
 */
#include <stdlib.h>
#include "nstub.h"

typedef struct
{
	int32_t threshold;
	uint8_t maxRotation;
	uint32_t mode;
	VfSet *probe;
} Matcher;

static const Matcher defaults = { 48, 32, 0, NULL };
static const VfParam params[] = {
	{ 200, NPT_INT, offsetof(Matcher, threshold), 0, 0, INT32_MAX, NULL },
	{ 201, NPT_BYTE, offsetof(Matcher, maxRotation), 0, 0, 255, NULL },
	{ 1000, NPT_UINT, offsetof(Matcher, mode), VF_MODE_COUNT, 0, 0, vf_modes },
};

NAPI int VfmGetParameter(Matcher *m, uint32_t id, void *value) { return vf_parameter(params, 3, m, id, value, 0); }
NAPI int VfmSetParameter(Matcher *m, uint32_t id, void *value) { return vf_parameter(params, 3, m, id, value, 1); }
NAPI int VfmIsRegistered(void) { return 0; }

NAPI int VfmCreate(Matcher **m)
{
	if (!m) return N_E_ARGUMENT_NULL;
	if (!(*m = malloc(sizeof(Matcher)))) return N_E_MEMORY;
	**m = defaults;
	return N_OK;
}

NAPI void VfmFree(Matcher *m)
{
	if (!m) return;
	vf_set_free(m->probe);
	free(m);
}

NAPI int VfmReset(Matcher *m)
{
	if (!m) return N_E_ARGUMENT_NULL;
	VfSet *probe = m->probe;
	*m = defaults;
	m->probe = probe;
	return N_OK;
}

static int load(const uint8_t *template, size_t size, VfSet **set)
{
	NFRec *r;
	int result = nfrec_unpack(template, size, &r);
	*set = NULL;
	if (result < 0) return result;
	*set = vf_set_new(r);
	nfrec_free(r);
	return *set ? N_OK : N_E_MEMORY;
}

/* Scores a template against a prepared probe; a score under the threshold is 0. */
static int compare(const Matcher *m, const VfSet *probe, const uint8_t *template, size_t size, int32_t *score)
{
	VfSet *set;
	int result = load(template, size, &set);
	if (result < 0) return result;
	result = vf_match(probe, set, m->maxRotation, NULL);
	vf_set_free(set);
	if (result < 0) return result;
	*score = result >= m->threshold ? result : 0;
	return N_OK;
}

/* Match details are not produced: the callers that ask for them are refused. */
NAPI int VfmVerify(Matcher *m, const uint8_t *t1, size_t s1, const uint8_t *t2, size_t s2, void **details, int32_t *score)
{
	if (!m || !score) return N_E_ARGUMENT_NULL;
	if (details) return N_E_NOT_SUPPORTED;
	VfSet *probe;
	int result = load(t1, s1, &probe);
	if (result < 0) return result;
	result = compare(m, probe, t2, s2, score);
	vf_set_free(probe);
	return result;
}

NAPI int VfmIdentifyStart(Matcher *m, const uint8_t *template, size_t size, void **details)
{
	if (!m) return N_E_ARGUMENT_NULL;
	if (details) return N_E_NOT_SUPPORTED;
	vf_set_free(m->probe);
	return load(template, size, &m->probe);
}

NAPI int VfmIdentifyNext(Matcher *m, const uint8_t *template, size_t size, void *details, int32_t *score)
{
	if (!m || !score) return N_E_ARGUMENT_NULL;
	if (details) return N_E_NOT_SUPPORTED;
	if (!m->probe) return N_E_FAILED;
	return compare(m, m->probe, template, size, score);
}

NAPI int VfmIdentifyEnd(Matcher *m)
{
	if (!m) return N_E_ARGUMENT_NULL;
	vf_set_free(m->probe);
	m->probe = NULL;
	return N_OK;
}
