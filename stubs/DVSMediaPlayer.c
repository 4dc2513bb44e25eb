/* Stand-in for the native DVSMediaPlayer.dll engine: it draws nothing and plays no sound.
   It reads YUV4MPEG2 (.y4m) 4:2:0 files and edits their frames. */
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

typedef struct { int at, len; } Cut; /* len frames cut at frame at */
typedef struct
{
	void *wnd;
	char head[256];
	FILE *f, *out;
	long data, ysz, fsz; /* offset of frame 0, Y bytes, frame bytes */
	int n, cur, screen, proc, mute, undo, redo, started, *src, count;
	volatile int state, stop, done;
	double fps, t0;
	Cut *cuts; /* cuts[0..undo) are applied */
	pthread_t thr;
} P;

static double now(void)
{
	struct timespec t;
	clock_gettime(CLOCK_MONOTONIC, &t);
	return t.tv_sec + t.tv_nsec / 1e9;
}

/* 0 when media is open; moves playback on by the clock. */
static int media(P *p)
{
	if (p->f && p->state == 1)
	{
		int k = (int)((now() - p->t0) * p->fps);
		p->t0 += k / p->fps;
		p->cur = p->cur + k < p->n ? p->cur + k : p->n - 1;
	}
	return !p->f;
}

static int frame(P *p, double t) { return (int)(t * p->fps + 0.5); }

static int source(P *p, int i)
{
	for (int j = p->undo; j--;)
		if (i >= p->cuts[j].at) i += p->cuts[j].len;
	return i;
}

static double luma(P *p, int i)
{
	long s = 0, c;
	fseek(p->f, p->data + source(p, i) * p->fsz + 6, SEEK_SET);
	for (long j = 0; j < p->ysz && (c = getc(p->f)) != EOF; j++) s += c;
	return (double)s / p->ysz;
}

static void utf8(const unsigned short *w, char *o, char *end)
{
	for (unsigned c; (c = *w++) && o < end - 3;)
	{
		int n = c < 0x80 ? 0 : c < 0x800 ? 1 : 2;
		*o++ = "\0\xC0\xE0"[n] | c >> 6 * n;
		while (n--) *o++ = 0x80 | (c >> 6 * n & 63);
	}
	*o = 0;
}

static int apply(P *p)
{
	p->n -= p->cuts[p->undo++].len;
	if (p->cur >= p->n) p->cur = p->n - 1;
	return 0;
}

static int scene(P *p, int sens, int dir)
{
	if (media(p) || sens < 0 || sens > 2) return 1;
	for (int i = p->cur + dir; i > 0 && i < p->n; i += dir)
	{
		double d = luma(p, i) - luma(p, i - 1);
		if ((d < 0 ? -d : d) > 64 >> sens) { p->cur = i; return 0; }
	}
	return 1;
}

static void *save(void *v)
{
	P *p = v;
	char *b = malloc(p->fsz);
	fputs(p->head, p->out);
	for (; !p->stop && p->done < p->count; p->done++)
		fwrite(b, 1, pread(fileno(p->f), b, p->fsz, p->data + p->src[p->done] * p->fsz), p->out);
	fclose(p->out);
	free(b);
	free(p->src);
	p->state = 2;
	return NULL;
}

void *DVSMediaPlayerCreate(void *wnd)
{
	P *p = calloc(1, sizeof *p);
	p->wnd = wnd;
	return p;
}

int DVSMediaPlayerStopSaveMedia(P *p)
{
	if (!p->started) return 1;
	p->stop = 1;
	pthread_join(p->thr, NULL);
	p->started = 0;
	return 0;
}

int DVSMediaPlayerCloseMedia(P *p)
{
	DVSMediaPlayerStopSaveMedia(p);
	if (p->f) fclose(p->f);
	p->f = NULL;
	p->state = 0;
	return 0;
}

int DVSMediaPlayerClose(P *p)
{
	DVSMediaPlayerCloseMedia(p);
	free(p->cuts);
	free(p);
	return 0;
}

int DVSMediaPlayerOpenMedia(P *p, const unsigned short *name)
{
	char file[1024];
	int w = 0, h = 0, num = 0, den = 0;
	DVSMediaPlayerCloseMedia(p);
	utf8(name, file, file + sizeof file);
	if (!(p->f = fopen(file, "rb"))) return 1;
	if (fgets(p->head, sizeof p->head, p->f) && strchr(p->head, '\n'))
		sscanf(p->head, "YUV4MPEG2 W%d H%d F%d:%d", &w, &h, &num, &den);
	p->data = ftell(p->f);
	p->ysz = (long)w * h;
	p->fsz = 6 + p->ysz * 3 / 2;
	fseek(p->f, 0, SEEK_END);
	p->n = (int)((ftell(p->f) - p->data) / p->fsz);
	if (w <= 0 || h <= 0 || num <= 0 || den <= 0 || p->n <= 0)
	{
		DVSMediaPlayerCloseMedia(p);
		return 1;
	}
	p->fps = (double)num / den;
	p->cur = p->undo = p->redo = 0;
	p->state = 2;
	return 0;
}

int DVSMediaPlayerStartPlayback(P *p)
{
	if (media(p)) return 1;
	p->state = 1;
	p->t0 = now();
	return 0;
}

int DVSMediaPlayerStopPlayback(P *p)
{
	if (media(p)) return 1;
	p->state = 2;
	return 0;
}

int DVSMediaPlayerGetState(P *p, int *v) { *v = p->state; return 0; }
int DVSMediaPlayerGetScreenMode(P *p, int *v) { *v = p->screen; return 0; }
int DVSMediaPlayerSetScreenMode(P *p, int v) { p->screen = v; return 0; }
int DVSMediaPlayerGetProcessingMode(P *p, int *v) { *v = p->proc; return 0; }
int DVSMediaPlayerSetProcessingMode(P *p, int v) { p->proc = v; return 0; }
int DVSMediaPlayerGetMute(P *p, int *v) { *v = p->mute; return 0; }
int DVSMediaPlayerSetMute(P *p, int v) { p->mute = v; return 0; }

int DVSMediaPlayerSeek(P *p, double t)
{
	if (media(p) || t < 0 || t > p->n / p->fps) return 1;
	p->cur = frame(p, t) < p->n ? frame(p, t) : p->n - 1;
	return 0;
}

int DVSMediaPlayerNextFrame(P *p)
{
	if (media(p) || p->cur == p->n - 1) return 1;
	p->cur++;
	return 0;
}

int DVSMediaPlayerPrevFrame(P *p)
{
	if (media(p) || !p->cur) return 1;
	p->cur--;
	return 0;
}

int DVSMediaPlayeFirstFrame(P *p) { if (media(p)) return 1; p->cur = 0; return 0; }
int DVSMediaPlayerLastFrame(P *p) { if (media(p)) return 1; p->cur = p->n - 1; return 0; }
int DVSMediaPlayerGetDuration(P *p, double *v) { if (media(p)) return 1; *v = p->n / p->fps; return 0; }
int DVSMediaPlayerGetCurrentTime(P *p, double *v) { if (media(p)) return 1; *v = p->cur / p->fps; return 0; }
int DVSMediaPlayerGetFPS(P *p, double *v) { if (media(p)) return 1; *v = p->fps; return 0; }

int DVSMediaPlayerDelete(P *p, double start, double finish)
{
	if (media(p)) return 1;
	int a = frame(p, start), b = frame(p, finish);
	if (start < 0 || a >= b || b > p->n || b - a == p->n) return 1;
	p->cuts = realloc(p->cuts, (p->undo + 1) * sizeof(Cut));
	p->cuts[p->undo] = (Cut){ a, b - a };
	p->redo = 0;
	return apply(p);
}

int DVSMediaPlayerUndoDelete(P *p)
{
	if (media(p) || !p->undo) return 1;
	p->n += p->cuts[--p->undo].len;
	p->redo++;
	return 0;
}

int DVSMediaPlayerRedoDelete(P *p)
{
	if (media(p) || !p->redo) return 1;
	p->redo--;
	return apply(p);
}

int DVSMediaPlayerGetUndoCount(P *p, short *v) { if (media(p)) return 1; *v = p->undo; return 0; }
int DVSMediaPlayerGetRedoCount(P *p, short *v) { if (media(p)) return 1; *v = p->redo; return 0; }
int DVSMediaPlayerSearchNextScene(P *p, int sens) { return scene(p, sens, 1); }
int DVSMediaPlayerSearchPrevScene(P *p, int sens) { return scene(p, sens, -1); }

int DVSMediaPlayerSaveMedia(P *p, double start, double duration, const unsigned short *name)
{
	char file[1024];
	if (media(p) || p->state == 4) return 1;
	int a = frame(p, start), e = frame(p, start + duration);
	if (start < 0 || a >= e || e > p->n) return 1;
	DVSMediaPlayerStopSaveMedia(p);
	utf8(name, file, file + sizeof file);
	if (!(p->out = fopen(file, "wb"))) return 1;
	p->src = malloc((e - a) * sizeof(int));
	for (int i = a; i < e; i++) p->src[i - a] = source(p, i);
	p->count = e - a;
	p->done = p->stop = 0;
	p->state = 4;
	p->started = !pthread_create(&p->thr, NULL, save, p);
	return 0;
}

int DVSMediaPlayerGetSaveMediaProgress(P *p, double *v) { *v = p->count ? 100.0 * p->done / p->count : 0; return 0; }
int DVSMediaPlayerUpdateScreen(P *p) { return media(p); }
