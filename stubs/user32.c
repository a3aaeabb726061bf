/* Stand-in for Windows' user32.dll, built as libuser32.so for Mono: GetAsyncKeyState alone,
   read from the real keyboard state of the X server named by DISPLAY (libX11). */
#include <X11/Xlib.h>
#include <X11/keysym.h>

static Display *display;
static const KeySym modifiers[] = { XK_Shift_L, XK_Shift_R, XK_Control_L, XK_Control_R, XK_Alt_L, XK_Alt_R };

static int down(const char *keymap, KeySym sym)
{
    KeyCode code = sym ? XKeysymToKeycode(display, sym) : 0;
    return code && (keymap[code / 8] >> (code % 8)) & 1;
}

/* 0x8000 while the key of Windows virtual-key code vKey is down, 0 while it is up or unmapped. */
short GetAsyncKeyState(int vKey)
{
    KeySym sym = 0, other = 0;
    char keymap[32];

    if (vKey >= 'A' && vKey <= 'Z') sym = XK_a + vKey - 'A';
    else if (vKey >= '0' && vKey <= '9') sym = XK_0 + vKey - '0';
    else if (vKey >= 0x70 && vKey <= 0x7B) sym = XK_F1 + vKey - 0x70;
    else if (vKey >= 0x25 && vKey <= 0x28) sym = XK_Left + vKey - 0x25;
    else if (vKey >= 0xA0 && vKey <= 0xA5) sym = modifiers[vKey - 0xA0];
    else if (vKey >= 0x10 && vKey <= 0x12) {
        sym = modifiers[2 * (vKey - 0x10)];
        other = modifiers[2 * (vKey - 0x10) + 1];
    }
    else if (vKey == 0x20) sym = XK_space;
    else if (vKey == 0x0D) sym = XK_Return;
    else if (vKey == 0x09) sym = XK_Tab;
    else if (vKey == 0x08) sym = XK_BackSpace;
    else if (vKey == 0x1B) sym = XK_Escape;

    if (!display) display = XOpenDisplay(NULL);
    XQueryKeymap(display, keymap);
    return down(keymap, sym) || down(keymap, other) ? (short)0x8000 : 0;
}
