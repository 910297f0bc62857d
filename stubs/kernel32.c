/* Stand-in for the Windows kernel32.dll, built with gcc into libkernel32.so and mapped by
 * Pinvoke/Pinvoke.dll.config. It answers as this host does: SetDllDirectory succeeds, there is no
 * console window, and the computer's DNS domain is the host's (empty when it has none). Strings
 * are UTF-16, as the Unicode entry points take them. */
#include <netdb.h>
#include <stdint.h>
#include <string.h>
#include <unistd.h>

typedef uint16_t WCHAR;
enum { ComputerNameDnsDomain = 2, ERROR_MORE_DATA = 234 };

int SetDllDirectoryW(const WCHAR *pathName)
{
    (void)pathName;
    return 1;
}

void *GetConsoleWindow(void)
{
    return NULL;
}

/* The part of the host's canonical name after its first dot, or "" when there is none. */
static const char *dns_domain(char *buffer, size_t size)
{
    struct addrinfo hints, *info = NULL;
    const char *dot;
    buffer[0] = '\0';
    if (gethostname(buffer, size - 1) != 0)
        return "";
    buffer[size - 1] = '\0';
    memset(&hints, 0, sizeof hints);
    hints.ai_flags = AI_CANONNAME;
    if (getaddrinfo(buffer, NULL, &hints, &info) == 0 && info && info->ai_canonname)
    {
        strncpy(buffer, info->ai_canonname, size - 1);
        buffer[size - 1] = '\0';
    }
    if (info)
        freeaddrinfo(info);
    dot = strchr(buffer, '.');
    return dot ? dot + 1 : "";
}

int GetComputerNameExW(int nameType, WCHAR *buffer, uint32_t *size)
{
    char host[256];
    const char *name;
    uint32_t length, i;
    if (nameType != ComputerNameDnsDomain)
        return 0;
    name = dns_domain(host, sizeof host);
    length = (uint32_t)strlen(name);
    if (buffer == NULL || *size <= length)
    {
        *size = length + 1;
        return 0;
    }
    for (i = 0; i < length; i++)
        buffer[i] = (unsigned char)name[i];
    buffer[length] = 0;
    *size = length;
    return 1;
}
