/* Stand-in for apidll.dll, the native DataFlex API that the VisualDataFlex part (APIDLL.cs, Helper.cs) calls.
   Only the entry points Helper.cs uses. Own plain-text storage:
   file list (.cfg): lines "<file number> <name>"; table <name> is <open path>/<name>.tab with
   lines "F type length decimals name", "I field..." (index 1.. segments; index 0 is Recnum) and
   "R recnum<TAB>value<TAB>..." (\\ \t \n \r escaped). Dates are YYYY-MM-DD (format 2, '-').
   Records are written on close, transaction commit and dfDeinitialize.
   Build: gcc -shared -fPIC -O2 -o libapidll.so dfapi.c */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAXH 4096
#define MAXF 256
#define S(x) ((x) ? (x) : "")
typedef struct { unsigned char b[12]; } BCD;
typedef struct { int type, len, prec; char name[64]; } Fld;
typedef struct { int rn; char **v; } Rec;
typedef struct {
	char path[2048], phys[256];
	int st, fno, nf, ni, nr, cap, cur, rn, top, dirty; /* cur: active record or -1; rn: buffer recnum */
	Fld f[MAXF];
	int ix[16][17];
	char *b[MAXF];
	Rec *r;
} T;

static T *tab[MAXH];
static char flist[1024], opath[1024];
static int tx;
static struct { short n; char m[300]; } eq[32];
static int eh, ec;

static void err(int n, const char *m, const char *x)
{
	if (ec == 32) { eh = (eh + 1) % 32; ec--; }
	int i = (eh + ec++) % 32;
	eq[i].n = n;
	snprintf(eq[i].m, sizeof eq[i].m, "%s%s%s", m, x ? " " : "", S(x));
}

short dfErrorGet(short *type, char *msg)
{
	if (!ec) return 0;
	*type = eq[eh].n;
	strcpy(msg, eq[eh].m);
	eh = (eh + 1) % 32; ec--;
	return *type;
}

static T *tb(int h) { return h > 0 && h < MAXH ? tab[h] : 0; }
static T *op(int h) { T *t = tb(h); if (!t) err(3, "File not open", 0); return t; }

static void esc(FILE *fp, const char *s)
{
	for (; *s; s++)
		if (strchr("\\\t\n\r", *s)) fprintf(fp, "\\%c", *s == '\t' ? 't' : *s == '\n' ? 'n' : *s == '\r' ? 'r' : '\\');
		else fputc(*s, fp);
}

static char *unesc(const char *s)
{
	char *o = malloc(strlen(s) + 1), *p = o;
	for (; *s; s++)
		if (*s == '\\' && s[1]) { s++; *p++ = *s == 't' ? '\t' : *s == 'n' ? '\n' : *s == 'r' ? '\r' : *s; }
		else *p++ = *s;
	*p = 0;
	return o;
}

static Rec *addrec(T *t)
{
	if (t->nr == t->cap) t->r = realloc(t->r, (t->cap = t->cap * 2 + 16) * sizeof(Rec));
	Rec *r = &t->r[t->nr++];
	r->v = calloc(t->nf + 1, sizeof(char *));
	return r;
}

static void drop(int h)
{
	T *t = tab[h];
	int i, j;
	if (!t) return;
	for (i = 0; i < t->nr; i++) { for (j = 1; j <= t->nf; j++) free(t->r[i].v[j]); free(t->r[i].v); }
	for (j = 1; j <= t->nf; j++) free(t->b[j]);
	free(t->r); free(t); tab[h] = 0;
}

static T *load(const char *path)
{
	FILE *fp = fopen(path, "r");
	char *l = 0, *p, *e;
	size_t n = 0;
	int i;
	if (!fp) return 0;
	T *t = calloc(1, sizeof *t);
	snprintf(t->path, sizeof t->path, "%s", path);
	t->cur = -1;
	while (getline(&l, &n, fp) > 0) {
		l[strcspn(l, "\r\n")] = 0;
		if (*l == 'F' && t->nf < MAXF - 1) {
			Fld *f = &t->f[++t->nf];
			sscanf(l + 1, "%d %d %d %63[^\n]", &f->type, &f->len, &f->prec, f->name);
		} else if (*l == 'I' && t->ni < 15) {
			int *x = t->ix[++t->ni];
			for (p = l + 1; x[0] < 16; p = e) { long k = strtol(p, &e, 10); if (e == p) break; x[++x[0]] = k; }
		} else if (*l == 'R') {
			Rec *r = addrec(t);
			r->rn = strtol(l + 1, &p, 10);
			if (r->rn > t->top) t->top = r->rn;
			for (i = 1; i <= t->nf && *p; i++) {
				e = strchr(++p, '\t');
				if (e) *e = 0;
				r->v[i] = unesc(p);
				p = e ? (*e = '\t', e) : p + strlen(p);
			}
		}
	}
	free(l); fclose(fp);
	return t;
}

static int save(T *t)
{
	FILE *fp = fopen(t->path, "w");
	int i, j;
	if (!fp) { err(4, "Cannot write", t->path); return -1; }
	for (i = 1; i <= t->nf; i++) fprintf(fp, "F %d %d %d %s\n", t->f[i].type, t->f[i].len, t->f[i].prec, t->f[i].name);
	for (i = 1; i <= t->ni; i++) {
		fputc('I', fp);
		for (j = 1; j <= t->ix[i][0]; j++) fprintf(fp, " %d", t->ix[i][j]);
		fputc('\n', fp);
	}
	for (i = 0; i < t->nr; i++) {
		fprintf(fp, "R %d", t->r[i].rn);
		for (j = 1; j <= t->nf; j++) { fputc('\t', fp); esc(fp, S(t->r[i].v[j])); }
		fputc('\n', fp);
	}
	t->dirty = 0;
	return fclose(fp);
}

static void flushall(void)
{
	for (int h = 1; h < MAXH; h++) if (tab[h] && tab[h]->dirty) save(tab[h]);
}

/* File list: mode 0 copies the name of number n to out; 1 gives the next used number after n;
   2 gives the first free number after n. */
static int cfg(int n, int mode, char *out)
{
	FILE *fp = fopen(flist, "r");
	char l[512], nm[256], used[MAXH] = {0};
	int k, best = 0;
	if (fp) {
		while (fgets(l, sizeof l, fp))
			if (sscanf(l, "%d %255[^\r\n]", &k, nm) == 2 && k > 0 && k < MAXH) {
				used[k] = 1;
				if (mode == 0 && k == n) { strcpy(out, nm); best = k; }
				if (mode == 1 && k > n && (!best || k < best)) best = k;
			}
		fclose(fp);
	}
	if (mode == 2) for (best = n + 1; best < MAXH && used[best]; best++);
	return best < MAXH ? best : 0;
}

/* Replaces (name) or removes (name NULL) the file list line of number n. */
static int cfgput(int n, const char *name)
{
	FILE *fp = fopen(flist, "r"), *m;
	char *all = 0, l[512];
	size_t sz = 0;
	int k;
	m = open_memstream(&all, &sz);
	if (fp) {
		while (fgets(l, sizeof l, fp))
			if (sscanf(l, "%d", &k) != 1 || k != n) { fputs(l, m); if (!strchr(l, '\n')) fputc('\n', m); }
		fclose(fp);
	}
	if (name) fprintf(m, "%d %s\n", n, name);
	fclose(m);
	if (!(fp = fopen(flist, "w"))) { free(all); err(4, "Cannot write", flist); return -1; }
	fputs(all, fp); fclose(fp); free(all);
	return 0;
}

short dfInitialize(const char *cfgfile, const char *open)
{
	if (cfgfile && *cfgfile) snprintf(flist, sizeof flist, "%s", cfgfile);
	if (open && *open) snprintf(opath, sizeof opath, "%s", open);
	return 0;
}

void dfDeinitialize(void)
{
	flushall();
	for (int h = 1; h < MAXH; h++) drop(h);
	tx = 0;
}

int dfAttributeGetNumeric(int h, int f, int s, int a)
{
	T *t = tb(h);
	if (a == 4) return 2;
	if (a == 5) return '-';
	if (a == 122) return cfg(h, 1, 0);
	if (a == 123) return cfg(h, 2, 0);
	if (!t) return 0;
	switch (a) {
	case 101: return t->cur >= 0;
	case 104: return t->nr;
	case 110: return t->ni;
	case 111: return t->nf;
	case 301: return f == 0 ? 1 : f > 0 && f <= t->ni ? t->ix[f][0] : 0;
	case 403: return f > 0 && f <= t->ni && s > 0 && s <= t->ix[f][0] ? t->ix[f][s] : 0;
	}
	if (f < 1 || f > t->nf) return 0;
	if (a == 202) return t->f[f].type;
	if (a == 203) return t->f[f].type == 2 ? 10 : t->f[f].len;
	if (a == 204) return t->f[f].prec;
	return 0;
}

void dfAttributeGetString(int h, int f, int s, int a, char *b, int m)
{
	char nm[256] = "";
	const char *v = nm;
	T *t = tb(h);
	if (a == 119 || a == 112 || a == 120) cfg(h, 0, nm);
	else if (a == 207 && t && f > 0 && f <= t->nf) v = t->f[f].name;
	else if (a == 13) v = flist;
	else if (a == 3) v = opath;
	if (b && m > 0) snprintf(b, m, "%s", v);
}

void dfAttributeSetString(int h, int f, int s, int a, const char *v)
{
	T *t = tb(h);
	v = S(v);
	if (a == 13) snprintf(flist, sizeof flist, "%s", v);
	else if (a == 3) snprintf(opath, sizeof opath, "%s", v);
	else if (a == 120 && t) snprintf(t->phys, sizeof t->phys, "%s", v);
	else if (a == 207 && t && f > 0 && f <= t->nf) snprintf(t->f[f].name, 64, "%s", v);
}

void dfAttributeSetNumeric(int h, int f, int s, int a, int v)
{
	T *t = tb(h);
	if (!t) return;
	if (a == 108) t->fno = v;
	if (f < 1 || f > t->nf) return;
	if (a == 202) t->f[f].type = v;
	if (a == 203) t->f[f].len = v;
	if (a == 204) t->f[f].prec = v;
}

int dfStructureStart(int *h, const char *driver)
{
	int n = MAXH - 1;
	while (n > 0 && tab[n]) n--;
	if (!n) { err(5, "No free handle", 0); return -1; }
	tab[n] = calloc(1, sizeof(T));
	tab[n]->st = 1; tab[n]->cur = -1;
	*h = n;
	return 0;
}

int dfFieldCreate(int h, int before)
{
	T *t = tb(h);
	if (!t || !t->st || t->nf >= MAXF - 1) { err(5, "Cannot create field", 0); return 0; }
	return ++t->nf;
}

int dfStructureEnd(int h, int opts, const char *dir, void *callback)
{
	T *t = tb(h);
	if (!t || !t->st || !*t->phys) { err(5, "No structure or name", 0); return -1; }
	snprintf(t->path, sizeof t->path, "%s%s%s.tab", dir && *dir ? dir : opath, *opath || (dir && *dir) ? "/" : "", t->phys);
	if (save(t) || cfgput(t->fno > 0 ? t->fno : cfg(0, 2, 0), t->phys)) return -1;
	drop(h);
	return 0;
}

void dfStructureAbort(int h)
{
	if (tb(h) && tab[h]->st) drop(h);
}

short dfFileOpen(const char *name, int mode, int *h)
{
	char p[2048];
	int n = *h;
	if (n <= 0 || n >= MAXH) for (n = 1; n < MAXH - 1 && tab[n]; n++);
	snprintf(p, sizeof p, "%s%s%s.tab", *name == '/' ? "" : opath, *name != '/' && *opath ? "/" : "", name);
	if (!tab[n]) tab[n] = load(p);
	if (!tab[n]) { err(1, "Cannot open file", p); *h = 0; return -1; }
	*h = n;
	return 0;
}

short dfFileClose(int h)
{
	T *t = tb(h);
	if (t && t->dirty) save(t);
	drop(h > 0 && h < MAXH ? h : 0);
	return 0;
}

int dfFileDelete(int h)
{
	T *t = op(h);
	if (!t) return -1;
	if (remove(t->path)) err(4, "Cannot delete", t->path);
	else cfgput(h, 0);
	drop(h);
	return 0;
}

short dfFileClear(int h)
{
	T *t = op(h);
	if (!t) return -1;
	for (int i = 1; i <= t->nf; i++) { free(t->b[i]); t->b[i] = 0; }
	t->rn = 0; t->cur = -1;
	return 0;
}

static void toBuf(T *t)
{
	for (int i = 1; i <= t->nf; i++) { free(t->b[i]); t->b[i] = strdup(S(t->r[t->cur].v[i])); }
	t->rn = t->r[t->cur].rn;
}

void dfFileReread(void)
{
	for (int h = 1; h < MAXH; h++) if (tab[h] && tab[h]->cur >= 0) toBuf(tab[h]);
}

/* Compares record values (ra, va) with (rb, vb) on index k; Recnum breaks ties unless exact. */
static int cmpv(T *t, int k, int ra, char **va, int rb, char **vb, int exact)
{
	int c = 0, i, f;
	for (i = 1; k > 0 && i <= t->ix[k][0] && !c; i++) {
		f = t->ix[k][i];
		if (f < 1 || f > t->nf) c = (ra > rb) - (ra < rb);
		else if (t->f[f].type == 1) { double x = atof(S(va[f])), y = atof(S(vb[f])); c = (x > y) - (x < y); }
		else c = strcmp(S(va[f]), S(vb[f]));
	}
	return c || (exact && k > 0) ? c : (ra > rb) - (ra < rb);
}

void dfRecordFind(int h, int k, int mode)
{
	T *t = op(h);
	int i, c, best = -1;
	if (!t) return;
	if (k < 0 || k > t->ni) { err(6, "Bad index", 0); return; }
	for (i = 0; i < t->nr; i++) {
		Rec *r = &t->r[i];
		c = cmpv(t, k, r->rn, r->v, t->rn, t->b, mode == 2);
		if (!(mode == 0 ? c < 0 : mode == 1 ? c <= 0 : mode == 2 ? !c : mode == 3 ? c >= 0 : c > 0)) continue;
		if (best >= 0) {
			c = cmpv(t, k, r->rn, r->v, t->r[best].rn, t->r[best].v, 0);
			if (mode < 2 ? c < 0 : c > 0) continue;
		}
		best = i;
	}
	t->cur = best;
	if (best >= 0) toBuf(t);
	else if (mode == 2) err(2, "Record not found", 0);
}

static void setv(T *t, int f, const char *s, int n)
{
	char b[400], *v;
	int y, m, d;
	if (f < 1 || f > t->nf || t->f[f].type == 3) return;
	v = strndup(s, n > 0 ? (size_t)n : strlen(s));
	switch (t->f[f].type) {
	case 1: snprintf(b, sizeof b, "%.*f", t->f[f].prec, atof(v)); break;
	case 2: *b = 0; if (sscanf(v, "%d-%d-%d", &y, &m, &d) == 3) snprintf(b, sizeof b, "%04d-%02d-%02d", y, m, d); break;
	default:
		if (t->f[f].len > 0 && strlen(v) > (size_t)t->f[f].len) v[t->f[f].len] = 0;
		for (n = strlen(v); t->f[f].type == 0 && n > 0 && v[n - 1] == ' '; ) v[--n] = 0;
		free(t->b[f]); t->b[f] = v;
		return;
	}
	free(v); free(t->b[f]); t->b[f] = strdup(b);
}

int dfFieldGetString(int h, int f, char *b, int off, int len)
{
	T *t = tb(h);
	char nb[16];
	const char *v = "";
	int n;
	if (t && f == 0) { snprintf(nb, sizeof nb, "%d", t->rn); v = nb; }
	else if (t && f > 0 && f <= t->nf) v = S(t->b[f]);
	n = strlen(v);
	if (off < 0 || off > n) off = n;
	n -= off;
	if (n > len) n = len < 0 ? 0 : len;
	if (b) { memcpy(b, v + off, n); b[n] = 0; }
	return n;
}

void dfFieldPutString(int h, int f, const char *s, int off, int len, int noTrunc)
{
	T *t = tb(h);
	if (!t || !s) return;
	if (f == 0) t->rn = atoi(s);
	else setv(t, f, s, len);
}

static double bget(BCD *p) { double d; memcpy(&d, p, 8); return d; }
static void bset(BCD *p, double d) { memset(p, 0, 12); memcpy(p, &d, 8); }
void dfLongToBCD(int n, BCD *p) { bset(p, n); }
int dfBCDToLong(BCD *p) { return (int)bget(p); }
void dfRealToBCD(double d, BCD *p) { bset(p, d); }
double dfBCDToReal(BCD *p) { return bget(p); }

void dfFieldGetBCD(int h, int f, BCD *p)
{
	T *t = tb(h);
	bset(p, !t ? 0 : f == 0 ? t->rn : f > 0 && f <= t->nf ? atof(S(t->b[f])) : 0);
}

void dfFieldPutBCD(int h, int f, BCD *p)
{
	T *t = tb(h);
	char b[64];
	if (!t) return;
	if (f == 0) t->rn = (int)bget(p);
	else { snprintf(b, sizeof b, "%.15g", bget(p)); setv(t, f, b, 0); }
}

void dfRecordSave(int h)
{
	T *t = op(h);
	Rec *r;
	if (!t) return;
	if (t->cur < 0) { r = addrec(t); r->rn = ++t->top; t->cur = t->nr - 1; t->rn = r->rn; }
	else r = &t->r[t->cur];
	for (int i = 1; i <= t->nf; i++) { free(r->v[i]); r->v[i] = strdup(S(t->b[i])); }
	t->dirty = 1;
}

void dfRecordDelete(int h)
{
	T *t = op(h);
	if (!t) return;
	if (t->cur < 0) { err(2, "No active record", 0); return; }
	Rec *r = &t->r[t->cur];
	for (int i = 1; i <= t->nf; i++) free(r->v[i]);
	free(r->v);
	memmove(r, r + 1, (--t->nr - t->cur) * sizeof(Rec));
	t->cur = -1; t->dirty = 1;
}

void dfTransactionStart(void)
{
	if (tx) err(7, "Transaction already active", 0);
	flushall();
	tx = 1;
}

void dfTransactionCommit(void)
{
	flushall();
	tx = 0;
}

void dfTransactionAbort(void)
{
	for (int h = 1; tx && h < MAXH; h++)
		if (tab[h] && tab[h]->dirty) { T *n = load(tab[h]->path); drop(h); tab[h] = n; }
	tx = 0;
}
