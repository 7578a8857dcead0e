/* Stand-in for the Windows winmm.dll timer, for Mono (mapped by BelvatiaViewer.exe.config):
 * milliseconds of the monotonic clock. */
#include <stdint.h>
#include <time.h>

int64_t timeGetTime(void)
{
	struct timespec now;
	clock_gettime(CLOCK_MONOTONIC, &now);
	return (int64_t)now.tv_sec * 1000 + now.tv_nsec / 1000000;
}
