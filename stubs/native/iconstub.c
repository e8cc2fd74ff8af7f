/* Stand-in for Windows' icon extraction: ExtractIconExW (shell32.dll) and DestroyIcon (user32.dll).
 * Built as libshell32.so and libuser32.so, which Mono loads for those DLL names. Reads .ico files and
 * the icon groups (RT_GROUP_ICON -> RT_ICON) of PE files; an icon handle is a libgdiplus GpBitmap*.
 * Build: gcc -shared -fPIC -O2 -o libshell32.so iconstub.c -lgdiplus (and the same as libuser32.so). */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef struct { uint32_t version; void *callback; int no_thread, no_codecs; } GdiplusStartupInput;
int GdiplusStartup(uintptr_t *token, const GdiplusStartupInput *input, void *output);
int GdipCreateBitmapFromFile(const uint16_t *file, void **bitmap);
int GdipDisposeImage(void *image);

typedef struct { const uint8_t *data; uint32_t size; int width, bits; } Entry;

static uint16_t rd16(const uint8_t *p) { return p[0] | p[1] << 8; }
static uint32_t rd32(const uint8_t *p) { return rd16(p) | (uint32_t)rd16(p + 2) << 16; }

typedef struct { const uint8_t *buf; size_t len; uint32_t rsrc_rva, rsrc_off; const uint8_t *sections; int nsec; } Pe;

static int pe_open(Pe *pe, const uint8_t *buf, size_t len) {
    if (len < 64 || buf[0] != 'M' || buf[1] != 'Z') return 0;
    uint32_t h = rd32(buf + 0x3C);
    if (h + 24 > len || memcmp(buf + h, "PE\0\0", 4)) return 0;
    const uint8_t *opt = buf + h + 24;
    uint16_t magic = rd16(opt), optsize = rd16(buf + h + 20);
    uint32_t dd = magic == 0x20b ? 112 : 96;
    if (h + 24 + optsize > len || dd + 24 > optsize) return 0;
    pe->buf = buf; pe->len = len;
    pe->rsrc_rva = rd32(opt + dd + 16);
    pe->sections = opt + optsize;
    pe->nsec = rd16(buf + h + 6);
    if ((size_t)(pe->sections - buf) + 40u * pe->nsec > len) return 0;
    for (int i = 0; i < pe->nsec; i++) {
        const uint8_t *s = pe->sections + 40 * i;
        uint32_t va = rd32(s + 12), vs = rd32(s + 8) ? rd32(s + 8) : rd32(s + 16);
        if (pe->rsrc_rva >= va && pe->rsrc_rva < va + vs) { pe->rsrc_off = pe->rsrc_rva - va + rd32(s + 20); return pe->rsrc_rva != 0; }
    }
    return 0;
}

static const uint8_t *pe_at(const Pe *pe, uint32_t rva, uint32_t size) {
    for (int i = 0; i < pe->nsec; i++) {
        const uint8_t *s = pe->sections + 40 * i;
        uint32_t va = rd32(s + 12), raw = rd32(s + 16);
        if (rva >= va && rva - va + (uint64_t)size <= raw && rd32(s + 20) + (uint64_t)(rva - va) + size <= pe->len)
            return pe->buf + rd32(s + 20) + (rva - va);
    }
    return NULL;
}

/* Entry number n (directory order) of a resource directory at offset dir; returns its offset field or -1. */
static int64_t res_entry(const Pe *pe, uint32_t dir, int n, uint32_t *id) {
    const uint8_t *d = pe->buf + pe->rsrc_off + dir;
    if (pe->rsrc_off + dir + 16 > pe->len) return -1;
    int count = rd16(d + 12) + rd16(d + 14);
    if (n >= count || pe->rsrc_off + dir + 16 + 8u * (n + 1) > pe->len) return -1;
    if (id) *id = rd32(d + 16 + 8 * n);
    return rd32(d + 20 + 8 * n);
}

static int64_t res_find(const Pe *pe, uint32_t dir, uint32_t want) {
    uint32_t id; int64_t off;
    for (int n = 0; (off = res_entry(pe, dir, n, &id)) >= 0; n++)
        if (id == want) return off;
    return -1;
}

/* Data of the first language of a name entry (offset field of a level-2 entry). */
static const uint8_t *res_data(const Pe *pe, int64_t off, uint32_t *size) {
    if (off < 0 || !(off & 0x80000000)) return NULL;
    off = res_entry(pe, off & 0x7fffffff, 0, NULL);
    if (off < 0 || (off & 0x80000000) || pe->rsrc_off + (size_t)off + 8 > pe->len) return NULL;
    const uint8_t *e = pe->buf + pe->rsrc_off + off;
    *size = rd32(e + 4);
    return pe_at(pe, rd32(e), *size);
}

static int pe_groups(const Pe *pe) {
    int64_t t = res_find(pe, 0, 14);
    if (t < 0 || !(t & 0x80000000)) return 0;
    const uint8_t *d = pe->buf + pe->rsrc_off + (t & 0x7fffffff);
    return rd16(d + 12) + rd16(d + 14);
}

/* The images of icon group number g of a PE file; returns their number. */
static int pe_group_entries(const Pe *pe, int g, Entry *out, int max) {
    int64_t t = res_find(pe, 0, 14), icons = res_find(pe, 0, 3);
    if (t < 0 || icons < 0 || !(t & icons & 0x80000000)) return 0;
    uint32_t size;
    const uint8_t *grp = res_data(pe, res_entry(pe, t & 0x7fffffff, g, NULL), &size);
    if (!grp || size < 6) return 0;
    int n = 0;
    for (int i = 0; i < rd16(grp + 4) && n < max && 6 + 14u * (i + 1) <= size; i++) {
        const uint8_t *e = grp + 6 + 14 * i;
        Entry *o = &out[n];
        o->data = res_data(pe, res_find(pe, icons & 0x7fffffff, rd16(e + 12)), &o->size);
        o->width = e[0] ? e[0] : 256;
        o->bits = rd16(e + 6);
        if (o->data) n++;
    }
    return n;
}

static int ico_entries(const uint8_t *buf, size_t len, Entry *out, int max) {
    if (len < 6 || rd16(buf) != 0 || rd16(buf + 2) != 1) return 0;
    int n = 0;
    for (int i = 0; i < rd16(buf + 4) && n < max && 6 + 16u * (i + 1) <= len; i++) {
        const uint8_t *e = buf + 6 + 16 * i;
        uint32_t size = rd32(e + 8), off = rd32(e + 12);
        if (off > len || size > len - off) continue;
        out[n++] = (Entry){ buf + off, size, e[0] ? e[0] : 256, rd16(e + 6) };
    }
    return n;
}

/* A GDI+ bitmap of the image closest to the wanted width, through a one-image temporary file. */
static void *make_icon(const Entry *e, int n, int want) {
    const Entry *best = NULL;
    for (int i = 0; i < n; i++) {
        if (!best || abs(e[i].width - want) < abs(best->width - want)
            || (abs(e[i].width - want) == abs(best->width - want) && e[i].bits > best->bits)) best = &e[i];
    }
    if (!best) return NULL;
    char path[] = "/tmp/iconstubXXXXXX";
    int fd = mkstemp(path);
    if (fd < 0) return NULL;
    FILE *f = fdopen(fd, "wb");
    if (memcmp(best->data, "\x89PNG", 4) != 0) {
        uint8_t head[22] = { 0, 0, 1, 0, 1, 0, best->width & 255, best->width & 255, 0, 0, 1, 0, best->bits & 255, best->bits >> 8,
                             best->size & 255, best->size >> 8 & 255, best->size >> 16 & 255, best->size >> 24, 22, 0, 0, 0 };
        fwrite(head, 1, sizeof head, f);
    }
    fwrite(best->data, 1, best->size, f);
    fclose(f);
    uint16_t wpath[sizeof path];
    for (size_t i = 0; i < sizeof path; i++) wpath[i] = (uint8_t)path[i];
    void *bmp = NULL;
    int status = GdipCreateBitmapFromFile(wpath, &bmp);
    if (status == 18) { /* GDI+ not started yet in this process */
        GdiplusStartupInput in = { 1, NULL, 0, 0 };
        uintptr_t token;
        GdiplusStartup(&token, &in, NULL);
        status = GdipCreateBitmapFromFile(wpath, &bmp);
    }
    unlink(path);
    return status == 0 ? bmp : NULL;
}

static uint8_t *read_file(const uint16_t *wname, size_t *len) {
    char name[4096];
    size_t o = 0;
    for (; *wname && o + 4 < sizeof name; wname++) { /* UTF-16 to UTF-8 */
        uint32_t c = *wname;
        if (c >= 0xD800 && c < 0xDC00 && wname[1] >= 0xDC00 && wname[1] < 0xE000) c = 0x10000 + ((c - 0xD800) << 10) + (*++wname - 0xDC00);
        if (c < 0x80) name[o++] = c;
        else if (c < 0x800) { name[o++] = 0xC0 | c >> 6; name[o++] = 0x80 | (c & 63); }
        else if (c < 0x10000) { name[o++] = 0xE0 | c >> 12; name[o++] = 0x80 | (c >> 6 & 63); name[o++] = 0x80 | (c & 63); }
        else { name[o++] = 0xF0 | c >> 18; name[o++] = 0x80 | (c >> 12 & 63); name[o++] = 0x80 | (c >> 6 & 63); name[o++] = 0x80 | (c & 63); }
    }
    name[o] = 0;
    FILE *f = fopen(name, "rb");
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    fseek(f, 0, SEEK_SET);
    uint8_t *buf = size > 0 ? malloc(size) : NULL;
    if (buf && fread(buf, 1, size, f) != (size_t)size) { free(buf); buf = NULL; }
    fclose(f);
    *len = size;
    return buf;
}

unsigned ExtractIconExW(const uint16_t *file, int index, void **large, void **small, unsigned count) {
    size_t len;
    uint8_t *buf = read_file(file, &len);
    if (!buf) return 0;
    Pe pe;
    Entry e[64];
    int is_pe = pe_open(&pe, buf, len);
    int groups = is_pe ? pe_groups(&pe) : ico_entries(buf, len, e, 64) > 0;
    unsigned done = 0;
    if (index == -1 && !large && !small) done = groups;
    else for (unsigned i = 0; i < count && index >= 0 && index + (int)i < groups; i++, done++) {
        int n = is_pe ? pe_group_entries(&pe, index + i, e, 64) : ico_entries(buf, len, e, 64);
        if (large) large[i] = make_icon(e, n, 32);
        if (small) small[i] = make_icon(e, n, 16);
    }
    free(buf);
    return done;
}

int DestroyIcon(void *icon) { return icon && GdipDisposeImage(icon) == 0; }
