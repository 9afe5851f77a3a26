/*
 * Stand-in for user32.dll, Windows' window manager, of which the product calls SetWindowLong with
 * GWL_HWNDPARENT: it makes a window owned by another. Under Mono on X11 a window handle is an X
 * window inside its top-level window, and ownership is the transient-for hint between the two
 * top-level windows. Mono maps user32.dll to this library (ObroVik.IE.Wizard.dll.config).
 */
#include <X11/Xlib.h>
#include <X11/Xutil.h>

#define GWL_HWNDPARENT (-8)

static Window toplevel(Display *display, Window window)
{
	Window root, parent, *children;
	unsigned int count;
	while (XQueryTree(display, window, &root, &parent, &children, &count))
	{
		if (children)
			XFree(children);
		if (parent == root || parent == 0)
			break;
		window = parent;
	}
	return window;
}

/* Returns the previous owner, as SetWindowLong returns the previous value. */
int SetWindowLong(void *hWnd, int nIndex, int dwNewLong)
{
	Display *display;
	Window window, previous = 0;
	if (nIndex != GWL_HWNDPARENT || (display = XOpenDisplay(NULL)) == NULL)
		return 0;
	window = toplevel(display, (Window)hWnd);
	XGetTransientForHint(display, window, &previous);
	XSetTransientForHint(display, window, toplevel(display, (Window)(unsigned int)dwNewLong));
	XFlush(display);
	XCloseDisplay(display);
	return (int)previous;
}
