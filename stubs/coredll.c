/*
 * Stand-in for coredll, the Windows CE system library, built into libcoredll.so beside the exe
 * (App.config maps the names frmMain imports to it). It holds only the calls frmMain makes, done
 * on the X display: windows are found by name, iconified, raised and activated. There is no help
 * viewer here, so CreateProcess only reports what it was asked to start.
 */
#include <stdio.h>
#include <string.h>
#include <unistd.h>
#include <pthread.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>

#define SW_MINIMIZE 6
#define CSIDL_STARTUP 7

static Display *myDisplay;

static Display *myOpenDisplay(void)
{
	if (myDisplay == NULL) myDisplay = XOpenDisplay(NULL);
	return myDisplay;
}

static Window myFindNamed(Display *dpy, Window w, const char *name)
{
	Window root, parent, *children = NULL, found = 0;
	unsigned int n, i;
	char *title = NULL;

	if (XFetchName(dpy, w, &title) && title != NULL)
	{
		if (strcmp(title, name) == 0) found = w;
		XFree(title);
	}
	if (found == 0 && XQueryTree(dpy, w, &root, &parent, &children, &n))
	{
		for (i = 0; i < n && found == 0; i++) found = myFindNamed(dpy, children[i], name);
		if (children != NULL) XFree(children);
	}
	return found;
}

/* The X window whose name is the title given, 0 when there is none. */
void *FindWindow(const char *lpClassName, const char *lpWindowName)
{
	Display *dpy = myOpenDisplay();
	if (dpy == NULL || lpWindowName == NULL) return 0;
	return (void *)myFindNamed(dpy, DefaultRootWindow(dpy), lpWindowName);
}

/* Waits, on a connection of its own, until the window manager shows the window in its normal
 * state, then iconifies it once the program's own activation on showing has passed. Gives up
 * after ten seconds. */
static void *myIconifyWhenShown(void *arg)
{
	Display *dpy = XOpenDisplay(NULL);
	Atom wmState, type;
	int format, i, shown = 0;
	unsigned long n, after;
	unsigned char *state;
	if (dpy == NULL) return NULL;
	wmState = XInternAtom(dpy, "WM_STATE", False);
	for (i = 0; i < 100 && !shown; i++)
	{
		usleep(100000);
		if (XGetWindowProperty(dpy, (Window)arg, wmState, 0, 1, False, wmState, &type, &format, &n, &after, &state) == Success && state != NULL)
		{
			shown = n == 1 && *(long *)state == NormalState;
			XFree(state);
		}
	}
	if (shown)
	{
		usleep(300000);
		XIconifyWindow(dpy, (Window)arg, DefaultScreen(dpy));
	}
	XCloseDisplay(dpy);
	return NULL;
}

/* Iconifies the window; one not shown yet is iconified once it is shown. */
int ShowWindow(void *hwnd, int nCmdShow)
{
	Display *dpy = myOpenDisplay();
	XWindowAttributes attr;
	pthread_t thread;
	if (dpy == NULL || hwnd == 0 || nCmdShow != SW_MINIMIZE) return 0;
	if (XGetWindowAttributes(dpy, (Window)hwnd, &attr) && attr.map_state == IsUnmapped)
	{
		if (pthread_create(&thread, NULL, myIconifyWhenShown, hwnd) == 0) pthread_detach(thread);
	}
	else XIconifyWindow(dpy, (Window)hwnd, DefaultScreen(dpy));
	XFlush(dpy);
	return 1;
}

/* Raises the window and asks the window manager to activate it. */
int SetForegroundWindow(void *hWnd)
{
	Display *dpy = myOpenDisplay();
	XEvent ev;
	if (dpy == NULL || hWnd == 0) return 0;
	XRaiseWindow(dpy, (Window)hWnd);
	memset(&ev, 0, sizeof(ev));
	ev.xclient.type = ClientMessage;
	ev.xclient.window = (Window)hWnd;
	ev.xclient.message_type = XInternAtom(dpy, "_NET_ACTIVE_WINDOW", False);
	ev.xclient.format = 32;
	ev.xclient.data.l[0] = 1;
	XSendEvent(dpy, DefaultRootWindow(dpy), False, SubstructureRedirectMask | SubstructureNotifyMask, &ev);
	XFlush(dpy);
	return 1;
}

/* The device's Startup folder; no other folder is asked for. */
int SHGetSpecialFolderPath(int hwndOwner, char *lpszPath, unsigned int nFolder, int fCreate)
{
	if (nFolder != CSIDL_STARTUP) return 0;
	strcpy(lpszPath, "\\Windows\\StartUp");
	return 1;
}

int CreateProcess(const char *imageName, const char *cmdLine, void *lpProcessAttributes,
	void *lpThreadAttributes, int boolInheritHandles, int dwCreationFlags, void *lpEnvironment,
	void *lpszCurrentDir, unsigned char *si, void *pi)
{
	fprintf(stderr, "CreateProcess: %s %s\n", imageName, cmdLine);
	return 0;
}
