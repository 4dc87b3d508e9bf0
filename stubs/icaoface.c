/*
 * Stand-in for the native face library that ICAO.NET binds to (src/NativeMethods.cs), which
 * can't be had here. It keeps the native API of ../shared/design.md with plain logic of its own,
 * and holds no licence: GrIFSetLicenseFolder always refuses.
 * Built by stubs/IcaoFace.targets into libIcaoFace.so beside the tests and the example.
 */
#include <dirent.h>
#include <math.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define OK 0
#define INVALID -2
#define FAIL -3
#define NULLARG -4
#define NO_LICENSE -100
#define READ_LICENSE -101

int GrIFSetLicenseFolder(const char *folder)
{
	DIR *dir;
	if (folder == NULL) return NULLARG;
	dir = opendir(folder);
	if (dir == NULL) return READ_LICENSE;
	closedir(dir);
	return NO_LICENSE;
}

typedef struct { int width, height, left, top, right, bottom, imageFit; } GrFaceImageProperties;

typedef struct {
	double eyesAngle; unsigned char eyesAngleGoal;
	double widthFaceRatio; unsigned char widthFaceRatioGoal;
	double heightEyesRatio; unsigned char heightEyesRatioGoal;
	double heightFaceRatio; unsigned char heightFaceRatioGoal;
	double aspectRatio; unsigned char aspectRatioGoal;
} GrFullFrontalProperties;

enum { LEFT, RIGHT, MOUTH };

/* A face image or an ICAO image; both kinds share one handle table. */
typedef struct {
	int icao, w, h;
	unsigned char *px;                /* packed BGR rows */
	int located[3], x[3], y[3];       /* left eye, right eye, mouth */
	int mouthOption;
	double probability;               /* ICAO image: the face image's when it was made */
	GrFaceImageProperties props;      /* ICAO image: size, region of interest and fit */
} Image;

static Image **images;
static int imageCount;

static int roundi(double v) { return (int)floor(v + 0.5); }

static Image *newImage(int icao, int w, int h)
{
	Image *im = calloc(1, sizeof *im);
	im->icao = icao;
	im->w = w;
	im->h = h;
	im->px = malloc((size_t)w * h * 3 + 1);
	return im;
}

static int addImage(Image *im)
{
	images = realloc(images, (imageCount + 1) * sizeof *images);
	images[imageCount++] = im;
	return imageCount;
}

static Image *findImage(int handle, int icao)
{
	if (handle < 1 || handle > imageCount || images[handle - 1] == NULL || images[handle - 1]->icao != icao) return NULL;
	return images[handle - 1];
}

static int deleteImage(int handle, int icao)
{
	Image *im = findImage(handle, icao);
	if (im == NULL) return INVALID;
	free(im->px);
	free(im);
	images[handle - 1] = NULL;
	return OK;
}

/* The plain locator: the centroid of the dark pixels (b+g+r < 192) of [x0,x1) x [y0,y1). */
static void locate(Image *im, int feature, int x0, int y0, int x1, int y1)
{
	double sx = 0, sy = 0;
	long n = 0;
	int x, y;
	for (y = y0; y < y1; y++)
		for (x = x0; x < x1; x++) {
			const unsigned char *p = im->px + ((size_t)y * im->w + x) * 3;
			if (p[0] + p[1] + p[2] < 192) { sx += x; sy += y; n++; }
		}
	im->located[feature] = n > 0;
	if (n > 0) { im->x[feature] = roundi(sx / n); im->y[feature] = roundi(sy / n); }
}

static double probability(const Image *im)
{
	int looked = im->mouthOption == 1 ? 3 : 2;
	int found = im->located[LEFT] + im->located[RIGHT] + (im->mouthOption == 1 && im->located[MOUTH]);
	return (double)found / looked;
}

static int getFeature(int handle, int icao, int feature, int *x, int *y)
{
	Image *im = findImage(handle, icao);
	if (x == NULL || y == NULL) return NULLARG;
	if (im == NULL) return INVALID;
	if (!im->located[feature]) return FAIL;
	*x = im->x[feature];
	*y = im->y[feature];
	return OK;
}

static int setFeature(int face, int feature, int x, int y)
{
	Image *im = findImage(face, 0);
	if (im == NULL || x < 0 || y < 0 || x >= im->w || y >= im->h) return INVALID;
	im->located[feature] = 1;
	im->x[feature] = x;
	im->y[feature] = y;
	return OK;
}

static int getBuffer(int handle, int icao, unsigned char *bgr)
{
	Image *im = findImage(handle, icao);
	if (bgr == NULL) return NULLARG;
	if (im == NULL) return INVALID;
	memcpy(bgr, im->px, (size_t)im->w * im->h * 3);
	return OK;
}

/* A new image of the same kind, size and features, its pixels by brightness (0), contrast (1) or auto enhance (2). */
static int adjust(int handle, int icao, int kind, double level, int *result)
{
	Image *im = findImage(handle, icao), *out;
	size_t i, n;
	int lo = 255, hi = 0;
	double v;
	if (result == NULL) return NULLARG;
	if (im == NULL || (kind < 2 && (level < 0 || level > 2))) return INVALID;
	out = newImage(icao, im->w, im->h);
	unsigned char *px = out->px;
	*out = *im;
	out->px = px;
	n = (size_t)im->w * im->h * 3;
	for (i = 0; i < n; i++) {
		if (im->px[i] < lo) lo = im->px[i];
		if (im->px[i] > hi) hi = im->px[i];
	}
	for (i = 0; i < n; i++) {
		v = im->px[i];
		if (kind == 0) v = v * level;
		else if (kind == 1) v = (v - 128) * level + 128;
		else if (hi > lo) v = (int)(v - lo) * 255 / (hi - lo);
		px[i] = (unsigned char)(v < 0 ? 0 : v > 255 ? 255 : roundi(v));
	}
	*result = addImage(out);
	return OK;
}

/* The face box of eyes L and R, clipped to p's width and height: the ICAO images' region of interest. */
static void faceBox(GrFaceImageProperties *p, double lx, double ly, double rx, double ry)
{
	double d = hypot(rx - lx, ry - ly), mx = (lx + rx) / 2, my = (ly + ry) / 2;
	p->left = roundi(fmax(mx - d, 0));
	p->right = roundi(fmin(mx + d, p->width));
	p->top = roundi(fmax(my - 1.4 * d, 0));
	p->bottom = roundi(fmin(my + 1.8 * d, p->height));
}

int GrIFCreateFaceImage(const unsigned char *bgr, int width, int height, int mouthOption, int *face)
{
	Image *im;
	if (bgr == NULL || face == NULL) return NULLARG;
	if (width <= 0 || height <= 0 || mouthOption < 0 || mouthOption > 1) return INVALID;
	im = newImage(0, width, height);
	memcpy(im->px, bgr, (size_t)width * height * 3);
	im->mouthOption = mouthOption;
	locate(im, LEFT, 0, 0, width / 2, height / 2);
	locate(im, RIGHT, width / 2, 0, width, height / 2);
	if (mouthOption == 1) locate(im, MOUTH, 0, height / 2, width, height);
	*face = addImage(im);
	return OK;
}

int GrIFDeleteFaceImage(int face) { return deleteImage(face, 0); }

int GrIFGetFaceImageWidth(int face) { Image *im = findImage(face, 0); return im ? im->w : 0; }

int GrIFGetFaceImageHeight(int face) { Image *im = findImage(face, 0); return im ? im->h : 0; }

int GrIFSetFaceImageLeftEye(int face, int x, int y) { return setFeature(face, LEFT, x, y); }

int GrIFSetFaceImageRightEye(int face, int x, int y) { return setFeature(face, RIGHT, x, y); }

int GrIFSetFaceImageMouth(int face, int x, int y) { return setFeature(face, MOUTH, x, y); }

int GrIFGetFaceImageLeftEye(int face, int *x, int *y) { return getFeature(face, 0, LEFT, x, y); }

int GrIFGetFaceImageRightEye(int face, int *x, int *y) { return getFeature(face, 0, RIGHT, x, y); }

int GrIFGetFaceImageMouth(int face, int *x, int *y) { return getFeature(face, 0, MOUTH, x, y); }

int GrIFSetFaceImageMouthOption(int face, int option)
{
	Image *im = findImage(face, 0);
	if (im == NULL || option < 0 || option > 1) return INVALID;
	im->mouthOption = option;
	if (option == 1) locate(im, MOUTH, 0, im->h / 2, im->w, im->h);
	else im->located[MOUTH] = 0;
	return OK;
}

int GrIFGetFaceImageProbability(int face, double *p)
{
	Image *im = findImage(face, 0);
	if (p == NULL) return NULLARG;
	if (im == NULL) return INVALID;
	*p = probability(im);
	return OK;
}

int GrIFGetFaceImageBuffer(int face, unsigned char *bgr) { return getBuffer(face, 0, bgr); }

int GrIFSetFaceImageBrightness(int face, double level, int *result) { return adjust(face, 0, 0, level, result); }

int GrIFSetFaceImageContrast(int face, double level, int *result) { return adjust(face, 0, 1, level, result); }

int GrIFAutoEnhanceFaceImage(int face, int *result) { return adjust(face, 0, 2, 1, result); }

/* Checks shared by both ICAO makers; the face image comes back in *im. */
static int icaoSource(int face, int modeValid, Image **im, void *icao, void *props, void *frontal)
{
	*im = findImage(face, 0);
	if (icao == NULL || props == NULL || frontal == NULL) return NULLARG;
	if (*im == NULL || !modeValid) return INVALID;
	if (!(*im)->located[LEFT] || !(*im)->located[RIGHT]) return FAIL;
	if ((*im)->x[LEFT] == (*im)->x[RIGHT] && (*im)->y[LEFT] == (*im)->y[RIGHT]) return FAIL;
	return OK;
}

int GrIFGetTokenIcao(int face, int mode, int *icao, GrFaceImageProperties *props)
{
	Image *im, *out;
	int err = icaoSource(face, mode == -1 || mode == 720 || mode == 480 || mode == 240, &im, icao, props, props);
	int W, H, x, y, f;
	double vx, vy, d2, u, ox, oy, a, b, qx, qy;
	if (err != OK) return err;
	vx = im->x[RIGHT] - im->x[LEFT];
	vy = im->y[RIGHT] - im->y[LEFT];
	d2 = vx * vx + vy * vy;
	W = mode == -1 ? roundi(4 * sqrt(d2)) : mode;
	H = W * 4 / 3;
	/* The left eye goes to (ox, oy), the right eye u further right: p -> o + (p - L) * u / v. */
	u = 0.25 * W;
	ox = 0.375 * W;
	oy = 0.6 * W;
	out = newImage(1, W, H);
	out->probability = probability(im);
	a = vx / u;
	b = vy / u;
	for (y = 0; y < H; y++)
		for (x = 0; x < W; x++) {
			int ix = roundi(im->x[LEFT] + (x - ox) * a - (y - oy) * b);
			int iy = roundi(im->y[LEFT] + (x - ox) * b + (y - oy) * a);
			unsigned char *q = out->px + ((size_t)y * W + x) * 3;
			if (ix < 0 || iy < 0 || ix >= im->w || iy >= im->h) memset(q, 255, 3);
			else memcpy(q, im->px + ((size_t)iy * im->w + ix) * 3, 3);
		}
	for (f = LEFT; f <= MOUTH; f++) {
		out->located[f] = im->located[f];
		qx = im->x[f] - im->x[LEFT];
		qy = im->y[f] - im->y[LEFT];
		out->x[f] = roundi(ox + (qx * vx + qy * vy) * u / d2);
		out->y[f] = roundi(oy + (qy * vx - qx * vy) * u / d2);
	}
	props->width = W;
	props->height = H;
	props->imageFit = 3;
	faceBox(props, ox, oy, ox + u, oy);
	out->props = *props;
	*icao = addImage(out);
	return OK;
}

int GrIFGetFullFrontalIcao(int face, int mode, int *icao, GrFaceImageProperties *props, GrFullFrontalProperties *frontal)
{
	Image *im, *out;
	GrFaceImageProperties box;
	int err = icaoSource(face, mode >= 0 && mode <= 2, &im, icao, props, frontal);
	int x0, y0, x1, y1, W, H, x, y, f;
	double cw, ch, eyesY;
	if (err != OK) return err;
	box.width = im->w;
	box.height = im->h;
	faceBox(&box, im->x[LEFT], im->y[LEFT], im->x[RIGHT], im->y[RIGHT]);
	/* A crop 3.2d wide centred on the face box, its height by the mode. */
	cw = 3.2 * hypot(im->x[RIGHT] - im->x[LEFT], im->y[RIGHT] - im->y[LEFT]);
	ch = mode == 0 ? cw * im->h / im->w : cw * 4 / 3;
	x0 = roundi((box.left + box.right - cw) / 2);
	y0 = roundi((box.top + box.bottom - ch) / 2);
	x1 = x0 + roundi(cw);
	y1 = y0 + roundi(ch);
	if (mode != 2) {
		if (x0 < 0) x0 = 0;
		if (y0 < 0) y0 = 0;
		if (x1 > im->w) x1 = im->w;
		if (y1 > im->h) y1 = im->h;
	}
	W = x1 - x0;
	H = y1 - y0;
	out = newImage(1, W, H);
	out->probability = probability(im);
	for (y = 0; y < H; y++)
		for (x = 0; x < W; x++) {
			unsigned char *q = out->px + ((size_t)y * W + x) * 3;
			if (x + x0 >= im->w || y + y0 >= im->h || x + x0 < 0 || y + y0 < 0) memset(q, 255, 3);
			else memcpy(q, im->px + ((size_t)(y + y0) * im->w + x + x0) * 3, 3);
		}
	for (f = LEFT; f <= MOUTH; f++) {
		out->located[f] = im->located[f];
		out->x[f] = im->x[f] - x0;
		out->y[f] = im->y[f] - y0;
	}
	props->width = W;
	props->height = H;
	props->imageFit = mode;
	faceBox(props, out->x[LEFT], out->y[LEFT], out->x[RIGHT], out->y[RIGHT]);
	out->props = *props;
	eyesY = (out->y[LEFT] + out->y[RIGHT]) / 2.0;
	frontal->eyesAngle = atan2(out->y[RIGHT] - out->y[LEFT], out->x[RIGHT] - out->x[LEFT]) * 180 / M_PI;
	frontal->eyesAngleGoal = fabs(frontal->eyesAngle) <= 5;
	frontal->widthFaceRatio = (double)W / (props->right - props->left);
	frontal->widthFaceRatioGoal = frontal->widthFaceRatio >= 1.33 && frontal->widthFaceRatio <= 2.0;
	frontal->heightEyesRatio = (H - eyesY) / H;
	frontal->heightEyesRatioGoal = frontal->heightEyesRatio >= 0.5 && frontal->heightEyesRatio <= 0.7;
	frontal->heightFaceRatio = (double)H / (props->bottom - props->top);
	frontal->heightFaceRatioGoal = frontal->heightFaceRatio >= 1.25 && frontal->heightFaceRatio <= 1.43;
	frontal->aspectRatio = (double)W / H;
	frontal->aspectRatioGoal = frontal->aspectRatio >= 0.74 && frontal->aspectRatio <= 0.80;
	*icao = addImage(out);
	return OK;
}

int GrIFDeleteIcao(int icao) { return deleteImage(icao, 1); }

int GrIFGetIcaoLeftEye(int icao, int *x, int *y) { return getFeature(icao, 1, LEFT, x, y); }

int GrIFGetIcaoRightEye(int icao, int *x, int *y) { return getFeature(icao, 1, RIGHT, x, y); }

int GrIFGetIcaoMouth(int icao, int *x, int *y) { return getFeature(icao, 1, MOUTH, x, y); }

int GrIFGetIcaoProbability(int icao, double *p)
{
	Image *im = findImage(icao, 1);
	if (p == NULL) return NULLARG;
	if (im == NULL) return INVALID;
	*p = im->probability;
	return OK;
}

int GrIFGetIcaoBuffer(int icao, unsigned char *bgr) { return getBuffer(icao, 1, bgr); }

int GrIFSetIcaoBrightness(int icao, double level, int *result) { return adjust(icao, 1, 0, level, result); }

int GrIFSetIcaoContrast(int icao, double level, int *result) { return adjust(icao, 1, 1, level, result); }

int GrIFAutoEnhanceIcao(int icao, int *result) { return adjust(icao, 1, 2, 1, result); }

/* A CBEFF container: its images, each with pixels, feature points (code, x, y) and six pose fields. */
typedef struct { int code, x, y; } FeaturePoint;

typedef struct {
	int w, h, compression, pointCount;
	unsigned char *px;
	FeaturePoint points[3];
	int pose[6];
} CbeffImage;

typedef struct { int count; CbeffImage *images; } Cbeff;

static Cbeff **containers;
static int containerCount;

static Cbeff *findCbeff(int handle)
{
	return handle < 1 || handle > containerCount ? NULL : containers[handle - 1];
}

static CbeffImage *findCbeffImage(int handle, int index)
{
	Cbeff *c = findCbeff(handle);
	return c == NULL || index < 0 || index >= c->count ? NULL : &c->images[index];
}

int GrIFCreateCbeff(int *cbeff)
{
	if (cbeff == NULL) return NULLARG;
	containers = realloc(containers, (containerCount + 1) * sizeof *containers);
	containers[containerCount++] = calloc(1, sizeof(Cbeff));
	*cbeff = containerCount;
	return OK;
}

int GrIFDeleteCbeff(int cbeff)
{
	Cbeff *c = findCbeff(cbeff);
	int i;
	if (c == NULL) return INVALID;
	for (i = 0; i < c->count; i++) free(c->images[i].px);
	free(c->images);
	free(c);
	containers[cbeff - 1] = NULL;
	return OK;
}

int GrIFAddIcaoToCbeff(int cbeff, void *icao, short withROI, int compression)
{
	static const int codes[3] = { 53, 54, 35 };
	Cbeff *c = findCbeff(cbeff);
	Image *im;
	CbeffImage *out;
	int x0 = 0, y0 = 0, y, f;
	if (icao == NULL) return NULLARG;
	im = findImage((int)(intptr_t)icao, 1);
	if (c == NULL || im == NULL) return INVALID;
	c->images = realloc(c->images, (c->count + 1) * sizeof *c->images);
	out = memset(&c->images[c->count++], 0, sizeof *out);
	out->w = im->w;
	out->h = im->h;
	if (withROI == 1) {
		x0 = im->props.left;
		y0 = im->props.top;
		out->w = im->props.right - x0;
		out->h = im->props.bottom - y0;
	}
	out->compression = compression;
	out->px = malloc((size_t)out->w * out->h * 3 + 1);
	for (y = 0; y < out->h; y++)
		memcpy(out->px + (size_t)y * out->w * 3, im->px + ((size_t)(y + y0) * im->w + x0) * 3, (size_t)out->w * 3);
	for (f = LEFT; f <= MOUTH; f++)
		if (im->located[f]) {
			FeaturePoint point = { codes[f], im->x[f] - x0, im->y[f] - y0 };
			out->points[out->pointCount++] = point;
		}
	return OK;
}

int GrIFRemoveImageFromCbeff(int cbeff, int index)
{
	Cbeff *c = findCbeff(cbeff);
	CbeffImage *im = findCbeffImage(cbeff, index);
	if (im == NULL) return INVALID;
	free(im->px);
	memmove(im, im + 1, (c->count - index - 1) * sizeof *im);
	c->count--;
	return OK;
}

int GrIFGetCbeffImageSize(int cbeff, int index, int *width, int *height)
{
	CbeffImage *im = findCbeffImage(cbeff, index);
	if (width == NULL || height == NULL) return NULLARG;
	if (im == NULL) return INVALID;
	*width = im->w;
	*height = im->h;
	return OK;
}

int GrIFGetCbeffImageBuffer(int cbeff, int index, unsigned char *bgr)
{
	CbeffImage *im = findCbeffImage(cbeff, index);
	if (bgr == NULL) return NULLARG;
	if (im == NULL) return INVALID;
	memcpy(bgr, im->px, (size_t)im->w * im->h * 3);
	return OK;
}

int GrIFGetFaceFeaturePointCbeff(int cbeff, int index, int code, int *x, int *y)
{
	CbeffImage *im = findCbeffImage(cbeff, index);
	int i;
	if (x == NULL || y == NULL) return NULLARG;
	if (im == NULL) return INVALID;
	for (i = 0; i < im->pointCount; i++)
		if (im->points[i].code == code) {
			*x = im->points[i].x;
			*y = im->points[i].y;
			return OK;
		}
	return FAIL;
}

int GrIFRemoveFaceFeaturePointCbeff(int cbeff, int index, unsigned int point)
{
	CbeffImage *im = findCbeffImage(cbeff, index);
	if (im == NULL || point >= (unsigned int)im->pointCount) return INVALID;
	memmove(&im->points[point], &im->points[point + 1], (im->pointCount - point - 1) * sizeof im->points[0]);
	im->pointCount--;
	return OK;
}

int GrIFGetPoseAngleCbeff(int cbeff, int index, int field, int *value)
{
	CbeffImage *im = findCbeffImage(cbeff, index);
	if (value == NULL) return NULLARG;
	if (im == NULL || field < 0 || field > 5) return INVALID;
	*value = im->pose[field];
	return OK;
}

int GrIFSetPoseAngleCbeff(int cbeff, int index, int field, int value)
{
	CbeffImage *im = findCbeffImage(cbeff, index);
	if (im == NULL || field < 0 || field > 5 || value < 0 || value > 181) return INVALID;
	im->pose[field] = value;
	return OK;
}
