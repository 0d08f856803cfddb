/*
 * Stand-in for branelor_vw.dll, the maker's native wave library (Fortran), which can't be had here.
 * It computes nothing. Each entry point that the data models call records that it was called and
 * the floating-point arguments it was sent (in order), and answers success (0). wave_count answers
 * the number of waves sent since the last gen_wave_data. Four extra entry points (vw_stub_*) let a
 * test read the record.
 *
 * Every entry point is written as taking eight doubles: on x86-64 (System V) and on Arm64 the
 * floating-point arguments travel in their own registers, in order, whatever integer, bool or
 * pointer arguments stand between them, so these are the call's double arguments (unused ones
 * are left over register contents). Integer and pointer arguments are not read, and out/ref
 * arguments are left as the caller set them.
 *
 * Build (from the repository root; Mono resolves DllImport("branelor_vw.dll") to
 * libbranelor_vw.so in the assembly's directory, where the 009 project copies it):
 *   gcc -shared -fPIC -O2 -o stubs/branelor_vw/libbranelor_vw.so stubs/branelor_vw/branelor_vw.c
 */
#include <string.h>

#define MAX_CALLS 1024
#define MAX_DOUBLES 8

typedef struct
{
    const char *name;
    double args[MAX_DOUBLES];
} call_t;

static call_t calls[MAX_CALLS];
static int call_count;
static int waves_sent;

static void record(const char *name, double d0, double d1, double d2, double d3, double d4, double d5, double d6, double d7)
{
    if (call_count >= MAX_CALLS)
        return;
    call_t *c = &calls[call_count++];
    c->name = name;
    c->args[0] = d0; c->args[1] = d1; c->args[2] = d2; c->args[3] = d3;
    c->args[4] = d4; c->args[5] = d5; c->args[6] = d6; c->args[7] = d7;
}

#define ARGS double d0, double d1, double d2, double d3, double d4, double d5, double d6, double d7
#define PASS d0, d1, d2, d3, d4, d5, d6, d7

/* Calls that set up, describe or format data. */
#define ENTRY(name) int name(ARGS) { record(#name, PASS); return 0; }
/* Calls that send one wave. */
#define WAVE(name) int name(ARGS) { record(#name, PASS); waves_sent++; return 0; }

int gen_wave_data(ARGS) { record("gen_wave_data", PASS); waves_sent = 0; return 0; }
int wave_count(ARGS) { record("wave_count", PASS); return waves_sent; }
ENTRY(allocate_wave_arrays)
ENTRY(gen_num_seas)

WAVE(wave_regular)
WAVE(wave_stokesv_eaw)
WAVE(wave_stokesv_fo)
WAVE(wave_stokesv_spoh)
WAVE(wave_deanstream_eaw)
WAVE(wave_deanstream_mo)
WAVE(wave_deanstream_spoh)
WAVE(wave_pm_ea_hstz)
WAVE(wave_pm_ea_hstp)
WAVE(wave_pm_gp_hstz)
WAVE(wave_pm_gp_hstp)
WAVE(wave_jons_ea_norm)
WAVE(wave_jons_ea_hstp)
WAVE(wave_jons_ea_hstz)
WAVE(wave_jons_ea_hstpgamma)
WAVE(wave_jons_gp_norm)
WAVE(wave_jons_gp_hstp)
WAVE(wave_jons_gp_hstz)
WAVE(wave_jons_gp_hstpgamma)
WAVE(wave_ochi_ea)
WAVE(wave_ochi_gp)
WAVE(wave_torsethaugen_ea)
WAVE(wave_torsethaugen_gp)
WAVE(wave_userspec_ea)
WAVE(wave_userspec_gp)
WAVE(wave_timehistory)

ENTRY(user_spec_datapairs)
ENTRY(userspec1)
ENTRY(time_hist_datapairs)
ENTRY(timehistory_spec)
ENTRY(fixed_time)
ENTRY(var_time)
ENTRY(rao_format_mirror_zerohead_data)
ENTRY(rao_format_units_data)
ENTRY(rao_format_dirn_data)
ENTRY(vess_data)

/* For tests: the record of calls. */
void vw_stub_reset(void) { call_count = 0; waves_sent = 0; }
int vw_stub_call_count(void) { return call_count; }
const char *vw_stub_call_name(int i) { return (i >= 0 && i < call_count) ? calls[i].name : ""; }
double vw_stub_call_double(int i, int k) { return (i >= 0 && i < call_count && k >= 0 && k < MAX_DOUBLES) ? calls[i].args[k] : 0.0; }
