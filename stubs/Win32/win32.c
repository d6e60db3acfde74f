/* Stand-in for the Win32 calls of Program.cs off Windows (kernel32 GetConsoleWindow and
 * SetThreadExecutionState, user32 ShowWindow), which Mono has no entry points for. Built into the
 * ESIR's output folder as libesirwin32.so and mapped with <dllmap> in App.config. */
#include <stddef.h>
#include <stdint.h>

/* No console window exists for a process started off Windows. */
void *GetConsoleWindow(void)
{
    return NULL;
}

/* Returns whether the window was visible before; there is none to show or hide. */
int ShowWindow(void *hwnd, int cmd)
{
    (void)hwnd;
    (void)cmd;
    return 0;
}

#define ES_CONTINUOUS 0x80000000u

static uint32_t execution_state = ES_CONTINUOUS;

/* Keeps the state as Windows does: ES_CONTINUOUS makes it last; returns the previous state. */
uint32_t SetThreadExecutionState(uint32_t flags)
{
    uint32_t previous = execution_state;
    if (flags & ES_CONTINUOUS)
        execution_state = flags;
    return previous;
}
