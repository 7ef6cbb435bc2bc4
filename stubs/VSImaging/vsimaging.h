/* Internal declarations of the replacement of the maker's VSImaging.dll (image.c, codecs.c, frn.c). */
#ifndef VSIMAGING_H
#define VSIMAGING_H
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "jaldanix.h"

#define API __attribute__((visibility("default")))
typedef int BOOL;
typedef struct { uint32_t Numerator, Denominator; } VsUFraction;
#pragma pack(push, 1)
/* 006 ExifDependentData.JaldanixExifDependentData: values malloc'd here, freed by Release. */
typedef struct { VsUFraction *XResolution, *YResolution; uint16_t *ResolutionUnit; } ExifDep;
/* 006 JALDANIX.cs JaldanixCalibration (Pack=1): K = coefficients A..E. */
typedef struct { int32_t Type; double K[5]; int32_t Unit, IsEnableMinus; } JCalib;
#pragma pack(pop)

int pfbits(int pf);
int pfnc(int pf);
int pffl(int pf);
uint8_t *row(const ImageData *m, int y);
double getpx(const ImageData *m, int x, int y, int c);
char *u8path(const uint16_t *w);
int rowbytes(const ImageData *m);
int dibrgb(const ImageData *s);
API ImageData *JaldanixAllocImageData(int w, int h, int pf);
API void *JaldanixFreeImageData(ImageData *m);
API BOOL JaldanixCopyDIBDataFromImageData(uint8_t *dst, uint32_t stride, const ImageData *s, const int32_t *range, BOOL par);
#endif
