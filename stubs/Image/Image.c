/* Stand-in for the native "Image" library (DllImport("Image")): text files and the export's frames, kept raw, no encoder. */
#include <stdio.h>

/* Record states for getRecordState. */
#define STATE_IDLE 0
#define STATE_RECORDING 1
#define STATE_FINISHED 2

static FILE *sExport = NULL;
static int sState = STATE_IDLE;
static int sMaxFrames = 0;
static int sFrames = 0;

void writeText(const char *filepath, const char *text)
{
	FILE *f = fopen(filepath, "wb");
	if (f == NULL)
		return;
	fputs(text, f);
	fclose(f);
}

/* No GL here: the frames come as bytes through addFramePoint. */
void initCaptureTexture(int textureId)
{
}

static void closeExport(void)
{
	if (sExport != NULL)
	{
		fclose(sExport);
		sExport = NULL;
	}
}

/* Opens an export of maxFrames frames (0: open-ended) into filename; the frames follow raw,
   width*height*4 bytes each, and the export is finished once it holds maxFrames. */
int start(const char *filename, const char *soundfile, int maxFrames)
{
	closeExport();
	sMaxFrames = maxFrames;
	sFrames = 0;
	sExport = fopen(filename, "wb");
	sState = sExport != NULL ? STATE_RECORDING : STATE_IDLE;
	return sExport != NULL;
}

int addFramePoint(const unsigned char *array, int width, int height)
{
	if (sExport == NULL || width <= 0 || height <= 0)
		return 0;
	size_t size = (size_t)width * height * 4;
	if (fwrite(array, 1, size, sExport) != size)
		return 0;
	if (++sFrames == sMaxFrames)
	{
		closeExport();
		sState = STATE_FINISHED;
	}
	return 1;
}

int stop(void)
{
	int wasOpen = sExport != NULL;
	closeExport();
	if (wasOpen)
		sState = STATE_FINISHED;
	return wasOpen;
}

int getRecordState(void)
{
	return sState;
}

static int copyFile(const char *source, const char *target)
{
	FILE *in = fopen(source, "rb");
	if (in == NULL)
		return 0;
	FILE *out = fopen(target, "wb");
	if (out == NULL)
	{
		fclose(in);
		return 0;
	}
	char buffer[65536];
	size_t n;
	int ok = 1;
	while ((n = fread(buffer, 1, sizeof buffer, in)) > 0)
	{
		if (fwrite(buffer, 1, n, out) != n)
		{
			ok = 0;
			break;
		}
	}
	fclose(in);
	fclose(out);
	return ok;
}

/* No muxer: the video becomes the output. */
int videoMerge(const char *inSound, const char *inVideo, int maxFrame, const char *outFile)
{
	return copyFile(inVideo, outFile);
}

/* Drops an unfinished export. */
void reset(void)
{
	closeExport();
	sState = STATE_IDLE;
}

/* The file stays as it is. */
void encodeFile(const char *filename, const char *key, int length)
{
}

/* Nothing is held between calls. */
void releaseAllocMemory(void)
{
}
