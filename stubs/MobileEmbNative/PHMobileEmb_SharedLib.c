/* Stand-in for the native stitch engine PHMobileEmb_SharedLib: turns drawn vectors into PESX (SVG text) and DST. */
#include <math.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* The record 002 EmbroideryUtil passes; coordinates are canvas units / 10 = 0.1 mm from the canvas' top left. */
typedef struct {
    int32_t points_num;
    float *x, *y;
    int32_t lineBrandCode, lineColorCode, shapeBrandCode, shapeColorCode;
    int32_t line_type;  /* 0 none, 1 running, 2 satin */
    int32_t shape_type; /* 0 none, 1 tatami */
    int32_t isClosed;
} DrawVector;

/* All lengths in 0.1 mm. */
#define RUN_LEN 25     /* running and fill stitch length */
#define SATIN_WIDTH 20 /* satin zigzag width */
#define SATIN_STEP 4   /* satin and fill row spacing */
#define DST_REACH 121  /* largest move of one DST record */

static const int hoops[8][2] = {{700, 700}, {1000, 1000}, {1300, 1800}, {1600, 2600},
                                {2400, 3600}, {2720, 4080}, {3000, 2000}, {3600, 2000}};

/* One needle position; start: 0 stitch, 1 jump to a new piece, 2 first point of a colour block. */
typedef struct { int x, y, start, brand, code; } Stitch;
typedef struct { Stitch *s; int n, cap; int brand, code; int next_start; } Plan;

static void put(Plan *p, double fx, double fy)
{
    int x = (int)lround(fx), y = (int)lround(fy);
    Stitch *last = p->n ? &p->s[p->n - 1] : NULL;
    if (p->next_start == 1 && last && hypot(x - last->x, y - last->y) <= RUN_LEN)
        p->next_start = 0; /* close enough: reach the piece with one stitch */
    if (!p->next_start && last && last->x == x && last->y == y)
        return;
    if (p->n == p->cap) {
        p->cap = p->cap ? p->cap * 2 : 256;
        p->s = realloc(p->s, p->cap * sizeof(Stitch));
    }
    p->s[p->n++] = (Stitch){x, y, p->next_start, p->brand, p->code};
    p->next_start = 0;
}

static void begin_piece(Plan *p)
{
    if (p->next_start != 2)
        p->next_start = 1;
}

static void running(Plan *p, const float *x, const float *y, int n, int closed)
{
    begin_piece(p);
    put(p, x[0], y[0]);
    for (int i = 1; i < n + (closed ? 1 : 0); i++) {
        double ax = x[i - 1], ay = y[i - 1], bx = x[i % n], by = y[i % n];
        int k = (int)ceil(hypot(bx - ax, by - ay) / RUN_LEN);
        for (int j = 1; j <= k; j++)
            put(p, ax + (bx - ax) * j / k, ay + (by - ay) * j / k);
    }
}

static void satin(Plan *p, const float *x, const float *y, int n, int closed)
{
    int side = 1, started = 0;
    begin_piece(p);
    for (int i = 1; i < n + (closed ? 1 : 0); i++) {
        double ax = x[i - 1], ay = y[i - 1], bx = x[i % n], by = y[i % n];
        double len = hypot(bx - ax, by - ay);
        if (len == 0)
            continue;
        double nx = -(by - ay) / len * SATIN_WIDTH / 2, ny = (bx - ax) / len * SATIN_WIDTH / 2;
        int k = (int)ceil(len / SATIN_STEP);
        for (int j = started; j <= k; j++, side = -side, started = 1)
            put(p, ax + (bx - ax) * j / k + side * nx, ay + (by - ay) * j / k + side * ny);
    }
}

static int cmp_double(const void *a, const void *b)
{
    double d = *(const double *)a - *(const double *)b;
    return (d > 0) - (d < 0);
}

/* Horizontal rows inside the polygon (even-odd rule), sewn back and forth. */
static void tatami(Plan *p, const float *x, const float *y, int n)
{
    double top = y[0], bottom = y[0];
    double *cut = malloc(n * sizeof(double));
    int row = 0;
    for (int i = 1; i < n; i++) {
        if (y[i] < top) top = y[i];
        if (y[i] > bottom) bottom = y[i];
    }
    for (double ry = top + SATIN_STEP / 2.0; ry < bottom; ry += SATIN_STEP, row++) {
        int m = 0;
        for (int i = 0; i < n; i++) {
            double ax = x[i], ay = y[i], bx = x[(i + 1) % n], by = y[(i + 1) % n];
            if ((ay <= ry && ry < by) || (by <= ry && ry < ay))
                cut[m++] = ax + (bx - ax) * (ry - ay) / (by - ay);
        }
        qsort(cut, m, sizeof(double), cmp_double);
        for (int s = 0; s + 1 < m; s += 2) {
            int span = (row % 2) ? m - 2 - s : s; /* odd rows run right to left */
            double from = cut[span + (row % 2)], to = cut[span + 1 - (row % 2)];
            int k = (int)ceil(fabs(to - from) / RUN_LEN);
            begin_piece(p);
            for (int j = 0; j <= k; j++)
                put(p, from + (to - from) * j / (k ? k : 1), ry);
        }
    }
    free(cut);
}

/* One colour block per thread (brand, code), in the order the threads first appear. */
static Plan plan(const DrawVector *v, int n)
{
    Plan p = {0};
    for (int i = 0; i < 2 * n; i++) {
        const DrawVector *d = &v[i / 2];
        int fill = i % 2 == 0, brand = fill ? d->shapeBrandCode : d->lineBrandCode, code = fill ? d->shapeColorCode : d->lineColorCode;
        int used = fill ? d->shape_type == 1 && d->isClosed : d->line_type == 1 || d->line_type == 2;
        int seen = 0;
        if (!used || d->points_num < 1 || !d->x || !d->y)
            continue;
        for (int s = 0; s < p.n && !seen; s++)
            seen = p.s[s].brand == brand && p.s[s].code == code;
        if (seen)
            continue;
        p.brand = brand;
        p.code = code;
        p.next_start = 2;
        for (int j = i / 2; j < n; j++) {
            const DrawVector *e = &v[j];
            if (e->points_num < 1 || !e->x || !e->y)
                continue;
            if (e->shape_type == 1 && e->isClosed && e->shapeBrandCode == brand && e->shapeColorCode == code && e->points_num > 2)
                tatami(&p, e->x, e->y, e->points_num);
            if (e->lineBrandCode == brand && e->lineColorCode == code && e->line_type == 1)
                running(&p, e->x, e->y, e->points_num, e->isClosed);
            if (e->lineBrandCode == brand && e->lineColorCode == code && e->line_type == 2)
                satin(&p, e->x, e->y, e->points_num, e->isClosed);
        }
    }
    return p;
}

typedef struct { char *b; int n, cap; } Text;

static void add(Text *t, const char *s, int len)
{
    if (t->n + len > t->cap) {
        t->cap = (t->n + len) * 2 + 256;
        t->b = realloc(t->b, t->cap);
    }
    memcpy(t->b + t->n, s, len);
    t->n += len;
}

static void addf(Text *t, const char *fmt, long a, long b, long c)
{
    char s[128];
    add(t, s, snprintf(s, sizeof s, fmt, a, b, c));
}

/* A number of 0.1 mm written in mm with one decimal. */
static void mm(Text *t, int v)
{
    addf(t, v < 0 ? " -%ld.%ld" : " %ld.%ld", labs(v) / 10, labs(v) % 10, 0);
}

/*
 * <svg width/height in mm> with one <path d=... x-bilemb-threadcode x-bilemb-chartcode/> per colour block.
 * Each piece of sewing starts "m Ex Ey m Jx Jy l 0 0", then one relative step per stitch, all in mm:
 * E is the pen position (absolute for a path's first piece, 0 0 inside a path), J the move to the piece.
 */
static Text pesx(const DrawVector *v, int n, int hoop)
{
    Text t = {0};
    Plan p = plan(v, n);
    int w = hoops[hoop][0], h = hoops[hoop][1], px = 0, py = 0;
    addf(&t, "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"%ldmm\" height=\"%ldmm\" viewBox=\"0 0 %ld", w / 10, h / 10, w / 10);
    addf(&t, " %ld\">", h / 10, 0, 0);
    for (int i = 0; i < p.n; i++) {
        Stitch *s = &p.s[i];
        if (s->start == 2) {
            if (i)
                addf(&t, "\" x-bilemb-threadcode=\"%ld\" x-bilemb-chartcode=\"%ld\"/>", p.s[i - 1].code, p.s[i - 1].brand, 0);
            add(&t, "<path d=\"m", 10);
            mm(&t, px);
            mm(&t, py);
        } else if (s->start == 1) {
            add(&t, " m 0 0", 6);
        }
        if (s->start) {
            add(&t, " m", 2);
            mm(&t, s->x - px);
            mm(&t, s->y - py);
            add(&t, " l 0 0", 6);
        } else {
            mm(&t, s->x - px);
            mm(&t, s->y - py);
        }
        px = s->x;
        py = s->y;
    }
    if (p.n)
        addf(&t, "\" x-bilemb-threadcode=\"%ld\" x-bilemb-chartcode=\"%ld\"/>", p.s[p.n - 1].code, p.s[p.n - 1].brand, 0);
    add(&t, "</svg>", 6);
    free(p.s);
    return t;
}

/* One 3-byte record: dx, dy (DST y points up) in -121..121 as balanced ternary digits. */
static void record(Text *t, int dx, int dy, int flags)
{
    static const unsigned char bits[5][4] = { /* x+, x-, y+, y- for 1, 3, 9, 27, 81 */
        {0x01, 0x02, 0x80, 0x40}, {0x01, 0x02, 0x80, 0x40}, {0x04, 0x08, 0x20, 0x10},
        {0x04, 0x08, 0x20, 0x10}, {0x04, 0x08, 0x20, 0x10}};
    static const int byte_of[5] = {0, 1, 0, 1, 2};
    unsigned char r[3] = {0, 0, (unsigned char)(0x03 | flags)};
    for (int d = 0; d < 5; d++) {
        int ex = ((dx % 3) + 3) % 3, ey = ((dy % 3) + 3) % 3;
        if (ex == 1) r[byte_of[d]] |= bits[d][0], dx -= 1;
        if (ex == 2) r[byte_of[d]] |= bits[d][1], dx += 1;
        if (ey == 1) r[byte_of[d]] |= bits[d][2], dy -= 1;
        if (ey == 2) r[byte_of[d]] |= bits[d][3], dy += 1;
        dx /= 3;
        dy /= 3;
    }
    add(t, (char *)r, 3);
}

/* DST: 512-byte header, then records from the hoop's centre; moves past a record's reach are split. */
static Text dst(const DrawVector *v, int n, int hoop)
{
    Text body = {0}, t = {0};
    Plan p = plan(v, n);
    int x = hoops[hoop][0] / 2, y = hoops[hoop][1] / 2, records = 0, colours = 0;
    int ox = x, oy = y, minx = x, maxx = x, miny = y, maxy = y;
    for (int i = 0; i < p.n; i++) {
        Stitch *s = &p.s[i];
        if (s->start == 2 && i) {
            record(&body, 0, 0, 0xC0);
            records++;
            colours++;
        }
        int dx = s->x - x, dy = s->y - y;
        int k = (abs(dx) > abs(dy) ? abs(dx) : abs(dy)) / (DST_REACH + 1) + 1;
        for (int j = 1; j <= k; j++, records++)
            record(&body, dx * j / k - dx * (j - 1) / k, -(dy * j / k - dy * (j - 1) / k), s->start ? 0x80 : 0);
        x = s->x;
        y = s->y;
        if (x < minx) minx = x;
        if (x > maxx) maxx = x;
        if (y < miny) miny = y;
        if (y > maxy) maxy = y;
    }
    char head[512];
    memset(head, ' ', sizeof head);
    int len = snprintf(head, sizeof head,
                       "LA:%-16s\rST:%7d\rCO:%3d\r+X:%5d\r-X:%5d\r+Y:%5d\r-Y:%5d\rAX:%c%5d\rAY:%c%5d\rMX:+%5d\rMY:+%5d\rPD:******\r\x1a",
                       "TelmeVo", records, colours, maxx - ox, ox - minx, oy - miny, maxy - oy,
                       x >= ox ? '+' : '-', abs(x - ox), y <= oy ? '+' : '-', abs(oy - y), 0, 0);
    head[len] = ' ';
    add(&t, head, sizeof head);
    add(&t, body.b, body.n);
    add(&t, "\0\0\xf3", 3);
    free(body.b);
    free(p.s);
    return t;
}

static int hoop_index(int hoop)
{
    return hoop >= 0 && hoop < 8 ? hoop : 1;
}

void *CreateMyMobileEmbClass(void)
{
    static int engine;
    return &engine;
}

int Add(void *h, int a, int b)
{
    return a + b;
}

int MyMobileEmbDrawingPesxStringCount(void *h, const DrawVector *v, int n, int hoop, int32_t mask)
{
    Text t = pesx(v, n, hoop_index(hoop));
    free(t.b);
    return t.n;
}

void MyMobileEmbDrawingPesx(void *h, const DrawVector *v, int n, int hoop, int32_t mask, uint8_t *out)
{
    Text t = pesx(v, n, hoop_index(hoop));
    memcpy(out, t.b, t.n);
    free(t.b);
}

int MyMobileEmbDrawingDstStringCount(void *h, const DrawVector *v, int n, int hoop, int32_t mask)
{
    Text t = dst(v, n, hoop_index(hoop));
    free(t.b);
    return t.n;
}

void MyMobileEmbDrawingDst(void *h, const DrawVector *v, int n, int hoop, int32_t mask, uint8_t *out)
{
    Text t = dst(v, n, hoop_index(hoop));
    memcpy(out, t.b, t.n);
    free(t.b);
}
