/*
 * Stand-in for the native camera-pose tracker (not the real library): a plain translation-only
 * tracker. It follows the brightness-weighted centroid of each RGBA32 frame (the centre when the
 * frame is black), in pixels scaled by the given scale. FirstFrame keeps the centroid as the
 * reference; ComputePose returns the identity rotation with the centroid's shift, turned into
 * world units at the distance given to Init, and that distance as depth.
 */
#include <stddef.h>
#include <stdint.h>

typedef struct
{
    float m[12];
} Matrix3x4;

static float Distance = 1.0f, Fx = 1.0f, Fy = 1.0f, X0, Y0;

static void Centroid(int width, int height, float scale, const uint8_t *pixels, float *cx, float *cy)
{
    double sum = 0.0, sx = 0.0, sy = 0.0;
    for (int y = 0; y < height; y++)
    {
        for (int x = 0; x < width; x++)
        {
            const uint8_t *p = pixels + 4 * ((size_t)y * width + x);
            double w = p[0] + p[1] + p[2];
            sum += w;
            sx += w * x;
            sy += w * y;
        }
    }
    *cx = (float)(sum > 0.0 ? sx / sum : width / 2.0) * scale;
    *cy = (float)(sum > 0.0 ? sy / sum : height / 2.0) * scale;
}

void Init(float fovH, float fovV, float distance)
{
    Distance = distance;
}

void SetIntrinsics(float fx, float fy, float px, float py)
{
    Fx = fx;
    Fy = fy;
}

void FirstFrame(int width, int height, float scale, const uint8_t *pixels)
{
    Centroid(width, height, scale, pixels, &X0, &Y0);
}

Matrix3x4 ComputePose(int width, int height, float scale, const uint8_t *pixels)
{
    float cx, cy;
    Centroid(width, height, scale, pixels, &cx, &cy);
    Matrix3x4 pose = {{1.0f, 0.0f, 0.0f, (cx - X0) * Distance / Fx,
                       0.0f, 1.0f, 0.0f, (cy - Y0) * Distance / Fy,
                       0.0f, 0.0f, 1.0f, Distance}};
    return pose;
}
