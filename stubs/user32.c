/* Stand-in for the Windows desktop (user32.dll), which this machine lacks.
   Mono loads it as libuser32.so for WinAPI.SystemParametersInfo; it sets no
   wallpaper, it reports the call on stderr and answers success. */
#include <stdio.h>

int SystemParametersInfo(int uAction, int uParam, const char *lpvParam, int fuWinIni)
{
	fprintf(stderr, "desktop background: %s\n", lpvParam);
	fflush(stderr);
	return 1;
}
