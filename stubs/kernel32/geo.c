/* Stand-in for two functions of Windows' kernel32.dll that CopyLocContent (004) calls:
 * GetUserGeoID and GetGeoInfo. This is not Windows: the user's nation is taken from this
 * machine's locale, the country part of LC_ALL, else LANG (es_US.UTF-8 -> US).
 * Only GEO_ISO2 is answered; every other GEOTYPE, like an unknown nation, answers 0. */
#include <ctype.h>
#include <stdlib.h>
#include <string.h>

#define GEOID_NOT_AVAILABLE (-1)
#define GEO_ISO2 4

static const char *locale_name(void)
{
    const char *names[] = { "LC_ALL", "LANG" };
    for (int i = 0; i < 2; i++) {
        const char *v = getenv(names[i]);
        if (v && *v) return v;
    }
    return "";
}

/* The nation id is the two ISO letters packed into one number, so GetGeoInfo can give them back. */
int GetUserGeoID(unsigned int geoClass)
{
    const char *loc = locale_name();
    const char *us = strchr(loc, '_');
    (void)geoClass;
    if (!us || !isalpha((unsigned char)us[1]) || !isalpha((unsigned char)us[2])) return GEOID_NOT_AVAILABLE;
    return (toupper((unsigned char)us[1]) << 8) | toupper((unsigned char)us[2]);
}

int GetGeoInfo(int geoId, unsigned int geoType, char *data, int cchData, int language)
{
    (void)language;
    if (geoId == GEOID_NOT_AVAILABLE || geoType != GEO_ISO2) return 0;
    if (data == NULL || cchData == 0) return 3;     /* size asked: two letters and the terminator */
    if (cchData < 3) return 0;
    data[0] = (char)(geoId >> 8);
    data[1] = (char)(geoId & 0xff);
    data[2] = '\0';
    return 3;
}
