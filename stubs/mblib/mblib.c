/*
 * Stand-in for the MicroBrowser engine (mblib.dll), which cannot be had on this machine. It keeps
 * the engine's bookkeeping (state, URL, credentials, cookie, variables, jumps, input) and reports
 * a page load through MBL_update, but it draws nothing: it is no renderer. Each call that changes
 * something writes one line to stderr, so that a run shows what reached the engine.
 * Mono loads it as libmblib.so for [DllImport("mblib.dll")].
 */
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>

#define LIB_VERSION 118

#define UPD_NONE 0
#define UPD_REDRAW 1
#define UPD_URLJUMP 10
#define UPD_VIEWJUMP 11

#define MB_INITIALIZED_NONE 0
#define MB_INITIALIZED_ALL_CLEARED 2
#define MB_INITIALIZED_FIRST_REDRAW 5
#define MB_INITIALIZED_ALL_INITIALIZED 100

#define MAX_VARS 256

typedef struct {
    int version;
    int pageWidth;
    int pageHeight;
    int scrollerX;
    int scrollerY;
    int isInitialized;
    const char *pURL;
    const char *pView;
    int error;
    unsigned char reserved[1024];
} T_MBUpdParam;

typedef struct {
    int type;
    char name[128];
    char value[256];
} Variable;

static int initialized, running, loadState, dirty, pendingJump, autoScale;
static int width = 800, height = 600;
static int mouseX, mouseY, mouseDown, keyUpDown, keyChar;
static void *wndHandle;
static char url[1024], jumpURL[1024], jumpView[1024], simulateKey[256], startProcessDir[1024], keyEvent[64];
static char username[2][256], password[2][256], cookie[1024], cookiePath[1024];
static Variable variables[MAX_VARS];
static int variableCount;

static void trace(const char *format, ...)
{
    va_list args;
    va_start(args, format);
    fputs("mblib: ", stderr);
    vfprintf(stderr, format, args);
    fputc('\n', stderr);
    va_end(args);
}

/* The program passes its strings as pinned .NET byte arrays with no terminating zero: the runtime
 * keeps an array's length in the word just before its first element. */
static void copyText(char *dst, size_t size, const unsigned char *bytes)
{
    size_t length = bytes ? (size_t)((const uintptr_t *)bytes)[-1] : 0;
    if (length >= size)
        length = size - 1;
    if (length > 0)
        memcpy(dst, bytes, length);
    dst[length] = 0;
}

static void startLoading(void)
{
    loadState = MB_INITIALIZED_NONE;
    dirty = 1;
}

int MBL_getLibVersion(void) { return LIB_VERSION; }

int MBL_init(int flags)
{
    initialized = 1;
    running = 0;
    loadState = MB_INITIALIZED_NONE;
    trace("init %d", flags);
    return 0;
}

int MBL_uninit(void)
{
    initialized = running = 0;
    trace("uninit");
    return 1;
}

/* The engine may be started only when stopped: a start while it runs is refused. */
void MBL_start(void)
{
    if (running) {
        trace("start refused: running");
        return;
    }
    running = 1;
    startLoading();
    trace("start %s", url);
}

void MBL_stop(void)
{
    running = 0;
    trace("stop");
}

void MBL_resume(void)
{
    running = 1;
    trace("resume");
}

void MBL_close(void)
{
    running = 0;
    trace("close");
}

void MBL_setURL(const unsigned char *href)
{
    copyText(url, sizeof url, href);
    trace("setURL %s", url);
}

void MBL_setWndHandle(void *hWnd)
{
    wndHandle = hWnd;
    trace("setWndHandle %p", wndHandle);
}

void MBL_setStartProcessDir(const unsigned char *dir)
{
    copyText(startProcessDir, sizeof startProcessDir, dir);
    trace("setStartProcessDir %s", startProcessDir);
}

void MBL_setAutoScale(int flag)
{
    autoScale = flag;
    dirty = 1;
    trace("setAutoScale %d", autoScale);
}

void MBL_setSimulateKey(const unsigned char *key)
{
    copyText(simulateKey, sizeof simulateKey, key);
    trace("setSimulateKey %s", simulateKey);
}

void MBL_setCredentials(const unsigned char *user, const unsigned char *pass, int isProxy)
{
    int i = isProxy ? 1 : 0;
    copyText(username[i], sizeof username[i], user);
    copyText(password[i], sizeof password[i], pass);
    trace("setCredentials %s %s", isProxy ? "proxy" : "server", username[i]);
}

void MBL_setCookie(const unsigned char *value, const unsigned char *path)
{
    copyText(cookie, sizeof cookie, value);
    copyText(cookiePath, sizeof cookiePath, path);
    trace("setCookie %s %s", cookie, cookiePath);
}

void MBL_onSize(int w, int h)
{
    width = w;
    height = h;
    dirty = 1;
    trace("onSize %d %d", w, h);
}

void MBL_onBeginDrawing(void) {}
void MBL_onEndDrawing(void) {}

int MBL_paint(void *hdc, int w, int h)
{
    (void)hdc;
    if (!dirty)
        return UPD_NONE;
    dirty = 0;
    trace("paint %d %d", w, h);
    return UPD_REDRAW;
}

int MBL_update(T_MBUpdParam *p)
{
    int jump = pendingJump;
    p->error = 0;
    if (!running)
        return UPD_NONE;
    if (jump) {
        pendingJump = 0;
        p->pURL = jumpURL;
        p->pView = jumpView;
        trace("update %s %s", jump == UPD_URLJUMP ? "urlJump" : "viewJump", jump == UPD_URLJUMP ? jumpURL : jumpView);
        return jump;
    }
    if (loadState < MB_INITIALIZED_FIRST_REDRAW) {
        loadState = loadState == MB_INITIALIZED_NONE ? MB_INITIALIZED_ALL_CLEARED : loadState + 1;
        trace("update isInitialized %d", loadState);
    } else if (loadState == MB_INITIALIZED_FIRST_REDRAW) {
        loadState = MB_INITIALIZED_ALL_INITIALIZED;
        trace("update isInitialized %d", loadState);
    }
    p->isInitialized = loadState;
    p->pageWidth = loadState >= MB_INITIALIZED_FIRST_REDRAW ? width : 0;
    p->pageHeight = loadState >= MB_INITIALIZED_FIRST_REDRAW ? height : 0;
    return dirty ? UPD_REDRAW : UPD_NONE;
}

void MBL_urlJump(const unsigned char *href)
{
    copyText(jumpURL, sizeof jumpURL, href);
    pendingJump = UPD_URLJUMP;
    trace("urlJump %s", jumpURL);
}

void MBL_viewJump(const unsigned char *teqName)
{
    copyText(jumpView, sizeof jumpView, teqName);
    pendingJump = UPD_VIEWJUMP;
    trace("viewJump %s", jumpView);
}

void MBL_confirmUrlJump(const char *href)
{
    if (href)
        snprintf(url, sizeof url, "%s", href);
    startLoading();
    trace("confirmUrlJump %s", url);
}

static int mouse(const char *name, int x, int y, int button)
{
    mouseX = x;
    mouseY = y;
    if (button >= 0) {
        mouseDown = button;
        dirty = 1;
    }
    trace("%s %d %d", name, x, y);
    return 0;
}

int MBL_mouseDown(int x, int y) { return mouse("mouseDown", x, y, 1); }
int MBL_mouseUp(int x, int y) { return mouse("mouseUp", x, y, 0); }
int MBL_mouseDrag(int x, int y) { return mouse("mouseDrag", x, y, -1); }

void MBL_setKeyEvent(int upDown, const unsigned char *event)
{
    keyUpDown = upDown;
    copyText(keyEvent, sizeof keyEvent, event);
    dirty = 1;
    trace("setKeyEvent %d %s", keyUpDown, keyEvent);
}

void MBL_setKeyChar(int upDown, int wChar)
{
    keyUpDown = upDown;
    keyChar = wChar;
    dirty = 1;
    trace("setKeyChar %d %d", keyUpDown, keyChar);
}

static Variable *findVariable(const char *name, int type)
{
    for (int i = 0; i < variableCount; i++)
        if (variables[i].type == type && strcmp(variables[i].name, name) == 0)
            return &variables[i];
    return NULL;
}

int MBL_write(const unsigned char *varName, const unsigned char *value, int type)
{
    char name[128];
    Variable *v;
    copyText(name, sizeof name, varName);
    v = findVariable(name, type);
    if (!v) {
        if (variableCount == MAX_VARS)
            return -1;
        v = &variables[variableCount++];
        v->type = type;
        strcpy(v->name, name);
    }
    copyText(v->value, sizeof v->value, value);
    dirty = 1;
    trace("write %d %s = %s", type, v->name, v->value);
    return 0;
}

int MBL_read(const unsigned char *varName, unsigned char *value, int valMaxSize, int type)
{
    char name[128];
    Variable *v;
    int length;
    copyText(name, sizeof name, varName);
    v = findVariable(name, type);
    trace("read %d %s", type, name);
    if (!v || valMaxSize <= 0)
        return -1;
    length = (int)strnlen(v->value, (size_t)valMaxSize - 1);
    memcpy(value, v->value, (size_t)length);
    value[length] = 0;
    return length;
}
