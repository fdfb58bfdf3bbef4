/* Stand-in for the user32 calls the program makes where there is no Windows: window styles are
   kept per window handle; the other calls succeed and do nothing. */
#include <stdint.h>

#define kMaxWindows 64

static intptr_t sWindows[kMaxWindows];
static int sIndexes[kMaxWindows];
static int sValues[kMaxWindows];

static int slot(intptr_t window, int index)
{
	int i;
	for (i = 0; i < kMaxWindows && sWindows[i] != 0; i++)
		if (sWindows[i] == window && sIndexes[i] == index)
			return i;
	if (i == kMaxWindows)
		i = 0;
	sWindows[i] = window;
	sIndexes[i] = index;
	sValues[i] = 0;
	return i;
}

int GetWindowLong(intptr_t window, int index)
{
	return sValues[slot(window, index)];
}

int SetWindowLong(intptr_t window, int index, int value)
{
	int i = slot(window, index);
	int old = sValues[i];
	sValues[i] = value;
	return old;
}

int LockWindowUpdate(intptr_t window)
{
	return 1;
}

int ShowWindowAsync(intptr_t window, int cmdShow)
{
	return 1;
}

int SetForegroundWindow(intptr_t window)
{
	return 1;
}
