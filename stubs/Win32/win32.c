/*
 * Stand-in for the Windows API (kernel32, User32, Gdi32), which cannot be had here: the functions
 * that the program declares with DllImport, for Mono on Linux. The build compiles this file with
 * gcc into libkernel32.so, libKernel32.so, libUser32.so and libGdi32.so beside ep.exe (one library
 * per name as the code spells it; Mono looks for lib<Name>.so there).
 *
 *   GetPrivateProfileString, WritePrivateProfileString: read and write a Windows INI file
 *     ("[section]" lines, "key=value" lines, CRLF for new lines; names compared without regard to
 *     case). The callers use the default CharSet (Ansi), so the strings are char* (Mono passes
 *     UTF-8) and are written as given.
 *   GetCurrentThreadId: the id of the calling thread (gettid).
 *   GetDC, ReleaseDC, SetROP2, MoveToEx, LineTo: line drawing on a window, done with Xlib on the X
 *     window that Mono's Control.Handle names (libX11 is loaded when first needed; without an X
 *     display GetDC gives NULL, as a failed GetDC does on Windows). SetROP2's modes map to the X
 *     GC functions (R2_NOT -> GXinvert, so a line drawn twice is erased).
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/syscall.h>
#include <unistd.h>

/* ---------------------------------------------------------------- kernel32: thread id */

unsigned int GetCurrentThreadId(void)
{
    return (unsigned int)syscall(SYS_gettid);
}

/* ---------------------------------------------------------------- kernel32: INI files */

typedef struct {
    char *text;      /* the line without its line end */
    const char *eol; /* its line end ("\r\n", "\n" or "" for a last line without one) */
} IniLine;

typedef struct {
    IniLine *lines;
    int count;
    int capacity;
} IniFile;

static void ini_add(IniFile *f, int at, char *text, const char *eol)
{
    if (f->count == f->capacity) {
        f->capacity = f->capacity ? f->capacity * 2 : 32;
        f->lines = realloc(f->lines, sizeof(IniLine) * f->capacity);
    }
    memmove(f->lines + at + 1, f->lines + at, sizeof(IniLine) * (f->count - at));
    f->lines[at].text = text;
    f->lines[at].eol = eol;
    f->count++;
}

static void ini_remove(IniFile *f, int at)
{
    free(f->lines[at].text);
    memmove(f->lines + at, f->lines + at + 1, sizeof(IniLine) * (f->count - at - 1));
    f->count--;
}

static void ini_free(IniFile *f)
{
    for (int i = 0; i < f->count; i++)
        free(f->lines[i].text);
    free(f->lines);
}

/* Reads the file's lines; a missing file gives no lines. */
static void ini_read(const char *path, IniFile *f)
{
    memset(f, 0, sizeof(*f));
    FILE *fp = fopen(path, "rb");
    if (!fp)
        return;
    char *data = NULL;
    size_t len = 0, cap = 0, n;
    char buf[4096];
    while ((n = fread(buf, 1, sizeof(buf), fp)) > 0) {
        if (len + n + 1 > cap) {
            cap = (len + n + 1) * 2;
            data = realloc(data, cap);
        }
        memcpy(data + len, buf, n);
        len += n;
    }
    fclose(fp);
    size_t start = 0;
    while (start < len) {
        size_t end = start;
        while (end < len && data[end] != '\n')
            end++;
        const char *eol = "";
        size_t textEnd = end;
        if (end < len) {
            if (end > start && data[end - 1] == '\r') {
                eol = "\r\n";
                textEnd = end - 1;
            } else
                eol = "\n";
        }
        ini_add(f, f->count, strndup(data + start, textEnd - start), eol);
        start = end + 1;
    }
    free(data);
}

static int ini_write(const char *path, IniFile *f)
{
    FILE *fp = fopen(path, "wb");
    if (!fp)
        return 0;
    for (int i = 0; i < f->count; i++) {
        fputs(f->lines[i].text, fp);
        fputs(f->lines[i].eol, fp);
    }
    return fclose(fp) == 0;
}

/* The text between the first and last non-blank character of s[0..n). */
static void trim(const char **s, size_t *n)
{
    while (*n > 0 && isspace((unsigned char)**s)) {
        (*s)++;
        (*n)--;
    }
    while (*n > 0 && isspace((unsigned char)(*s)[*n - 1]))
        (*n)--;
}

static int same_name(const char *s, size_t n, const char *name)
{
    return strlen(name) == n && strncasecmp(s, name, n) == 0;
}

/* If the line is a section header, its name (not trimmed of the brackets' blanks) and 1. */
static int is_section(const char *line, const char **name, size_t *n)
{
    const char *s = line;
    size_t len = strlen(line);
    trim(&s, &len);
    if (len < 2 || s[0] != '[')
        return 0;
    const char *close = memchr(s, ']', len);
    if (!close)
        return 0;
    *name = s + 1;
    *n = close - s - 1;
    trim(name, n);
    return 1;
}

/* If the line is "key=value", the trimmed key and value and 1. */
static int is_entry(const char *line, const char **key, size_t *kn, const char **value, size_t *vn)
{
    const char *s = line;
    size_t len = strlen(line);
    trim(&s, &len);
    if (len == 0 || s[0] == ';')
        return 0;
    const char *eq = memchr(s, '=', len);
    if (!eq)
        return 0;
    *key = s;
    *kn = eq - s;
    trim(key, kn);
    *value = eq + 1;
    *vn = s + len - eq - 1;
    trim(value, vn);
    return 1;
}

/* The index of the section's header line, or -1. */
static int find_section(IniFile *f, const char *app)
{
    for (int i = 0; i < f->count; i++) {
        const char *name;
        size_t n;
        if (is_section(f->lines[i].text, &name, &n) && same_name(name, n, app))
            return i;
    }
    return -1;
}

/* The index of the line after the section's last line. */
static int section_end(IniFile *f, int header)
{
    int i = header + 1;
    const char *name;
    size_t n;
    while (i < f->count && !is_section(f->lines[i].text, &name, &n))
        i++;
    return i;
}

static char *join3(const char *a, const char *b, const char *c)
{
    size_t la = strlen(a), lb = strlen(b), lc = strlen(c);
    char *s = malloc(la + lb + lc + 1);
    memcpy(s, a, la);
    memcpy(s + la, b, lb);
    memcpy(s + la + lb, c, lc + 1);
    return s;
}

/*
 * Writes value as key of section app: replaces the key's line, or adds it after the section's
 * last entry, or adds the section at the end of the file. A NULL value deletes the key, a NULL key
 * deletes the whole section. The file is made when missing.
 */
int WritePrivateProfileString(const char *app, const char *key, const char *value, const char *file)
{
    if (!app || !file)
        return 0;
    IniFile f;
    ini_read(file, &f);
    int header = find_section(&f, app);
    if (header < 0) {
        if (!key || !value) {
            ini_free(&f);
            return 1;
        }
        if (f.count > 0 && f.lines[f.count - 1].eol[0] == 0)
            f.lines[f.count - 1].eol = "\r\n";
        ini_add(&f, f.count, join3("[", app, "]"), "\r\n");
        ini_add(&f, f.count, join3(key, "=", value), "\r\n");
    } else {
        int end = section_end(&f, header);
        if (!key) {
            for (int i = end - 1; i >= header; i--)
                ini_remove(&f, i);
        } else {
            int found = -1;
            for (int i = header + 1; i < end; i++) {
                const char *k, *v;
                size_t kn, vn;
                if (is_entry(f.lines[i].text, &k, &kn, &v, &vn) && same_name(k, kn, key)) {
                    found = i;
                    break;
                }
            }
            if (found >= 0) {
                if (value) {
                    free(f.lines[found].text);
                    f.lines[found].text = join3(key, "=", value);
                } else
                    ini_remove(&f, found);
            } else if (value) {
                int at = end;
                while (at > header + 1 && f.lines[at - 1].text[0] == 0)
                    at--;
                if (f.lines[at - 1].eol[0] == 0)
                    f.lines[at - 1].eol = "\r\n";
                ini_add(&f, at, join3(key, "=", value), "\r\n");
            }
        }
    }
    int ok = ini_write(file, &f);
    ini_free(&f);
    return ok;
}

/* Appends s[0..n) and a NUL to a double-NUL list in buf; 0 when it did not fit whole. */
static int list_add(char *buf, unsigned int size, unsigned int *used, const char *s, size_t n)
{
    if (*used + n + 2 > size) {
        size_t fit = size >= *used + 2 ? size - *used - 2 : 0;
        memcpy(buf + *used, s, fit);
        *used += fit;
        buf[(*used)++] = 0;
        return 0;
    }
    memcpy(buf + *used, s, n);
    *used += n;
    buf[(*used)++] = 0;
    return 1;
}

/*
 * Copies the value of key in section app to buf (at most size-1 characters and a NUL), or def when
 * it is not there; a NULL app lists the section names, a NULL key the keys of app (each ended by a
 * NUL, the list by a second NUL). Returns the number of characters copied, without the last NUL.
 */
unsigned int GetPrivateProfileString(const char *app, const char *key, const char *def, char *buf,
                                     unsigned int size, const char *file)
{
    if (!buf || size == 0)
        return 0;
    IniFile f;
    ini_read(file ? file : "", &f);
    unsigned int used = 0;
    if (!app || !key) {
        if (size < 2) {
            buf[0] = 0;
            ini_free(&f);
            return 0;
        }
        int full = 1;
        if (!app) {
            for (int i = 0; i < f.count && full; i++) {
                const char *name;
                size_t n;
                if (is_section(f.lines[i].text, &name, &n))
                    full = list_add(buf, size, &used, name, n);
            }
        } else {
            int header = find_section(&f, app);
            if (header >= 0) {
                int end = section_end(&f, header);
                for (int i = header + 1; i < end && full; i++) {
                    const char *k, *v;
                    size_t kn, vn;
                    if (is_entry(f.lines[i].text, &k, &kn, &v, &vn))
                        full = list_add(buf, size, &used, k, kn);
                }
            }
        }
        buf[used] = 0;
        ini_free(&f);
        if (!full)
            return size - 2;
        return used == 0 ? 0 : used;
    }
    const char *v = NULL;
    size_t vn = 0;
    int header = find_section(&f, app);
    if (header >= 0) {
        int end = section_end(&f, header);
        for (int i = header + 1; i < end; i++) {
            const char *k, *val;
            size_t kn, valn;
            if (is_entry(f.lines[i].text, &k, &kn, &val, &valn) && same_name(k, kn, key)) {
                v = val;
                vn = valn;
                if (vn >= 2 && ((v[0] == '"' && v[vn - 1] == '"') || (v[0] == '\'' && v[vn - 1] == '\''))) {
                    v++;
                    vn -= 2;
                }
                break;
            }
        }
    }
    if (!v) {
        v = def ? def : "";
        vn = strlen(v);
        while (vn > 0 && v[vn - 1] == ' ')
            vn--;
    }
    if (vn > size - 1)
        vn = size - 1;
    memcpy(buf, v, vn);
    buf[vn] = 0;
    ini_free(&f);
    return (unsigned int)vn;
}

/* ---------------------------------------------------------------- User32/Gdi32: line drawing */

typedef void *(*XOpenDisplay_t)(const char *);
typedef void *(*XCreateGC_t)(void *, unsigned long, unsigned long, void *);
typedef int (*XFreeGC_t)(void *, void *);
typedef int (*XSetFunction_t)(void *, void *, int);
typedef int (*XDrawLine_t)(void *, unsigned long, void *, int, int, int, int);
typedef int (*XFlush_t)(void *);
typedef unsigned long (*XDefaultRootWindow_t)(void *);
typedef unsigned long (*XBlackPixel_t)(void *, int);
typedef int (*XDefaultScreen_t)(void *);
typedef int (*XSetForeground_t)(void *, void *, unsigned long);

typedef struct {
    int tried;
    void *display;
    XCreateGC_t CreateGC;
    XFreeGC_t FreeGC;
    XSetFunction_t SetFunction;
    XDrawLine_t DrawLine;
    XFlush_t Flush;
    XDefaultRootWindow_t DefaultRootWindow;
    XBlackPixel_t BlackPixel;
    XDefaultScreen_t DefaultScreen;
    XSetForeground_t SetForeground;
} X11;

static X11 x11;

/* Opens the X display of $DISPLAY once; 0 when there is none. */
static int x11_open(void)
{
    if (x11.tried)
        return x11.display != NULL;
    x11.tried = 1;
    void *lib = dlopen("libX11.so.6", RTLD_LAZY | RTLD_GLOBAL);
    if (!lib)
        return 0;
    XOpenDisplay_t OpenDisplay = (XOpenDisplay_t)dlsym(lib, "XOpenDisplay");
    x11.CreateGC = (XCreateGC_t)dlsym(lib, "XCreateGC");
    x11.FreeGC = (XFreeGC_t)dlsym(lib, "XFreeGC");
    x11.SetFunction = (XSetFunction_t)dlsym(lib, "XSetFunction");
    x11.DrawLine = (XDrawLine_t)dlsym(lib, "XDrawLine");
    x11.Flush = (XFlush_t)dlsym(lib, "XFlush");
    x11.DefaultRootWindow = (XDefaultRootWindow_t)dlsym(lib, "XDefaultRootWindow");
    x11.BlackPixel = (XBlackPixel_t)dlsym(lib, "XBlackPixel");
    x11.DefaultScreen = (XDefaultScreen_t)dlsym(lib, "XDefaultScreen");
    x11.SetForeground = (XSetForeground_t)dlsym(lib, "XSetForeground");
    if (!OpenDisplay || !x11.CreateGC || !x11.FreeGC || !x11.SetFunction || !x11.DrawLine || !x11.Flush ||
        !x11.DefaultRootWindow || !x11.BlackPixel || !x11.DefaultScreen || !x11.SetForeground)
        return 0;
    x11.display = OpenDisplay(NULL);
    return x11.display != NULL;
}

/*
 * A device context: the window, its X graphics context, the drawing mode and the pen position. It
 * carries the X functions of the library that made it (GetDC is in libUser32.so, the drawing in
 * libGdi32.so: separate copies of this file sharing one X connection through the DC).
 */
typedef struct {
    const X11 *xlib;
    unsigned long window;
    void *gc;
    int rop;
    int x, y;
} DC;

/* The R2_* drawing modes (1..16) as X GC functions. */
static const int rop2gx[17] = {
    3,  /* (none) GXcopy */
    0,  /* R2_BLACK GXclear */
    8,  /* R2_NOTMERGEPEN GXnor */
    4,  /* R2_MASKNOTPEN GXandInverted */
    12, /* R2_NOTCOPYPEN GXcopyInverted */
    2,  /* R2_MASKPENNOT GXandReverse */
    10, /* R2_NOT GXinvert */
    6,  /* R2_XORPEN GXxor */
    14, /* R2_NOTMASKPEN GXnand */
    1,  /* R2_MASKPEN GXand */
    9,  /* R2_NOTXORPEN GXequiv */
    5,  /* R2_NOP GXnoop */
    13, /* R2_MERGENOTPEN GXorInverted */
    3,  /* R2_COPYPEN GXcopy */
    11, /* R2_MERGEPENNOT GXorReverse */
    7,  /* R2_MERGEPEN GXor */
    15  /* R2_WHITE GXset */
};

void *GetDC(void *hWnd)
{
    if (!x11_open())
        return NULL;
    DC *dc = calloc(1, sizeof(DC));
    dc->xlib = &x11;
    dc->window = hWnd ? (unsigned long)(uintptr_t)hWnd : x11.DefaultRootWindow(x11.display);
    dc->gc = x11.CreateGC(x11.display, dc->window, 0, NULL);
    if (!dc->gc) {
        free(dc);
        return NULL;
    }
    x11.SetForeground(x11.display, dc->gc, x11.BlackPixel(x11.display, x11.DefaultScreen(x11.display)));
    dc->rop = 13; /* R2_COPYPEN */
    return dc;
}

int ReleaseDC(void *hWnd, void *hDC)
{
    DC *dc = hDC;
    if (!dc)
        return 0;
    dc->xlib->FreeGC(dc->xlib->display, dc->gc);
    dc->xlib->Flush(dc->xlib->display);
    free(dc);
    return 1;
}

int SetROP2(void *hdc, int mode)
{
    DC *dc = hdc;
    if (!dc || mode < 1 || mode > 16)
        return 0;
    int old = dc->rop;
    dc->rop = mode;
    dc->xlib->SetFunction(dc->xlib->display, dc->gc, rop2gx[mode]);
    return old;
}

int MoveToEx(void *hdc, int x, int y, int32_t *lpPoint)
{
    DC *dc = hdc;
    if (!dc)
        return 0;
    if (lpPoint) {
        lpPoint[0] = dc->x;
        lpPoint[1] = dc->y;
    }
    dc->x = x;
    dc->y = y;
    return 1;
}

int LineTo(void *hdc, int x, int y)
{
    DC *dc = hdc;
    if (!dc)
        return 0;
    dc->xlib->DrawLine(dc->xlib->display, dc->window, dc->gc, dc->x, dc->y, x, y);
    dc->xlib->Flush(dc->xlib->display);
    dc->x = x;
    dc->y = y;
    return 1;
}
