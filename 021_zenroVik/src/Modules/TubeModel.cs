/*
 * Describes a tube by nRadii radii spaced evenly from 0 to the set length, and returns the radius
 * at any distance by linear interpolation between neighbouring radii.
 */
namespace zenroVik.Modules
{
    public class TubeModel : TubeShape
    {
        private int nRadii;
        private double[] r;
        private double length;

        public TubeModel(int nRadii)
        {
            this.nRadii = nRadii;
            this.r = new double[nRadii];
        }

        public void setLength(double length)
        {
            this.length = length;
        }

        public void setRadius(int k, double r)
        {
            this.r[k] = r;
        }

        public double getRadius(int k)
        {
            return r[k];
        }

        public double getLength()
        {
            return length;
        }

        public double getRadius(double x)
        {
            double position = x / length;
            // Clamping the position below 1 keeps index + 1 inside the array; at least two radii
            // are needed.
            if (position < 0.0)
                position = 0.0;
            else if (position >= 1.0)
                position = 0.999999;

            int iR = nRadii - 1;
            // With 5 radii, length 0.2 and x = 0.07, the position is 0.35 and scales to 1.4, so
            // the result is 0.6·r[1] + 0.4·r[2].
            int index = (int)(position * iR);
            double delta = position * iR - index;
            double r0 = r[index];
            double r1 = r[index + 1];

            double rMult = r0 * (1.0 - delta) + r1 * delta;
            return rMult;
        }
    }
}
