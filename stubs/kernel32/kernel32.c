/*
 * Stand-in for the KERNEL32 calls that PerfCounter and ProcessTimer make (Windows only). Mono maps
 * them here through LorvoNo.Infrastructure.Utils.dll.config; the timer calls read the monotonic
 * clock, counted in nanoseconds, and GetCurrentThreadId gives the calling thread's id.
 */
#define _GNU_SOURCE
#include <stdint.h>
#include <time.h>
#include <unistd.h>

int QueryPerformanceCounter(int64_t *count)
{
    struct timespec now;
    if (clock_gettime(CLOCK_MONOTONIC, &now) != 0)
        return 0;
    *count = (int64_t)now.tv_sec * 1000000000 + now.tv_nsec;
    return 1;
}

int QueryPerformanceFrequency(int64_t *frequency)
{
    *frequency = 1000000000;
    return 1;
}

int GetCurrentThreadId(void)
{
    return (int)gettid();
}
