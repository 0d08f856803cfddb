/*
 * Stand-in for the registry functions of Windows' advapi32.dll, for running the setup program
 * (006 RegistryUtil, P/Invoke "advapi32.dll") under Mono on Linux. Mono finds it as
 * libadvapi32.so next to the assembly. Keys and values are kept in Mono's own registry store
 * (the files Microsoft.Win32.Registry uses under Mono): $MONO_REGISTRY_PATH/LocalMachine, or
 * /etc/mono/registry/LocalMachine, one lower-case folder per key and a values.xml per folder.
 * Only HKEY_LOCAL_MACHINE and the value kinds RegistryUtil reads and writes (string, DWORD,
 * QWORD) are served; the 32/64-bit view flags are ignored.
 */
#include <dirent.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#define ERROR_SUCCESS 0
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_ACCESS_DENIED 5
#define ERROR_MORE_DATA 234
#define ERROR_NO_MORE_ITEMS 259
#define HKLM ((uintptr_t)0x80000002u)
#define IS_PREDEFINED(key) ((key) == 0 || ((key) >= 0x80000000u && (key) <= 0x80000006u))
#define REG_SZ 1
#define REG_DWORD 4
#define REG_QWORD 11

typedef struct { char path[4096]; } Key;
typedef struct { char name[1024]; char type[32]; char *data; } Value;
typedef struct { Value *items; int count; } Values;

static int key_path(uintptr_t key, const char *sub, char *out, size_t size)
{
    const char *base;
    if (key == HKLM) {
        const char *root = getenv("MONO_REGISTRY_PATH");
        snprintf(out, size, "%s/LocalMachine", root ? root : "/etc/mono/registry");
    } else if (!IS_PREDEFINED(key)) {
        snprintf(out, size, "%s", ((Key *)key)->path);
    } else {
        return ERROR_FILE_NOT_FOUND;
    }
    if (sub && *sub) {
        size_t n = strlen(out);
        if (n + 1 + strlen(sub) >= size) return ERROR_FILE_NOT_FOUND;
        out[n++] = '/';
        for (base = sub; *base; base++)
            out[n++] = (*base == '\\') ? '/' : (char)((*base >= 'A' && *base <= 'Z') ? *base + 32 : *base);
        out[n] = 0;
    }
    return ERROR_SUCCESS;
}

static int is_dir(const char *path)
{
    struct stat st;
    return stat(path, &st) == 0 && S_ISDIR(st.st_mode);
}

static uintptr_t new_key(const char *path)
{
    Key *k = (Key *)calloc(1, sizeof(Key));
    snprintf(k->path, sizeof(k->path), "%s", path);
    return (uintptr_t)k;
}

static void mkdirs(const char *path)
{
    char tmp[4096];
    char *p;
    snprintf(tmp, sizeof(tmp), "%s", path);
    for (p = tmp + 1; *p; p++)
        if (*p == '/') { *p = 0; mkdir(tmp, 0755); *p = '/'; }
    mkdir(tmp, 0755);
}

/* --- values.xml, in the form Mono writes it: <values><value name="N" type="int">1</value></values> --- */

static void unescape(char *s)
{
    static const char *from[] = { "&lt;", "&gt;", "&quot;", "&apos;", "&amp;" };
    static const char to[] = { '<', '>', '"', '\'', '&' };
    char *r = s, *w = s;
    int i;
    while (*r) {
        for (i = 0; i < 5; i++)
            if (strncmp(r, from[i], strlen(from[i])) == 0) { *w++ = to[i]; r += strlen(from[i]); break; }
        if (i == 5) *w++ = *r++;
    }
    *w = 0;
}

static void write_escaped(FILE *f, const char *s)
{
    for (; *s; s++) {
        switch (*s) {
        case '<': fputs("&lt;", f); break;
        case '>': fputs("&gt;", f); break;
        case '"': fputs("&quot;", f); break;
        case '\'': fputs("&apos;", f); break;
        case '&': fputs("&amp;", f); break;
        default: fputc(*s, f);
        }
    }
}

static char *attribute(const char *start, const char *end, const char *name, char *out, size_t size)
{
    char pattern[64];
    const char *p, *q;
    snprintf(pattern, sizeof(pattern), "%s=\"", name);
    p = strstr(start, pattern);
    if (!p || p > end) return NULL;
    p += strlen(pattern);
    q = strchr(p, '"');
    if (!q) return NULL;
    snprintf(out, size, "%.*s", (int)(q - p), p);
    unescape(out);
    return out;
}

static void load_values(const char *keyPath, Values *v)
{
    char file[4200];
    char *text, *p;
    long len;
    FILE *f;
    v->items = NULL;
    v->count = 0;
    snprintf(file, sizeof(file), "%s/values.xml", keyPath);
    f = fopen(file, "rb");
    if (!f) return;
    fseek(f, 0, SEEK_END);
    len = ftell(f);
    fseek(f, 0, SEEK_SET);
    text = (char *)calloc(1, len + 1);
    if (fread(text, 1, len, f) != (size_t)len) len = 0;
    fclose(f);
    for (p = strstr(text, "<value "); p; p = strstr(p, "<value ")) {
        char *gt = strchr(p, '>'), *close;
        Value item;
        if (!gt) break;
        close = strstr(gt, "</value>");
        memset(&item, 0, sizeof(item));
        attribute(p, gt, "name", item.name, sizeof(item.name));
        attribute(p, gt, "type", item.type, sizeof(item.type));
        if (gt[-1] == '/' || !close) {
            item.data = strdup("");
            p = gt + 1;
        } else {
            item.data = strndup(gt + 1, close - gt - 1);
            unescape(item.data);
            p = close + 8;
        }
        v->items = (Value *)realloc(v->items, sizeof(Value) * (v->count + 1));
        v->items[v->count++] = item;
    }
    free(text);
}

static int save_values(const char *keyPath, Values *v)
{
    char file[4200];
    int i;
    FILE *f;
    snprintf(file, sizeof(file), "%s/values.xml", keyPath);
    f = fopen(file, "wb");
    if (!f) return ERROR_ACCESS_DENIED;
    fputs("<values>\n", f);
    for (i = 0; i < v->count; i++) {
        fputs("<value name=\"", f);
        write_escaped(f, v->items[i].name);
        fprintf(f, "\"\ntype=\"%s\">", v->items[i].type);
        write_escaped(f, v->items[i].data);
        fputs("</value>\n", f);
    }
    fputs("</values>\n", f);
    fclose(f);
    return ERROR_SUCCESS;
}

static void free_values(Values *v)
{
    int i;
    for (i = 0; i < v->count; i++) free(v->items[i].data);
    free(v->items);
}

static int find_value(Values *v, const char *name)
{
    int i;
    for (i = 0; i < v->count; i++)
        if (strcasecmp(v->items[i].name, name ? name : "") == 0) return i;
    return -1;
}

/* Kind and bytes of a stored value as Windows returns them. */
static int value_bytes(Value *item, int *kind, unsigned char *buffer, int size)
{
    if (strcmp(item->type, "int") == 0) {
        int32_t n = (int32_t)strtoll(item->data, NULL, 10);
        *kind = REG_DWORD;
        if (buffer && size >= 4) memcpy(buffer, &n, 4);
        return 4;
    }
    if (strcmp(item->type, "qword") == 0) {
        int64_t n = strtoll(item->data, NULL, 10);
        *kind = REG_QWORD;
        if (buffer && size >= 8) memcpy(buffer, &n, 8);
        return 8;
    }
    *kind = REG_SZ;
    if (buffer && size >= (int)strlen(item->data) + 1) memcpy(buffer, item->data, strlen(item->data) + 1);
    return (int)strlen(item->data) + 1;
}

static int list_subkeys(const char *keyPath, char ***names)
{
    DIR *d = opendir(keyPath);
    struct dirent *e;
    int count = 0;
    char child[4400];
    *names = NULL;
    if (!d) return 0;
    while ((e = readdir(d)) != NULL) {
        if (e->d_name[0] == '.') continue;
        snprintf(child, sizeof(child), "%s/%s", keyPath, e->d_name);
        if (!is_dir(child)) continue;
        *names = (char **)realloc(*names, sizeof(char *) * (count + 1));
        (*names)[count++] = strdup(e->d_name);
    }
    closedir(d);
    return count;
}

/* --- the advapi32 entry points RegistryUtil declares --- */

int RegOpenKeyEx(uintptr_t key, const char *subKey, int options, int access, uintptr_t *result)
{
    char path[4096];
    *result = 0;
    if (key_path(key, subKey, path, sizeof(path)) != ERROR_SUCCESS || !is_dir(path)) return ERROR_FILE_NOT_FOUND;
    *result = new_key(path);
    return ERROR_SUCCESS;
}

int RegCreateKeyEx(uintptr_t key, const char *subKey, int reserved, void *keyClass, int options, int access, void *security, uintptr_t *result, int *disposition)
{
    char path[4096];
    *result = 0;
    if (key_path(key, subKey, path, sizeof(path)) != ERROR_SUCCESS) return ERROR_FILE_NOT_FOUND;
    if (disposition) *disposition = is_dir(path) ? 2 : 1;
    mkdirs(path);
    if (!is_dir(path)) return ERROR_ACCESS_DENIED;
    *result = new_key(path);
    return ERROR_SUCCESS;
}

int RegCloseKey(uintptr_t key)
{
    if (!IS_PREDEFINED(key)) free((Key *)key);
    return ERROR_SUCCESS;
}

int RegDeleteKeyEx(uintptr_t key, const char *subKey, int access, int reserved)
{
    char path[4096], file[4200];
    if (key_path(key, subKey, path, sizeof(path)) != ERROR_SUCCESS || !is_dir(path)) return ERROR_FILE_NOT_FOUND;
    snprintf(file, sizeof(file), "%s/values.xml", path);
    unlink(file);
    return rmdir(path) == 0 ? ERROR_SUCCESS : ERROR_ACCESS_DENIED;
}

int RegDeleteValue(uintptr_t key, const char *valueName)
{
    char path[4096];
    Values v;
    int i, rc;
    if (key_path(key, NULL, path, sizeof(path)) != ERROR_SUCCESS) return ERROR_FILE_NOT_FOUND;
    load_values(path, &v);
    i = find_value(&v, valueName);
    if (i < 0) { free_values(&v); return ERROR_FILE_NOT_FOUND; }
    free(v.items[i].data);
    memmove(&v.items[i], &v.items[i + 1], sizeof(Value) * (v.count - i - 1));
    v.count--;
    rc = save_values(path, &v);
    free_values(&v);
    return rc;
}

int RegQueryInfoKey(uintptr_t key, void *keyClass, int *keyClassSize, void *reserved, int *numSubKeys, int *maxSubKeyNameLen, int *maxSubKeyClassSize,
                    int *numValues, int *maxValueNameLen, int *maxValueLen, void *security, void *lastWriteTime)
{
    char path[4096];
    char **names;
    Values v;
    int i, n, kind;
    if (key_path(key, NULL, path, sizeof(path)) != ERROR_SUCCESS || !is_dir(path)) return ERROR_FILE_NOT_FOUND;
    n = list_subkeys(path, &names);
    *numSubKeys = n;
    *maxSubKeyNameLen = 0;
    *maxSubKeyClassSize = 0;
    for (i = 0; i < n; i++) {
        if ((int)strlen(names[i]) > *maxSubKeyNameLen) *maxSubKeyNameLen = (int)strlen(names[i]);
        free(names[i]);
    }
    free(names);
    load_values(path, &v);
    *numValues = v.count;
    *maxValueNameLen = 0;
    *maxValueLen = 0;
    for (i = 0; i < v.count; i++) {
        int len = value_bytes(&v.items[i], &kind, NULL, 0);
        if ((int)strlen(v.items[i].name) > *maxValueNameLen) *maxValueNameLen = (int)strlen(v.items[i].name);
        if (len > *maxValueLen) *maxValueLen = len;
    }
    free_values(&v);
    return ERROR_SUCCESS;
}

int RegQueryValueEx(uintptr_t key, const char *valueName, int reserved, int *valueType, unsigned char *value, int *valueSize)
{
    char path[4096];
    Values v;
    int i, kind, needed;
    if (key_path(key, NULL, path, sizeof(path)) != ERROR_SUCCESS) return ERROR_FILE_NOT_FOUND;
    load_values(path, &v);
    i = find_value(&v, valueName);
    if (i < 0) { free_values(&v); return ERROR_FILE_NOT_FOUND; }
    needed = value_bytes(&v.items[i], &kind, NULL, 0);
    if (valueType) *valueType = kind;
    if (value && *valueSize < needed) { *valueSize = needed; free_values(&v); return ERROR_MORE_DATA; }
    if (value) value_bytes(&v.items[i], &kind, value, *valueSize);
    *valueSize = needed;
    free_values(&v);
    return ERROR_SUCCESS;
}

int RegEnumKeyEx(uintptr_t key, int index, char *keyName, int *keyNameLen, void *reserved, void *keyClass, int *keyClassSize, void *lastWriteTime)
{
    char path[4096];
    char **names;
    int i, n, rc = ERROR_SUCCESS;
    if (key_path(key, NULL, path, sizeof(path)) != ERROR_SUCCESS) return ERROR_FILE_NOT_FOUND;
    n = list_subkeys(path, &names);
    if (index >= n) rc = ERROR_NO_MORE_ITEMS;
    else if ((int)strlen(names[index]) >= *keyNameLen) rc = ERROR_MORE_DATA;
    else { strcpy(keyName, names[index]); *keyNameLen = (int)strlen(names[index]); }
    for (i = 0; i < n; i++) free(names[i]);
    free(names);
    return rc;
}

int RegEnumValue(uintptr_t key, int index, char *valueName, int *valueNameLen, void *reserved, int *valueType, unsigned char *value, int *valueSize)
{
    char path[4096];
    Values v;
    int rc = ERROR_SUCCESS, kind;
    if (key_path(key, NULL, path, sizeof(path)) != ERROR_SUCCESS) return ERROR_FILE_NOT_FOUND;
    load_values(path, &v);
    if (index >= v.count) rc = ERROR_NO_MORE_ITEMS;
    else if ((int)strlen(v.items[index].name) >= *valueNameLen) rc = ERROR_MORE_DATA;
    else {
        strcpy(valueName, v.items[index].name);
        *valueNameLen = (int)strlen(v.items[index].name);
        if (valueType) *valueType = (value_bytes(&v.items[index], &kind, NULL, 0), kind);
    }
    free_values(&v);
    return rc;
}

int RegSetValueEx(uintptr_t key, const char *valueName, void *reserved, int valueType, const unsigned char *value, int valueSize)
{
    char path[4096], number[32];
    Values v;
    Value item;
    int i, rc;
    if (key_path(key, NULL, path, sizeof(path)) != ERROR_SUCCESS || !is_dir(path)) return ERROR_FILE_NOT_FOUND;
    memset(&item, 0, sizeof(item));
    snprintf(item.name, sizeof(item.name), "%s", valueName ? valueName : "");
    if (valueType == REG_DWORD && valueSize >= 4) {
        int32_t n;
        memcpy(&n, value, 4);
        snprintf(number, sizeof(number), "%d", n);
        strcpy(item.type, "int");
        item.data = strdup(number);
    } else if (valueType == REG_QWORD && valueSize >= 8) {
        int64_t n;
        memcpy(&n, value, 8);
        snprintf(number, sizeof(number), "%lld", (long long)n);
        strcpy(item.type, "qword");
        item.data = strdup(number);
    } else {
        strcpy(item.type, "string");
        item.data = strndup((const char *)value, valueSize > 0 ? valueSize : 0);
    }
    load_values(path, &v);
    i = find_value(&v, valueName);
    if (i >= 0) { free(v.items[i].data); v.items[i] = item; }
    else {
        v.items = (Value *)realloc(v.items, sizeof(Value) * (v.count + 1));
        v.items[v.count++] = item;
    }
    rc = save_values(path, &v);
    free_values(&v);
    return rc;
}
