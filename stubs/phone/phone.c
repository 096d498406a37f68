/* Stand-in for the phone's native libraries (coredll, cellcore, sms.dll, phone.dll, aygshell.dll,
 * wininet.dll): TAPI line, SIM, call log, Connection Manager, a WinInet HTTP client and the shell
 * calls, backed by the phone folder ($MELLAVIO_PHONE). Only the entry points the app calls. */
#define _GNU_SOURCE
#include <dirent.h>
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <netdb.h>
#include <poll.h>
#include <pthread.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/socket.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

/* Structures laid out as the app declares them (Types.cs). */
typedef struct { uint32_t dwTotalSize, dwNeededSize, dwUsedSize, dwOptions; void *hEvent; uint32_t dwCompletionKey; } LINEINITIALIZEEXPARAMS;
typedef struct { uint32_t id[4]; } LINEEXTENSIONID;
typedef struct {
	uint32_t cbSize, ftStartTimeLow, ftStartTimeHigh, ftEndTimeLow, ftEndTimeHigh;
	int32_t iom, fOutgoing, fConnected, fEnded, fRoam, cidt;
	void *pszNumber, *pszName, *pszNameType, *pszNote;
	uint32_t dwLogFlags;
} CALLLOGENTRY;
typedef struct { uint8_t b[16]; } GUID16;
typedef struct {
	uint32_t cbSize, dwParams, dwFlags, dwPriority; int32_t bExclusive, bDisabled;
	GUID16 guidDestNet; void *hWnd; uint32_t uMsg, lParam, ulMaxCost, ulMinRcvBw, ulMaxConnLatency;
} CONNMGR_CONNECTIONINFO;
_Static_assert(sizeof(LINEINITIALIZEEXPARAMS) == 32 && sizeof(CALLLOGENTRY) == 88 && sizeof(CONNMGR_CONNECTIONINFO) == 72, "layout");

enum { LINE_CALLINFO = 1, LINE_CALLSTATE = 2, CONNECTED = 0x100, PROCEEDING = 0x200, DISCONNECTED = 0x4000, CALLERID = 0x8000 };
#define ERR(x) ((int32_t)(x))
#define LINEERR_BADDEVICEID ERR(0x80000002)
#define LINEERR_INVALADDRESS ERR(0x80000007)
#define LINEERR_INCOMPATIBLEAPIVERSION ERR(0x8000000C)
#define LINEERR_INVALCALLHANDLE ERR(0x80000018)
#define LINEERR_INVALCALLSTATE ERR(0x8000001C)
#define LINEERR_INVALLINEHANDLE ERR(0x8000002B)
#define LINEERR_INVALPOINTER ERR(0x80000035)
#define LINEERR_STRUCTURETOOSMALL ERR(0x8000004D)
#define E_FAIL ERR(0x80004005)
#define E_INVALIDARG ERR(0x80070057)
#define API_VERSION 0x00020000
#define CALLINFO_FIXED 324 /* LINECALLINFO of TAPI 2.0 */

/* ---- environment and the phone folder ---- */

static const char *envs(const char *n, const char *d) { const char *v = getenv(n); return v ? v : d; }
static const char *own_number(void) { return envs("MELLAVIO_NUMBER", "+79161234567"); }
static const char *root(void) { const char *v = getenv("MELLAVIO_PHONE"); return v && *v ? v : "/tmp/mellavio-phone"; }

static void mkdirs(const char *path)
{
	char b[PATH_MAX];
	snprintf(b, sizeof b, "%s", path);
	for (char *p = b + 1; *p; p++)
		if (*p == '/') { *p = 0; mkdir(b, 0777); *p = '/'; }
	mkdir(b, 0777);
}

/* Writes root/dir/<unix-ms>-<pid>-<counter>.ext atomically (NAME.tmp, then rename). */
static void put_item(const char *dir, const char *ext, const char *text)
{
	static unsigned counter;
	char d[PATH_MAX], f[PATH_MAX + 64], t[PATH_MAX + 80];
	struct timespec ts;
	snprintf(d, sizeof d, "%s/%s", root(), dir);
	mkdirs(d);
	clock_gettime(CLOCK_REALTIME, &ts);
	snprintf(f, sizeof f, "%s/%lld-%d-%u.%s", d, (long long)ts.tv_sec * 1000 + ts.tv_nsec / 1000000,
		(int)getpid(), __sync_fetch_and_add(&counter, 1), ext);
	snprintf(t, sizeof t, "%s.tmp", f);
	FILE *fp = fopen(t, "w");
	if (!fp) return;
	fputs(text, fp);
	if (fclose(fp) != 0 || rename(t, f) != 0) unlink(t);
}

static int item_filter(const struct dirent *e)
{
	size_t n = strlen(e->d_name);
	return e->d_name[0] != '.' && !(n >= 4 && strcmp(e->d_name + n - 4, ".tmp") == 0);
}
static int item_cmp(const struct dirent **a, const struct dirent **b) { return strcmp((*a)->d_name, (*b)->d_name); }

static void trim(char *s)
{
	size_t n = strlen(s), i = strspn(s, " \t");
	while (n > i && strchr(" \t\r\n", s[n - 1])) s[--n] = 0;
	memmove(s, s + i, n - i + 1);
}

/* Takes every item of root/dir in name order: hands its first line to fn and deletes it. */
static void take_items(const char *dir, void (*fn)(const char *))
{
	char d[PATH_MAX], f[PATH_MAX + 300], line[256];
	struct dirent **list;
	snprintf(d, sizeof d, "%s/%s", root(), dir);
	int n = scandir(d, &list, item_filter, item_cmp);
	for (int i = 0; i < n; i++) {
		snprintf(f, sizeof f, "%s/%s", d, list[i]->d_name);
		FILE *fp = fopen(f, "r");
		if (fp) {
			if (!fgets(line, sizeof line, fp)) line[0] = 0;
			fclose(fp);
			if (unlink(f) == 0) { trim(line); fn(line); }
		}
		free(list[i]);
	}
	if (n >= 0) free(list);
}

/* calllog.txt: one line a call, `out|in;<number>;<unix seconds>;<roam 0/1>`. */
static void log_call(int out, const char *num, time_t t)
{
	char p[PATH_MAX + 16], l[160];
	mkdirs(root());
	snprintf(p, sizeof p, "%s/calllog.txt", root());
	int n = snprintf(l, sizeof l, "%s;%.64s;%lld;%d\n", out ? "out" : "in", num, (long long)t,
		atoi(envs("MELLAVIO_ROAMING", "0")) != 0);
	int fd = open(p, O_WRONLY | O_CREAT | O_APPEND, 0666);
	if (fd >= 0) { if (write(fd, l, n) != n) perror("calllog"); close(fd); }
}

/* ---- UTF-16 ---- */

static uint32_t utf8_next(const unsigned char **ps)
{
	const unsigned char *s = *ps;
	uint32_t c = *s++;
	int k = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
	if (c >= 0x80 && !k) c = 0xFFFD;
	else c &= k ? 0x3F >> k : 0x7F;
	for (; k; k--, s++) {
		if ((*s & 0xC0) != 0x80) { c = 0xFFFD; break; }
		c = c << 6 | (*s & 0x3F);
	}
	*ps = s;
	return c > 0x10FFFF ? 0xFFFD : c;
}

/* Puts s as NUL-terminated UTF-16LE at dst (NULL: only measure), at most max units with the NUL
 * (0: no limit). Returns the bytes, NUL included. */
static uint32_t u16put(uint8_t *dst, const char *s, uint32_t max)
{
	const unsigned char *p = (const unsigned char *)(s ? s : "");
	uint32_t n = 0;
	while (*p) {
		uint32_t c = utf8_next(&p), u[2] = { c }, k = 1;
		if (c >= 0x10000) { c -= 0x10000; u[0] = 0xD800 | c >> 10; u[1] = 0xDC00 | (c & 0x3FF); k = 2; }
		if (max && n + k + 1 > max) break;
		for (uint32_t i = 0; i < k; i++, n++)
			if (dst) { dst[2 * n] = u[i] & 0xFF; dst[2 * n + 1] = u[i] >> 8; }
	}
	if (dst) dst[2 * n] = dst[2 * n + 1] = 0;
	return 2 * (n + 1);
}

/* UTF-16LE (units, or up to the NUL when units < 0) to a new UTF-8 string. */
static char *u8dup(const uint16_t *s, long units)
{
	if (!s) return NULL;
	if (units < 0) for (units = 0; s[units]; units++) ;
	char *o = malloc(units * 3 + 1), *q = o;
	for (long i = 0; i < units; i++) {
		uint32_t c = s[i];
		if (c >= 0xD800 && c < 0xDC00 && i + 1 < units && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
		if (c < 0x80) *q++ = c;
		else if (c < 0x800) { *q++ = 0xC0 | c >> 6; *q++ = 0x80 | (c & 0x3F); }
		else if (c < 0x10000) { *q++ = 0xE0 | c >> 12; *q++ = 0x80 | (c >> 6 & 0x3F); *q++ = 0x80 | (c & 0x3F); }
		else { *q++ = 0xF0 | c >> 18; *q++ = 0x80 | (c >> 12 & 0x3F); *q++ = 0x80 | (c >> 6 & 0x3F); *q++ = 0x80 | (c & 0x3F); }
	}
	*q = 0;
	return o;
}

static uint32_t rd32(const uint8_t *p) { uint32_t v; memcpy(&v, p, 4); return v; }
static void wr32(uint8_t *p, uint32_t v) { memcpy(p, &v, 4); }

/* ---- handles: small non-zero values, one table for every kind ---- */

enum { H_FREE, H_APP, H_LINE, H_CALL, H_SIM, H_LOG, H_CONN, H_INET, H_ICONN, H_IREQ };
#define NH 512
#define HBASE 0x101
static struct { int kind; void *p; } H[NH];
static int hcur;
static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
#define LOCK() pthread_mutex_lock(&mu)
#define UNLOCK() pthread_mutex_unlock(&mu)

typedef struct { int incoming, answered, ended, logged; time_t start; char num[64], digits[512]; } call_t;
typedef struct { char *host; int port; } iconn_t;
typedef struct { char *host, *verb, *path; int port; char *body; size_t len, pos; } ireq_t;
typedef struct { int out, roam; long long t; char num[64]; } logrec_t;
typedef struct { int n, pos; logrec_t *e; uint8_t num16[132]; } clog_t;

static int hkind(intptr_t h) { long i = h - HBASE; return i >= 0 && i < NH ? H[i].kind : H_FREE; }
static void *hget(intptr_t h, int kind) { return hkind(h) == kind ? H[h - HBASE].p : NULL; }

static void hfree(intptr_t h)
{
	long i = h - HBASE;
	void *p = H[i].p;
	if (H[i].kind == H_LOG) free(((clog_t *)p)->e);
	if (H[i].kind == H_ICONN) free(((iconn_t *)p)->host);
	if (H[i].kind == H_IREQ) { ireq_t *r = p; free(r->host); free(r->verb); free(r->path); free(r->body); }
	free(p);
	H[i].kind = H_FREE;
	H[i].p = NULL;
}

/* New handle (lock held); when the table is full, the slot of an ended call is reused. */
static intptr_t hnew(int kind, void *p)
{
	for (int pass = 0; pass < 2; pass++)
		for (int n = 0; n < NH; n++) {
			int i = (hcur + n) % NH;
			if (H[i].kind == H_FREE || (pass && H[i].kind == H_CALL && ((call_t *)H[i].p)->ended)) {
				if (H[i].kind) hfree(i + HBASE);
				H[i].kind = kind;
				H[i].p = p;
				hcur = (i + 1) % NH;
				return i + HBASE;
			}
		}
	free(p);
	return 0;
}

static intptr_t hopen(int kind, void *p) { LOCK(); intptr_t h = hnew(kind, p); UNLOCK(); return h; }
static int hclose(intptr_t h, int kind) { LOCK(); int ok = h && hkind(h) == kind; if (ok) hfree(h); UNLOCK(); return ok; }

/* ---- TAPI line ---- */

typedef void (*line_cb_t)(int, int, int, int, int, int);
typedef struct { int h, msg, p1, p2, dial; } ev_t;
#define NEV 64
static ev_t evq[NEV];
static int evhead, evcount, line_gen, line_running, cb_inst;
static line_cb_t line_cb;

/* API calls only queue events; the line thread raises them. */
static void enqueue(intptr_t h, int msg, int p1, int p2, int dial)
{
	if (evcount < NEV) evq[(evhead + evcount++) % NEV] = (ev_t){ (int)h, msg, p1, p2, dial };
}

static intptr_t new_call(int incoming, const char *num)
{
	call_t *c = calloc(1, sizeof *c);
	c->incoming = incoming;
	c->start = time(NULL);
	snprintf(c->num, sizeof c->num, "%s", num);
	return hnew(H_CALL, c);
}

/* The call goes to the network: calls-out/ (to, from) and the call log. */
static void call_out(call_t *c)
{
	char t[200];
	snprintf(t, sizeof t, "%s\n%s\n", c->num, own_number());
	put_item("calls-out", "call", t);
	log_call(1, c->num, c->start);
	c->logged = 1;
}

static void on_ring(const char *num)
{
	LOCK();
	intptr_t h = new_call(1, num);
	if (h) enqueue(h, LINE_CALLINFO, CALLERID, 0, 0);
	UNLOCK();
}

static void on_dial(const char *num)
{
	LOCK();
	intptr_t h = new_call(0, num);
	if (h) enqueue(h, LINE_CALLSTATE, PROCEEDING, 0, 1);
	UNLOCK();
}

/* After the app has seen a dialled call: unless it dropped it, the call goes through. */
static void dial_done(intptr_t h)
{
	LOCK();
	call_t *c = hget(h, H_CALL);
	if (c && !c->ended && !c->logged) call_out(c);
	UNLOCK();
}

/* A ring not answered in 30 s is a missed call. */
static void check_missed(void)
{
	time_t now = time(NULL);
	LOCK();
	for (int i = 0; i < NH; i++) {
		call_t *c = H[i].kind == H_CALL ? H[i].p : NULL;
		if (c && c->incoming && !c->answered && !c->ended && now - c->start >= 30) {
			c->ended = c->logged = 1;
			log_call(0, c->num, c->start);
		}
	}
	UNLOCK();
}

/* Mono attaches this thread when it calls the app and, at exit, waits for every thread it
 * attached: the thread ends as soon as Mono shuts down. */
static int mono_exiting(void)
{
	static int (*down)(void);
	if (!down) down = (int (*)(void))dlsym(RTLD_DEFAULT, "mono_runtime_is_shutting_down");
	return down && down();
}

/* The one thread that raises the app's callbacks. */
static void *line_main(void *arg)
{
	int gen = (int)(intptr_t)arg;
	for (;;) {
		LOCK();
		int go = line_running && gen == line_gen && !mono_exiting();
		UNLOCK();
		if (!go) return NULL;
		take_items("ring", on_ring);
		take_items("dial", on_dial);
		check_missed();
		for (;;) {
			LOCK();
			if (!evcount || gen != line_gen || !line_running) { UNLOCK(); break; }
			ev_t e = evq[evhead];
			evhead = (evhead + 1) % NEV;
			evcount--;
			line_cb_t cb = line_cb;
			int inst = cb_inst;
			UNLOCK();
			if (cb) cb(e.h, e.msg, inst, e.p1, e.p2, 0);
			if (e.dial) dial_done(e.h);
		}
		usleep(200000);
	}
}

int32_t lineInitializeEx(intptr_t *phApp, intptr_t hInst, void *cb, const char *name, int32_t *numDevs,
	int32_t *version, LINEINITIALIZEEXPARAMS *params)
{
	pthread_t t;
	if (!phApp || !cb) return LINEERR_INVALPOINTER;
	LOCK();
	intptr_t h = hnew(H_APP, NULL);
	line_cb = (line_cb_t)cb;
	evcount = 0;
	if (!line_running) {
		line_running = 1;
		if (pthread_create(&t, NULL, line_main, (void *)(intptr_t)++line_gen) == 0) pthread_detach(t);
		else line_running = 0;
	}
	UNLOCK();
	*phApp = h;
	if (numDevs) *numDevs = 1;
	if (version && *version > API_VERSION) *version = API_VERSION;
	return h ? 0 : E_FAIL;
}

int32_t lineNegotiateAPIVersion(intptr_t hApp, int32_t dev, int32_t low, int32_t high, int32_t *version, LINEEXTENSIONID *ext)
{
	if (dev != 0) return LINEERR_BADDEVICEID;
	if (low > API_VERSION) return LINEERR_INCOMPATIBLEAPIVERSION;
	if (version) *version = high < API_VERSION ? high : API_VERSION;
	if (ext) memset(ext, 0, sizeof *ext);
	return 0;
}

int32_t lineOpen(intptr_t hApp, int32_t dev, intptr_t *phLine, int32_t version, int32_t extVersion,
	int32_t inst, int32_t privileges, int32_t mediaModes, void *params)
{
	if (dev != 0) return LINEERR_BADDEVICEID;
	if (!phLine) return LINEERR_INVALPOINTER;
	cb_inst = inst;
	*phLine = hopen(H_LINE, NULL);
	return *phLine ? 0 : E_FAIL;
}

int32_t lineClose(intptr_t hLine) { return hclose(hLine, H_LINE) ? 0 : LINEERR_INVALLINEHANDLE; }

int32_t lineShutdown(intptr_t hApp)
{
	LOCK();
	if (hkind(hApp) == H_APP) hfree(hApp);
	line_running = 0;
	line_cb = NULL;
	evcount = 0;
	for (int i = 0; i < NH; i++) { /* answered calls still up end here */
		call_t *c = H[i].kind == H_CALL ? H[i].p : NULL;
		if (c && c->answered && !c->logged) { c->logged = 1; log_call(0, c->num, c->start); }
	}
	UNLOCK();
	return 0;
}

/* Runs the statements on call c under the lock and returns r_ (LINEERR_INVALCALLHANDLE for an
 * unknown handle). */
#define WITH_CALL(h, ...) do { LOCK(); call_t *c = hget(h, H_CALL); int32_t r_ = LINEERR_INVALCALLHANDLE; \
	if (c) { __VA_ARGS__ } UNLOCK(); return r_; } while (0)

int32_t lineSetCallPrivilege(intptr_t hCall, int32_t privilege) { WITH_CALL(hCall, r_ = 0;); }

int32_t lineDeallocateCall(intptr_t hCall) { WITH_CALL(hCall, hfree(hCall); r_ = 0;); }

int32_t lineAnswer(intptr_t hCall, const char *params, int32_t size)
{
	WITH_CALL(hCall,
		if (!c->incoming || c->answered || c->ended) r_ = LINEERR_INVALCALLSTATE;
		else { c->answered = 1; enqueue(hCall, LINE_CALLSTATE, CONNECTED, 0, 0); r_ = 0; });
}

int32_t lineGenerateDigits(intptr_t hCall, int32_t mode, const char *digits, int32_t duration)
{
	WITH_CALL(hCall,
		size_t n = strlen(c->digits);
		if (c->ended) r_ = LINEERR_INVALCALLSTATE;
		else { snprintf(c->digits + n, sizeof c->digits - n, "%s", digits ? digits : ""); r_ = 0; });
}

int32_t lineDrop(intptr_t hCall, const char *params, int32_t size)
{
	WITH_CALL(hCall,
		if (c->ended) r_ = LINEERR_INVALCALLSTATE;
		else {
			char t[700];
			c->ended = 1;
			snprintf(t, sizeof t, "%s\n%s\n%s\n", c->num, own_number(), c->digits);
			if (c->digits[0]) put_item("dtmf", "dtmf", t);
			if (!c->logged) { c->logged = 1; log_call(!c->incoming, c->num, c->start); }
			enqueue(hCall, LINE_CALLSTATE, DISCONNECTED, 1 /* LINEDISCONNECTMODE_NORMAL */, 0);
			r_ = 0;
		});
}

int32_t lineMakeCall(intptr_t hLine, intptr_t *phCall, const char *dest, int32_t country, void *params)
{
	int32_t r = LINEERR_INVALLINEHANDLE;
	if (!phCall) return LINEERR_INVALPOINTER;
	if (!dest || !*dest) return LINEERR_INVALADDRESS;
	LOCK();
	if (hkind(hLine) == H_LINE) {
		intptr_t h = new_call(0, dest);
		if (h) call_out(hget(h, H_CALL));
		*phCall = h;
		r = h ? 0 : E_FAIL;
	}
	UNLOCK();
	return r;
}

/* LINECALLINFO: caller ID at 112/116, called ID at 132/136 (UTF-16, NUL counted). */
int32_t lineGetCallInfo(intptr_t hCall, uint8_t *buf)
{
	if (!buf) return LINEERR_INVALPOINTER;
	WITH_CALL(hCall,
		const char *caller = c->incoming ? c->num : own_number(), *called = c->incoming ? own_number() : c->num;
		uint32_t total = rd32(buf), s1 = u16put(NULL, caller, 0), s2 = u16put(NULL, called, 0);
		uint32_t need = CALLINFO_FIXED + s1 + s2;
		if (total < need) { if (total >= 8) wr32(buf + 4, need); r_ = LINEERR_STRUCTURETOOSMALL; }
		else {
			memset(buf + 4, 0, CALLINFO_FIXED - 4);
			wr32(buf + 4, need); wr32(buf + 8, need);
			wr32(buf + 32, 4);                        /* dwMediaMode: interactive voice */
			wr32(buf + 80, c->incoming ? 0x80 : 1);   /* dwOrigin: inbound / outbound */
			wr32(buf + 108, 8); wr32(buf + 112, s1); wr32(buf + 116, CALLINFO_FIXED);
			u16put(buf + CALLINFO_FIXED, caller, 0);
			wr32(buf + 128, 8); wr32(buf + 132, s2); wr32(buf + 136, CALLINFO_FIXED + s1);
			u16put(buf + CALLINFO_FIXED + s1, called, 0);
			r_ = 0;
		});
}

/* ---- cellular extensions and SIM ---- */

/* LINEGENERALINFO: serial number (IMEI) at 36/40, subscriber number (IMSI) at 44/48. */
int32_t lineGetGeneralInfo(intptr_t hLine, uint8_t *buf)
{
	const char *imei = envs("MELLAVIO_IMEI", "351234567890123"), *imsi = envs("MELLAVIO_IMSI", "250991234567890");
	if (!buf) return LINEERR_INVALPOINTER;
	if (hkind(hLine) != H_LINE) return LINEERR_INVALLINEHANDLE;
	uint32_t total = rd32(buf), s1 = u16put(NULL, imei, 0), s2 = u16put(NULL, imsi, 0), need = 64 + s1 + s2;
	if (total < need) { if (total >= 8) wr32(buf + 4, need); return LINEERR_STRUCTURETOOSMALL; }
	memset(buf + 4, 0, 60);
	wr32(buf + 4, need); wr32(buf + 8, need);
	wr32(buf + 36, s1); wr32(buf + 40, 64); u16put(buf + 64, imei, 0);
	wr32(buf + 44, s2); wr32(buf + 48, 64 + s1); u16put(buf + 64 + s1, imsi, 0);
	return 0;
}

/* LINEOPERATOR: long name at 12 (32 units), short name at 76 (16), numeric name at 108 (16). */
int32_t lineGetCurrentOperator(intptr_t hLine, uint8_t *buf)
{
	const char *name = envs("MELLAVIO_OPERATOR", "Stand-in GSM");
	if (!buf) return LINEERR_INVALPOINTER;
	if (hkind(hLine) != H_LINE) return LINEERR_INVALLINEHANDLE;
	memset(buf + 4, 0, 136);
	wr32(buf + 4, 7); /* dwValidFields: short, long and numeric */
	u16put(buf + 12, name, 32);
	u16put(buf + 76, name, 16);
	u16put(buf + 108, envs("MELLAVIO_OPERATOR_NUMBER", "25099"), 16);
	return 0;
}

int32_t lineSendUSSD(intptr_t hLine, const uint8_t *bytes, int32_t size, int32_t flags)
{
	if (!bytes || size <= 0) return LINEERR_INVALPOINTER;
	if (hkind(hLine) != H_LINE) return LINEERR_INVALLINEHANDLE;
	uint16_t *u = malloc(size);
	memcpy(u, bytes, size);
	char *s = u8dup(u, size / 2), *t = malloc(strlen(s) + 100);
	sprintf(t, "%s\n%s\n", own_number(), s);
	put_item("ussd", "ussd", t);
	free(u); free(s); free(t);
	return 0;
}

intptr_t SimInitialize(intptr_t flags, void *cb, intptr_t param, intptr_t *phSim)
{
	if (!phSim) return E_INVALIDARG;
	*phSim = hopen(H_SIM, NULL);
	return *phSim ? 0 : E_FAIL;
}

intptr_t SimDeinitialize(intptr_t hSim) { return hclose(hSim, H_SIM) ? 0 : E_INVALIDARG; }

/* SMS_ADDRESS: int32 address type (1 international), then the number in UTF-16 (256 units). */
intptr_t SmsGetPhoneNumber(uint8_t *addr)
{
	const char *n = own_number();
	if (!addr) return E_INVALIDARG;
	wr32(addr, n[0] == '+');
	u16put(addr + 4, n, 256);
	return 0;
}

/* ---- call log (newest first) ---- */

int32_t PhoneOpenCallLog(intptr_t *ph)
{
	char path[PATH_MAX + 16], line[256];
	if (!ph) return E_INVALIDARG;
	clog_t *l = calloc(1, sizeof *l);
	snprintf(path, sizeof path, "%s/calllog.txt", root());
	FILE *fp = fopen(path, "r");
	for (int cap = 0; fp && fgets(line, sizeof line, fp);) {
		char *p = line, *f[4];
		trim(line);
		for (int i = 0; i < 4; i++) f[i] = strsep(&p, ";");
		if (!f[3]) continue;
		if (l->n == cap) l->e = realloc(l->e, (cap = cap * 2 + 16) * sizeof *l->e);
		logrec_t *r = &l->e[l->n++];
		r->out = strcmp(f[0], "out") == 0;
		snprintf(r->num, sizeof r->num, "%s", f[1]);
		r->t = atoll(f[2]);
		r->roam = atoi(f[3]) != 0;
	}
	if (fp) fclose(fp);
	for (int i = 0; i < l->n / 2; i++) { logrec_t t = l->e[i]; l->e[i] = l->e[l->n - 1 - i]; l->e[l->n - 1 - i] = t; }
	*ph = hopen(H_LOG, l);
	return *ph ? 0 : E_FAIL;
}

/* CALLLOGSEEK_CURRENT 1, BEGINNING 2 (the newest), END 4; an empty log is an error. */
int32_t PhoneSeekCallLog(intptr_t h, int32_t seek, uint32_t iRecord, uint32_t *piRecord)
{
	int32_t r = E_FAIL;
	LOCK();
	clog_t *l = hget(h, H_LOG);
	if (l && l->n > 0) {
		long pos = seek == 2 ? (long)iRecord : seek == 4 ? l->n - 1 - (long)iRecord : seek == 1 ? l->pos + (long)iRecord : -1;
		if (pos >= 0 && pos < l->n) { l->pos = pos; if (piRecord) *piRecord = pos; r = 0; }
	}
	UNLOCK();
	return r;
}

int32_t PhoneGetCallLogEntry(intptr_t h, CALLLOGENTRY *e)
{
	int32_t r = E_FAIL;
	if (!e || e->cbSize < sizeof *e) return E_INVALIDARG;
	LOCK();
	clog_t *l = hget(h, H_LOG);
	if (l && l->pos < l->n) {
		logrec_t *x = &l->e[l->pos++];
		uint64_t ft = ((uint64_t)x->t + 11644473600ULL) * 10000000ULL; /* FILETIME */
		memset((char *)e + 4, 0, sizeof *e - 4);
		e->ftStartTimeLow = e->ftEndTimeLow = (uint32_t)ft;
		e->ftStartTimeHigh = e->ftEndTimeHigh = (uint32_t)(ft >> 32);
		e->iom = x->out ? 2 : 1; /* IOM_OUTGOING / IOM_INCOMING */
		e->fOutgoing = x->out;
		e->fConnected = e->fEnded = 1;
		e->fRoam = x->roam;
		e->cidt = x->num[0] ? 2 : 0; /* CALLERIDTYPE_AVAILABLE / UNAVAILABLE */
		u16put(l->num16, x->num, 64);
		e->pszNumber = l->num16;
		r = 0;
	}
	UNLOCK();
	return r;
}

int32_t PhoneCloseCallLog(intptr_t h) { return hclose(h, H_LOG) ? 0 : E_INVALIDARG; }

/* ---- Connection Manager ---- */

/* A set System.Threading.ManualResetEvent made through Mono's embedding API: its Handle is the
 * one kind Mono accepts for WaitHandle.Handle. The object is kept alive for good, so only the
 * app's WaitHandle, which now owns the handle, ever closes it. */
intptr_t ConnMgrApiReadyEvent(void)
{
#define SYM(T, n) __typeof__(T) n = (__typeof__(T))dlsym(RTLD_DEFAULT, #n); \
	if (!n) { fprintf(stderr, "[phone] no %s in this process\n", #n); return 0; }
	SYM(void *(*)(void), mono_get_corlib);
	SYM(void *(*)(void), mono_domain_get);
	SYM(void *(*)(void *, const char *, const char *), mono_class_from_name);
	SYM(void *(*)(void *, const char *, int), mono_class_get_method_from_name);
	SYM(void *(*)(void *, void *), mono_object_new);
	SYM(void *(*)(void *, void *, void **, void **), mono_runtime_invoke);
	SYM(uint32_t (*)(void *, int), mono_gchandle_new);
	SYM(void *(*)(void *, const char *), mono_class_get_property_from_name);
	SYM(void *(*)(void *, void *, void **, void **), mono_property_get_value);
	SYM(void *(*)(void *), mono_object_unbox);
#undef SYM
	void *klass = mono_class_from_name(mono_get_corlib(), "System.Threading", "ManualResetEvent");
	void *ctor = klass ? mono_class_get_method_from_name(klass, ".ctor", 1) : NULL;
	void *prop = klass ? mono_class_get_property_from_name(klass, "Handle") : NULL;
	if (!ctor || !prop) return 0;
	void *obj = mono_object_new(mono_domain_get(), klass), *exc = NULL;
	int32_t set = 1;
	void *args[1] = { &set };
	mono_runtime_invoke(ctor, obj, args, &exc);
	if (exc) return 0;
	mono_gchandle_new(obj, 0);
	void *boxed = mono_property_get_value(prop, obj, NULL, &exc);
	return boxed && !exc ? *(intptr_t *)mono_object_unbox(boxed) : 0;
}

int32_t ConnMgrMapURL(const uint16_t *url, GUID16 *guid, uint32_t *index)
{
	static const GUID16 net = { { 0x36, 0x2d, 0x6f, 0x43, 0x1a, 0x5e, 0x4b, 0x4f, 0x9e, 0x8c, 0x70, 0x68, 0x6f, 0x6e, 0x65, 0x01 } };
	if (!guid) return E_INVALIDARG;
	*guid = net;
	if (index) *index = 0;
	return 0;
}

int32_t ConnMgrEstablishConnectionSync(CONNMGR_CONNECTIONINFO *info, intptr_t *phConn, uint32_t timeout, uint32_t *status)
{
	if (!info || !phConn || !status) return E_INVALIDARG;
	*phConn = hopen(H_CONN, NULL);
	*status = 0x10; /* CONNMGR_STATUS_CONNECTED */
	return *phConn ? 0 : E_FAIL;
}

int32_t ConnMgrReleaseConnection(intptr_t hConn, int32_t cache) { return hkind(hConn) == H_CONN ? 0 : E_INVALIDARG; }

int32_t CloseHandle(intptr_t h) { hclose(h, H_CONN); return 1; }

/* ---- WinInet: a minimal HTTP/1.1 client, always done within 10 s ---- */

static char last_info[256];
static int32_t last_err;

static long long now_ms(void) { struct timespec t; clock_gettime(CLOCK_MONOTONIC, &t); return t.tv_sec * 1000LL + t.tv_nsec / 1000000; }

/* Waits for ev on fd until the deadline; >0 ready, 0 time out, <0 error. */
static int wait_fd(int fd, short ev, long long deadline)
{
	for (;;) {
		long long left = deadline - now_ms();
		if (left <= 0) return 0;
		struct pollfd p = { fd, ev, 0 };
		int r = poll(&p, 1, (int)left);
		if (r >= 0 || errno != EINTR) return r;
	}
}

/* getaddrinfo on a thread of its own, so a slow resolver cannot hold the caller past the deadline;
 * whichever side lets go last frees the request. */
typedef struct { char host[256], port[8]; struct addrinfo *res; int done, refs; } resolve_t;

static void resolve_unref(resolve_t *q)
{
	if (__sync_sub_and_fetch(&q->refs, 1) == 0) { if (q->res) freeaddrinfo(q->res); free(q); }
}

static void *resolve_main(void *a)
{
	resolve_t *q = a;
	struct addrinfo hints = { .ai_socktype = SOCK_STREAM };
	if (getaddrinfo(q->host, q->port, &hints, &q->res) != 0) q->res = NULL;
	__atomic_store_n(&q->done, 1, __ATOMIC_RELEASE);
	resolve_unref(q);
	return NULL;
}

static struct addrinfo *resolve(const char *host, int port, long long deadline)
{
	resolve_t *q = calloc(1, sizeof *q);
	struct addrinfo *res = NULL;
	pthread_t t;
	snprintf(q->host, sizeof q->host, "%s", host);
	snprintf(q->port, sizeof q->port, "%d", port);
	q->refs = 2;
	if (pthread_create(&t, NULL, resolve_main, q) != 0) { free(q); return NULL; }
	pthread_detach(t);
	while (!__atomic_load_n(&q->done, __ATOMIC_ACQUIRE) && now_ms() < deadline) usleep(10000);
	if (__atomic_load_n(&q->done, __ATOMIC_ACQUIRE)) { res = q->res; q->res = NULL; }
	resolve_unref(q);
	return res;
}

static const char *header(const char *r, const char *end, const char *name)
{
	size_t n = strlen(name);
	for (const char *p = strchr(r, '\n'); p && p < end; p = strchr(p + 1, '\n'))
		if (strncasecmp(p + 1, name, n) == 0 && p[1 + n] == ':') return p + 2 + n;
	return NULL;
}

/* Checks a response: 1 complete (body set: by Content-Length, chunked or to the close), 0 more
 * needed, -1 bad. */
static int http_parse(const char *r, size_t n, int eof, char **body, size_t *blen)
{
	const char *end = strstr(r, "\r\n\r\n");
	int status;
	if (!end) return eof ? -1 : 0;
	if (sscanf(r, "HTTP/%*d.%*d %d", &status) != 1) return -1;
	const char *b = end + 4, *te = header(r, end, "Transfer-Encoding"), *cl = header(r, end, "Content-Length");
	size_t have = n - (b - r);
	if (te && strstr(te, "chunked") && strstr(te, "chunked") < end) {
		char *o = malloc(have + 1);
		size_t k = 0;
		for (const char *p = b;;) {
			char *q;
			unsigned long sz = strtoul(p, &q, 16);
			const char *nl = strstr(p, "\r\n");
			if (q == p || !nl || nl + 2 + sz + 2 > r + n) {
				if (!eof) { free(o); return 0; }
				break;
			}
			if (sz == 0) break;
			memcpy(o + k, nl + 2, sz);
			k += sz;
			p = nl + 2 + sz + 2;
		}
		*body = o; *blen = k;
		return 1;
	}
	if (cl) {
		size_t want = strtoul(cl, NULL, 10);
		if (have < want && !eof) return 0;
		if (have > want) have = want;
	} else if (!eof) return 0;
	*body = malloc(have + 1);
	memcpy(*body, b, have);
	*blen = have;
	return 1;
}

/* Sends req to host:port and reads the whole answer: 0 and the body, or -1; err gets the status
 * line or what went wrong. */
static int http_fetch(const char *host, int port, const char *req, char **body, size_t *blen, char *err, size_t errlen)
{
	long long deadline = now_ms() + 10000;
	struct addrinfo *res = resolve(host, port, deadline), *ai;
	int fd = -1, rc = -1;
	char *r = NULL;
	size_t n = 0, reqlen = strlen(req);
	if (!res) { snprintf(err, errlen, "cannot resolve %s", host); return -1; }
	for (ai = res; ai && fd < 0; ai = ai->ai_next) {
		int e = 0;
		socklen_t el = sizeof e;
		fd = socket(ai->ai_family, ai->ai_socktype | SOCK_NONBLOCK | SOCK_CLOEXEC, ai->ai_protocol);
		if (fd >= 0 && connect(fd, ai->ai_addr, ai->ai_addrlen) != 0 && (errno != EINPROGRESS || wait_fd(fd, POLLOUT, deadline) <= 0
			|| getsockopt(fd, SOL_SOCKET, SO_ERROR, &e, &el) != 0 || e != 0)) { close(fd); fd = -1; }
	}
	freeaddrinfo(res);
	if (fd < 0) { snprintf(err, errlen, "cannot connect to %s:%d", host, port); return -1; }
	for (size_t off = 0; off < reqlen;) {
		ssize_t k = send(fd, req + off, reqlen - off, MSG_NOSIGNAL);
		if (k > 0) off += k;
		else if (k < 0 && (errno == EAGAIN || errno == EINTR) && wait_fd(fd, POLLOUT, deadline) > 0) continue;
		else { snprintf(err, errlen, "send failed"); goto out; }
	}
	for (size_t cap = 0;;) {
		if (n + 4097 > cap) r = realloc(r, cap = cap * 2 + 8192);
		int w = wait_fd(fd, POLLIN, deadline);
		if (w <= 0) { snprintf(err, errlen, w ? "receive failed" : "no answer in time"); goto out; }
		ssize_t k = recv(fd, r + n, 4096, 0);
		if (k < 0 && (errno == EAGAIN || errno == EINTR)) continue;
		if (k < 0 || n + k > (4 << 20)) { snprintf(err, errlen, "receive failed"); goto out; }
		n += k;
		r[n] = 0;
		int p = http_parse(r, n, k == 0, body, blen);
		if (p < 0) { snprintf(err, errlen, "bad answer"); goto out; }
		if (p > 0) break;
	}
	snprintf(err, errlen, "%.*s", (int)strcspn(r, "\r\n"), r);
	rc = 0;
out:
	close(fd);
	free(r);
	return rc;
}

intptr_t InternetOpen(const uint16_t *agent, int32_t access, const uint16_t *proxy, const uint16_t *bypass, int32_t flags)
{
	return hopen(H_INET, NULL);
}

intptr_t InternetConnect(intptr_t hInet, const uint16_t *server, int32_t port, const uint16_t *user,
	const uint16_t *password, uint32_t service, uint32_t flags, uint32_t context)
{
	if (!server || hkind(hInet) != H_INET) return 0;
	iconn_t *c = malloc(sizeof *c);
	c->host = u8dup(server, -1);
	c->port = port ? port : 80;
	intptr_t h = hopen(H_ICONN, c);
	if (!h) free(c->host);
	return h;
}

intptr_t HttpOpenRequest(intptr_t hConn, const uint16_t *verb, const uint16_t *object, const uint16_t *version,
	const uint16_t *referer, const uint16_t *accept, uint32_t flags, uint32_t context)
{
	intptr_t h = 0;
	LOCK();
	iconn_t *c = hget(hConn, H_ICONN);
	if (c) {
		ireq_t *r = calloc(1, sizeof *r);
		r->host = strdup(c->host);
		r->port = c->port;
		r->verb = verb && verb[0] ? u8dup(verb, -1) : strdup("GET");
		r->path = object && object[0] ? u8dup(object, -1) : strdup("/");
		h = hnew(H_IREQ, r);
	}
	UNLOCK();
	return h;
}

/* The network part runs without the lock; the answer goes to the request if it is still open. */
int32_t HttpSendRequest(intptr_t hReq, const uint16_t *headers, int32_t headersLength, const uint16_t *optional, int32_t optionalLength)
{
	char *host, *req, *body = NULL, err[256];
	size_t blen = 0;
	int port;
	LOCK();
	ireq_t *r = hget(hReq, H_IREQ);
	if (!r) { UNLOCK(); return 0; }
	host = strdup(r->host);
	port = r->port;
	req = malloc(strlen(r->verb) + strlen(r->path) + strlen(host) + 80);
	sprintf(req, "%s %s HTTP/1.1\r\nHost: %s\r\nContent-Length: 0\r\nConnection: close\r\n\r\n", r->verb, r->path, host);
	UNLOCK();
	int rc = http_fetch(host, port, req, &body, &blen, err, sizeof err);
	free(host);
	free(req);
	LOCK();
	snprintf(last_info, sizeof last_info, "%s", err);
	last_err = rc ? 12029 : 0; /* ERROR_INTERNET_CANNOT_CONNECT */
	r = hget(hReq, H_IREQ);
	if (r && !rc) { free(r->body); r->body = body; r->len = blen; r->pos = 0; body = NULL; }
	UNLOCK();
	free(body);
	return rc == 0;
}

int32_t InternetReadFile(intptr_t hReq, uint8_t *buf, int32_t n, int32_t *read)
{
	int ok = 0;
	LOCK();
	ireq_t *r = hget(hReq, H_IREQ);
	if (r && r->body && read && buf && n >= 0) {
		size_t k = r->len - r->pos < (size_t)n ? r->len - r->pos : (size_t)n;
		memcpy(buf, r->body + r->pos, k);
		r->pos += k;
		*read = (int32_t)k;
		ok = 1;
	}
	UNLOCK();
	return ok;
}

/* The last status line or error text; *len in characters. */
int32_t InternetGetLastResponseInfo(int32_t *error, uint16_t *buf, uint32_t *len)
{
	int ok = 0;
	if (!len) return 0;
	LOCK();
	uint32_t need = u16put(NULL, last_info, 0) / 2;
	if (error) *error = last_err;
	if (buf && *len >= need) { u16put((uint8_t *)buf, last_info, 0); *len = need - 1; ok = 1; }
	else *len = need;
	UNLOCK();
	return ok;
}

int32_t InternetCloseHandle(intptr_t h)
{
	int k = hkind(h);
	return (k == H_INET || k == H_ICONN || k == H_IREQ) && hclose(h, k);
}

/* ---- shell and windows: there are no windows here; the rest is printed ---- */

static void say(const char *fmt, ...)
{
	va_list a;
	va_start(a, fmt);
	printf("[phone] ");
	vprintf(fmt, a);
	printf("\n");
	fflush(stdout);
	va_end(a);
}

int32_t Vibrate(int32_t count, void *notes, uint32_t repeat, uint32_t timeout) { say("vibrate"); return 0; }
int32_t VibrateStop(void) { say("vibrate stop"); return 0; }
void keybd_event(uint8_t vk, uint8_t scan, int32_t flags, int32_t extra) { say("key 0x%02X %s", vk, flags & 2 ? "up" : "down"); }
intptr_t GetDesktopWindow(void) { return 0; }
intptr_t GetWindow(intptr_t hWnd, int32_t cmd) { return 0; }
int32_t GetWindowText(intptr_t hWnd, uint16_t *buf, int32_t max) { if (buf && max > 0) buf[0] = 0; return 0; }
int32_t SetForegroundWindow(intptr_t hWnd) { return 1; }
intptr_t SetActiveWindow(intptr_t hWnd) { return 0; }
int32_t GetUserDefaultUILanguage(void) { return atoi(envs("MELLAVIO_UILANG", "1033")); }
