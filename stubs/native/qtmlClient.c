/* Stand-in for the native media library qtmlClient.dll, which this machine lacks (mapped by
 * BelvatiaViewer.exe.config). Only the start is called: it reports success (status 0). */
short InitializeQTML(int flags)
{
	return 0;
}
