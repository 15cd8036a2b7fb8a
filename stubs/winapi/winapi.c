/* Stand-in for the Windows API entry points that the program P/Invokes from user32.dll and
   uxtheme.dll (Mono has neither). It is a stand-in: every call does nothing and returns the
   neutral value, which every caller takes as "nothing happened" (0, FALSE, NULL handle).
   Mono reaches it through <dllmap> entries in the program's App.config. */
#include <stdint.h>

/* user32.dll: SendMessage/SendMessageW (text, number and struct-pointer forms alike). */
intptr_t SendMessage(void *hwnd, int msg, intptr_t wparam, intptr_t lparam) { return 0; }
intptr_t SendMessageW(void *hwnd, int msg, intptr_t wparam, intptr_t lparam) { return 0; }
/* user32.dll: RedrawWindow, SetForegroundWindow, ShowWindow, IsWindow (BOOL results). */
int RedrawWindow(void *hwnd, void *rect, void *region, int flags) { return 0; }
int SetForegroundWindow(void *hwnd) { return 0; }
int ShowWindow(void *hwnd, int command) { return 0; }
int IsWindow(void *hwnd) { return 0; }
/* uxtheme.dll: SetWindowTheme (HRESULT, 0 = S_OK). */
int SetWindowTheme(void *hwnd, const void *app, const void *list) { return 0; }
