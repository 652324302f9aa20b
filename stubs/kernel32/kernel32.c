/*
 * Stand-in for the two KERNEL32 timer calls that PerfCounter makes (Windows only). Mono maps them
 * here through LorvoNo.Infrastructure.Utils.dll.config; they read the monotonic clock, counted in
 * nanoseconds.
 */
#include <stdint.h>
#include <time.h>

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
