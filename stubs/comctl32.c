/*
 * Stand-in for comctl32's PropertySheetW, which exists only on Windows: it shows no window. The
 * library's build makes it into libcomctl32.so, where Mono finds [DllImport("comctl32.dll")]. It
 * checks the header's size, prints the caption, the icon and the page handles it was given, and
 * answers as a sheet closed without changes (0), or -1 for a header of another size or with no
 * pages.
 */
#include <stdint.h>
#include <stdio.h>

#define PSH_PROPTITLE 0x1
#define PSH_USEHICON 0x2

/* PROPSHEETHEADERW; each union is held in its first member. */
typedef struct {
	uint32_t dwSize;
	uint32_t dwFlags;
	void *hwndParent;
	void *hInstance;
	void *hIcon;
	/* Mono hands over the library's Marshal.StringToCoTaskMemAuto text as UTF-8. */
	const char *pszCaption;
	uint32_t nPages;
	void *nStartPage;
	void **phpage;
	void *pfnCallback;
	void *hbmWatermark;
	void *hplWatermark;
	void *hbmHeader;
} PROPSHEETHEADERW;

intptr_t PropertySheetW(const PROPSHEETHEADERW *header)
{
	if (header == NULL || header->dwSize != sizeof(PROPSHEETHEADERW) || header->nPages == 0 || header->phpage == NULL)
		return -1;
	if ((header->dwFlags & PSH_PROPTITLE) && header->pszCaption != NULL)
		printf("Property sheet: %s\n", header->pszCaption);
	if (header->dwFlags & PSH_USEHICON)
		printf("Icon: %p\n", header->hIcon);
	for (uint32_t i = 0; i < header->nPages; i++)
		printf("Page %u: %p\n", i, header->phpage[i]);
	fflush(stdout);
	return 0;
}
