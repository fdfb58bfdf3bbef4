/* Stand-in for the wininet cookie calls where there is no Windows: InternetSetCookie keeps one
   value per address and cookie name, and InternetGetCookie hands back those of an address as
   "name=value; name=value", which the browser stand-in sends with its requests. */
#include <stdio.h>
#include <string.h>

#define kMaxCookies 32
#define kMaxText 512

static char sUrls[kMaxCookies][kMaxText];
static char sNames[kMaxCookies][kMaxText];
static char sData[kMaxCookies][kMaxText];
static int sCount = 0;

int InternetSetCookie(const char *url, const char *name, const char *data)
{
	int i;
	if (url == NULL || name == NULL || data == NULL)
		return 0;
	for (i = 0; i < sCount; i++)
		if (strcmp(sUrls[i], url) == 0 && strcmp(sNames[i], name) == 0)
			break;
	if (i == kMaxCookies)
		return 0;
	if (i == sCount)
		sCount++;
	snprintf(sUrls[i], kMaxText, "%s", url);
	snprintf(sNames[i], kMaxText, "%s", name);
	snprintf(sData[i], kMaxText, "%s", data);
	return 1;
}

int InternetGetCookie(const char *url, const char *name, char *data, unsigned int *size)
{
	int i;
	size_t used = 0;
	if (url == NULL || data == NULL || size == NULL || *size == 0)
		return 0;
	data[0] = '\0';
	for (i = 0; i < sCount; i++)
	{
		if (strcmp(sUrls[i], url) != 0 || (name != NULL && strcmp(sNames[i], name) != 0))
			continue;
		used += snprintf(data + used, *size - used, "%s%s=%s", used ? "; " : "", sNames[i], sData[i]);
		if (used >= *size)
			return 0;
	}
	*size = used;
	return used > 0;
}
