/* Stand-in for the Windows user32.dll calls the viewer makes, for Mono on X11 (mapped by
 * BelvatiaViewer.exe.config). Windows are X windows: Mono's Control.Handle is the X window id.
 * The stand-in keeps one X connection of its own open, so the cursors it creates stay valid. */
#include <X11/Xlib.h>
#include <X11/cursorfont.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <unistd.h>

static Display *display;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static Display *open_display(void)
{
	if (!display)
		display = XOpenDisplay(NULL);
	return display;
}

/* The same string always gives the same id, in the range Windows uses for registered messages. */
int RegisterWindowMessage(const char *name)
{
	uint32_t hash = 2166136261u;
	for (; *name; name++)
		hash = (hash ^ (unsigned char)*name) * 16777619u;
	return 0xC000 + (int)(hash % 0x4000);
}

/* Mono's X11 driver hands a client message of this type to the window's WndProc as
 * (hwnd, msg, wParam, lParam). */
intptr_t PostMessage(intptr_t window, int message, int wParam, int lParam)
{
	XEvent event = {0};
	Status sent = 0;
	pthread_mutex_lock(&lock);
	if (open_display()) {
		event.xclient.type = ClientMessage;
		event.xclient.display = display;
		event.xclient.window = (Window)window;
		event.xclient.message_type = XInternAtom(display, "_SWF_PostMessageAtom", False);
		event.xclient.format = 32;
		event.xclient.data.l[0] = window;
		event.xclient.data.l[1] = message;
		event.xclient.data.l[2] = wParam;
		event.xclient.data.l[3] = lParam;
		sent = XSendEvent(display, (Window)window, False, NoEventMask, &event);
		XFlush(display);
	}
	pthread_mutex_unlock(&lock);
	return sent;
}

/* A cursor for a cursor file that exists (backslashes read as folder separators), NULL for a
 * missing one, as on Windows. The file's picture is not read: every cursor is the hand. */
void *LoadCursorFromFileW(const uint16_t *path)
{
	char name[4096];
	size_t n = 0;
	Cursor cursor = 0;
	for (; *path && n < sizeof name - 4; path++) {
		uint16_t c = *path == '\\' ? '/' : *path;
		if (c < 0x80) {
			name[n++] = (char)c;
		} else if (c < 0x800) {
			name[n++] = (char)(0xC0 | (c >> 6));
			name[n++] = (char)(0x80 | (c & 0x3F));
		} else {
			name[n++] = (char)(0xE0 | (c >> 12));
			name[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
			name[n++] = (char)(0x80 | (c & 0x3F));
		}
	}
	name[n] = 0;
	if (access(name, R_OK) != 0)
		return NULL;
	pthread_mutex_lock(&lock);
	if (open_display()) {
		cursor = XCreateFontCursor(display, XC_hand2);
		XFlush(display);
	}
	pthread_mutex_unlock(&lock);
	return (void *)cursor;
}

/* The window that has the keyboard focus. */
intptr_t GetForegroundWindow(void)
{
	Window focus = 0;
	int revert;
	pthread_mutex_lock(&lock);
	if (open_display())
		XGetInputFocus(display, &focus, &revert);
	pthread_mutex_unlock(&lock);
	return (intptr_t)focus;
}

/* Gives the keyboard focus to a window; returns the window that had it. */
intptr_t SetFocus(intptr_t window)
{
	Window focus = 0;
	int revert;
	pthread_mutex_lock(&lock);
	if (open_display()) {
		XGetInputFocus(display, &focus, &revert);
		XSetInputFocus(display, (Window)window, RevertToParent, CurrentTime);
		XFlush(display);
	}
	pthread_mutex_unlock(&lock);
	return (intptr_t)focus;
}
