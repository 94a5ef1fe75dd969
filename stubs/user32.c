/* Stand-in for Windows' user32.dll: keybd_event records which scan codes are held. */
static int held[256];

void keybd_event(unsigned char vk, unsigned char scan, unsigned int flags, unsigned long extra)
{
	held[scan] = !(flags & 0x0002);
}

int isScanHeld(unsigned char scan)
{
	return held[scan];
}
