/*
 * Stands in for the Win32 entry points the program imports (user32.dll, Ole32.dll), mapped to this
 * library with Mono's dllmap. There are no Win32 windows or COM apartments here: each call succeeds
 * and EnumWindows finds no top-level windows.
 */
#include <stdint.h>
#include <stddef.h>

typedef int BOOL;
typedef void *HWND;
typedef int32_t HRESULT;
typedef BOOL (*WNDENUMPROC)(HWND hWnd, intptr_t lParam);

/* user32: returns whether the window was disabled before; no window here was. */
BOOL EnableWindow(HWND hWnd, BOOL bEnable) { return 0; }

/* user32: there are no top-level windows to enumerate. */
BOOL EnumWindows(WNDENUMPROC lpEnumFunc, intptr_t lParam) { return 1; }

/* user32: no window belongs to a thread or process here. */
uint32_t GetWindowThreadProcessId(HWND hWnd, uint32_t *lpdwProcessId)
{
    if (lpdwProcessId) *lpdwProcessId = 0;
    return 0;
}

/* user32: returns whether the window was visible before; no window here was. */
BOOL ShowWindow(HWND hWnd, int nCmdShow) { return 0; }

/* Ole32: S_OK; there was no previous filter. */
HRESULT CoRegisterMessageFilter(void *lpMessageFilter, void **lplpMessageFilter)
{
    if (lplpMessageFilter) *lplpMessageFilter = NULL;
    return 0;
}
