/*
 * Geometry for a stroke stored as a flat array of x,y pairs. It caches the mean point, the
 * bounding box and the polyline length. The translate, scale, normalize and resample operations
 * change the points and then recompute those caches. Similarity compares two strokes by the
 * directions of their successive segments, trying this stroke both forwards and reversed.
 * StrokeResult pairs a stroke with a score.
 */
using System;
using Sce.PlayStation.Core;

namespace MELTAZO
{
    public class Stroke
    {
        private Vector2 centroid;
        private Rectangle bounds;

        public float Handicap = 0;
        public int ID = -1;
        public float[] Points = null;
        public bool Raise = true;

        /// <summary>
        /// Cached polyline length. It matches Points only after RecalculateData has run.
        /// </summary>
        private float pathLen = 0;

        public Stroke() { }

        public Stroke(int ID, float[] points, float handicap = 0, bool raise = true)
        {
            this.ID = ID;
            // The array is stored by reference, so Translate, Scale and Normalize change the
            // caller's array in place. Resample instead replaces Points with a new array.
            this.Points = points;
            this.Handicap = handicap;
            this.Raise = raise;
            RecalculateData();
        }

        /// <summary>
        /// Must be called after Points changes; every transform here ends with it. Expects an
        /// even-length array. With no points, the centroid becomes 0/0, which is NaN, and the
        /// bounds are built from the infinite starting values.
        /// </summary>
        public void RecalculateData()
        {
            float minX = Single.PositiveInfinity;
            float minY = Single.PositiveInfinity;
            float maxX = Single.NegativeInfinity;
            float maxY = Single.NegativeInfinity;
            float sumX = 0;
            float sumY = 0;

            for (int i = 0; i < Points.Length; i += 2)
            {
                sumX += Points[i];
                sumY += Points[i + 1];
                minX = Math.Min(Points[i], minX);
                maxX = Math.Max(Points[i], maxX);
                minY = Math.Min(Points[i + 1], minY);
                maxY = Math.Max(Points[i + 1], maxY);
            }

            // Sums are divided by the point count, so the centroid is the mean point.
            sumX /= NumPoints;
            sumY /= NumPoints;

            centroid = new Vector2(sumX, sumY);
            bounds = new Rectangle(minX, minY, maxX - minX, maxY - minY);

            pathLen = 0;

            // Sums the distances between consecutive points. Example: (0,0), (3,4), (3,10) gives 5
            // + 6 = 11.
            for (int i = 2; i < Points.Length; i += 2)
            {
                float x1 = Points[i - 2];
                float y1 = Points[i - 1];
                float x2 = Points[i];
                float y2 = Points[i + 1];

                float X = (x2 - x1);
                float Y = (y2 - y1);
                pathLen += FMath.Sqrt(X * X + Y * Y);
            }
        }

        public int NumPoints
        {
            get { return Points.Length / 2; }
        }

        public Vector2 Centroid
        {
            get { return centroid; }
        }

        public Rectangle BoundingBox
        {
            get { return bounds; }
        }

        public float Length
        {
            get { return pathLen; }
        }

        /// <summary>
        /// Moves the stroke so its centroid lands on (x, y). Every point is shifted by the target
        /// minus the cached centroid, so a centroid of (2,3) and a target of (0,0) shift each point
        /// by (-2,-3).
        /// </summary>
        public void Translate(float x, float y)
        {
            for (int i = 0; i < Points.Length; i += 2)
            {
                Points[i] += x - centroid.X;
                Points[i + 1] += y - centroid.Y;
            }
            RecalculateData();
        }

        /// <summary>
        /// Stretches about the centroid so the bounding box becomes x wide and y high. With a
        /// current width of 4 and x = 8, each point's X distance from the centroid doubles.
        /// </summary>
        public void Scale(float x, float y)
        {
            Rectangle current = bounds;
            Vector2 mid = centroid;

            float scaleX = x / current.Width;
            float scaleY = y / current.Height;

            for (int i = 0; i < Points.Length; i += 2)
            {
                Points[i] = (Points[i] - mid.X) * scaleX + mid.X;
                Points[i + 1] = (Points[i + 1] - mid.Y) * scaleY + mid.Y;
            }

            RecalculateData();
        }

        /// <summary>
        /// Divides every coordinate by the path length. This is a uniform scale about the origin,
        /// so the new length is 1.
        /// </summary>
        public void Normalize()
        {
            for (int i = 0; i < Points.Length; i += 2)
            {
                Points[i] /= pathLen;
                Points[i + 1] /= pathLen;
            }
            RecalculateData();
        }

        // WARNING, CANVAS LIKE CODE AHEAD!
        public void Resample(int PointCount)
        {
            // Rebuilds the stroke as PointCount points. The first and last points are copied, and
            // the interior points are placed at equal path steps of I = Length / (PointCount - 2).
            float[] pts = new float[PointCount * 2];
            float I = Length / (PointCount - 2);
            float D = I;

            pts[0] = Points[0];
            pts[1] = Points[1];
            pts[pts.Length - 2] = Points[Points.Length - 2];
            pts[pts.Length - 1] = Points[Points.Length - 1];

            float pX = Points[0];
            float pY = Points[1];
            float nX = 0;
            float nY = 0;
            float xDiff = 0;
            float yDiff = 0;
            float d = 0;

            // pX,pY is the current position on the path, and D is the distance left before the
            // next sample. If the next vertex is at least D away, a sample is placed on that
            // segment and D resets to I. Otherwise D shrinks by the segment length and the walk
            // moves to that vertex. Example: with I = 5 and a 12-long segment, samples fall at 5
            // and 10, and D = 3 carries into the next segment.
            for (int pIndex = 2, vIndex = 2; pIndex < pts.Length - 2 && vIndex < Points.Length; )
            {
                nX = Points[vIndex];
                nY = Points[vIndex + 1];

                xDiff = nX - pX;
                yDiff = nY - pY;
                d = FMath.Sqrt(xDiff * xDiff + yDiff * yDiff);

                if (D <= d)
                {
                    float newX = pX + xDiff / d * D;
                    float newY = pY + yDiff / d * D;

                    pts[pIndex] = newX;
                    pX = newX;
                    pts[pIndex + 1] = newY;
                    pY = newY;

                    pIndex += 2;
                    D = I;
                }
                else
                {
                    D -= d;
                    vIndex += 2;
                    pX = nX;
                    pY = nY;
                }
            }

            // sample point just before the end point
            pts[pts.Length - 4] = pX + xDiff / d * D;
            // Uses xDiff, yDiff, d and D as the loop left them. The slot is therefore extended
            // from the last position along the last segment examined.
            pts[pts.Length - 3] = pY + yDiff / d * D;

            Points = pts;
            RecalculateData();
        }

        /// <summary>
        /// Returns the mean cosine between matching segment directions. Each segment of both
        /// strokes becomes a unit vector, and their dot products are summed. Aligned segments add 1
        /// each and opposite segments add -1. Pairing stops at the shorter array, while the divisor
        /// is always this stroke's point count.
        /// </summary>
        public float Similarity(Stroke stroke)
        {
            float[] p1 = Points;
            float[] p2 = stroke.Points;

            float score1 = 0;
            float score2 = 0;

            for (int j = 2; j < p1.Length && j < p2.Length; j += 2)
            {
                float x1_1 = p1[j - 2];
                float y1_1 = p1[j - 1];
                float x2_1 = p1[j];
                float y2_1 = p1[j + 1];

                float x1_2 = p2[j - 2];
                float y1_2 = p2[j - 1];
                float x2_2 = p2[j];
                float y2_2 = p2[j + 1];

                float xDiff1 = x1_1 - x2_1;
                float yDiff1 = y1_1 - y2_1;
                float lengthP1 = (float)Math.Sqrt(xDiff1 * xDiff1 + yDiff1 * yDiff1);

                float xDiff2 = x1_2 - x2_2;
                float yDiff2 = y1_2 - y2_2;
                float lengthP2 = (float)Math.Sqrt(xDiff2 * xDiff2 + yDiff2 * yDiff2);

                xDiff2 /= lengthP2;
                yDiff2 /= lengthP2;

                xDiff1 /= lengthP1;
                yDiff1 /= lengthP1;

                float score = xDiff1 * xDiff2 + yDiff1 * yDiff2;
                score1 += score;
            }

            // The second pass walks this stroke from its last point back to its first, against the
            // other stroke forwards. A shape drawn in the opposite direction therefore still
            // scores high.
            for (int j = 2; j < p1.Length && j < p2.Length; j += 2)
            {
                float x1_1 = p1[p1.Length - j];
                float y1_1 = p1[p1.Length - j + 1];
                float x2_1 = p1[p1.Length - j - 2];
                float y2_1 = p1[p1.Length - j - 1];

                float x1_2 = p2[j - 2];
                float y1_2 = p2[j - 1];
                float x2_2 = p2[j];
                float y2_2 = p2[j + 1];

                float xDiff1 = x1_1 - x2_1;
                float yDiff1 = y1_1 - y2_1;
                float lengthP1 = (float)Math.Sqrt(xDiff1 * xDiff1 + yDiff1 * yDiff1);

                float xDiff2 = x1_2 - x2_2;
                float yDiff2 = y1_2 - y2_2;
                float lengthP2 = (float)Math.Sqrt(xDiff2 * xDiff2 + yDiff2 * yDiff2);

                xDiff2 /= lengthP2;
                yDiff2 /= lengthP2;

                xDiff1 /= lengthP1;
                yDiff1 /= lengthP1;

                float score = xDiff1 * xDiff2 + yDiff1 * yDiff2;
                score2 += score;
            }

            // Keeps the better pass. Example: 32 points with all 31 segment pairs aligned give 31
            // / 32 ≈ 0.97.
            return Math.Max(score1, score2) / (p1.Length / 2f);
        }
    }

    /// <summary>
    /// Pairs a stroke with a score.
    /// </summary>
    public class StrokeResult
    {
        public Stroke Stroke = null;
        public float Score = 0f;

        public StrokeResult()
        {
        }
    }

}
