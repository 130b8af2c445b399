/*
 * User32.c - stand-in for the two Windows User32.dll calls of src/Interop.cs, for Mono on X11
 * (Linux has no User32.dll). Under Mono a window handle is the X window id, so XTranslateCoordinates
 * converts a point between the window and the root window (the screen). Built as libUser32.so by
 * src/linefrac.csproj; linefrac.exe.config maps "User32.dll" to it.
 */
#include <X11/Xlib.h>

typedef struct { int x; int y; } POINT;

static Display *display;

static int Translate(Window from, Window to, POINT *p)
{
	Window child;
	int x, y;

	if (!XTranslateCoordinates(display, from, to, p->x, p->y, &x, &y, &child))
		return 0;
	p->x = x;
	p->y = y;
	return 1;
}

static int Open(void)
{
	if (display == NULL)
		display = XOpenDisplay(NULL);
	return display != NULL;
}

int ClientToScreen(Window hwnd, POINT *p)
{
	return Open() && Translate(hwnd, DefaultRootWindow(display), p);
}

int ScreenToClient(Window hwnd, POINT *p)
{
	return Open() && Translate(DefaultRootWindow(display), hwnd, p);
}
